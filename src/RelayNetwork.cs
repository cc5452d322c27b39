/*
 * Sets up Unity Relay for both sides of a match and points Netcode's UnityTransport at it over
 * DTLS. For the host, createRelay allocates room for three peers besides the host, matching the
 * four-seat lobby, and returns the join code, or null if Relay fails. For a client, joinRelay
 * joins by that code, records client mode and starts the Netcode client itself. Relay errors are
 * logged rather than thrown.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Authentication;
using Unity.Networking.Transport.Relay;

using Unity.Netcode.Transports.UTP;

public class RelayNetwork : Singleton<RelayNetwork>
{
    void Start()
    {
        //Debug command
        IngameDebugConsole.DebugLogConsole.AddCommand<Task<string>>("createRelay", "Start to create Relay", createRelay);
        IngameDebugConsole.DebugLogConsole.AddCommand<string>("joinRelay", "To join Relay", joinRelay);
    }

    public async Task<string> createRelay()
    {
        try
        {
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(3);

            string JoinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
            Debug.Log(JoinCode);

            RelayServerData relayServerData = new RelayServerData(allocation, "dtls");

            // The transport must hold this relay data before Netcode starts, so the host runs this
            // before loading the map.
            Unity.Netcode.NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(relayServerData);

            return JoinCode;
        }
        catch(RelayServiceException e)
        {
            Debug.Log(e);
            return null;
        }
    }

    public async void joinRelay(string joincode)
    {
        try
        {
            JoinAllocation joinAllocation = await RelayService.Instance.JoinAllocationAsync(joincode);

            RelayServerData relayServerData = new RelayServerData(joinAllocation, "dtls");

            Unity.Netcode.NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(relayServerData);

            // Set before StartClient, so code that reads the mode afterwards treats this player as
            // a client.
            PlayerStatus.startPlayermode = PlayerStatus.StartMode.client;

            Unity.Netcode.NetworkManager.Singleton.StartClient();
        }
        catch(RelayServiceException e)
        {
            Debug.Log(e);
        }
    }
}
