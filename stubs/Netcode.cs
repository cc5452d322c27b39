// Stand-in for Netcode for GameObjects (Unity.Netcode), its Unity Transport (Unity.Netcode.Transports.UTP)
// and Unity.Networking.Transport.Relay. There is no other machine: a started host or client spawns
// the scene's network objects as owned here, and a [ServerRpc] body runs where it is called, as on a host.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Services.Relay.Models;

namespace Unity.Netcode
{
    public class ServerRpcAttribute : Attribute { }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsClient { get; private set; }

        void Awake()
        {
            Singleton = this;
            // As scene management does, network objects of a scene loaded later are spawned too.
            SceneManager.sceneLoaded += (scene, mode) => { if (Singleton == this && IsClient) SpawnSceneObjects(); };
        }

        public bool StartHost() => Begin(true);
        public bool StartClient() => Begin(false);

        bool Begin(bool host)
        {
            if (IsClient)
            {
                Debug.Log("[Netcode] " + (host ? "host" : "client") + " cannot start while one is already running");
                return false;
            }
            IsClient = true;
            IsServer = IsHost = host;
            SpawnSceneObjects();
            return true;
        }

        static void SpawnSceneObjects()
        {
            foreach (NetworkObject n in FindObjectsOfType<NetworkObject>())
                if (!n.IsSpawned) n.Spawn();
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        // Set to itself on Spawn, so a copy made by Instantiate starts unspawned, as in Unity.
        NetworkObject spawnedAs;
        public bool IsSpawned => spawnedAs == this;

        public void Spawn()
        {
            spawnedAs = this;
            foreach (NetworkBehaviour b in GetComponents<NetworkBehaviour>()) b.OnNetworkSpawn();
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject => GetComponent<NetworkObject>();
        public bool IsOwner => NetworkObject != null && NetworkObject.IsSpawned;
        public bool IsClient => NetworkManager.Singleton != null && NetworkManager.Singleton.IsClient;
        public virtual void OnNetworkSpawn() { }
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public Unity.Networking.Transport.Relay.RelayServerData RelayData { get; private set; }
        public void SetRelayServerData(Unity.Networking.Transport.Relay.RelayServerData data) => RelayData = data;
    }
}

namespace Unity.Networking.Transport.Relay
{
    public class RelayServerData
    {
        public readonly Guid AllocationId;
        public readonly string ConnectionType;

        public RelayServerData(Allocation allocation, string connectionType) : this(allocation.AllocationId, connectionType) { }
        public RelayServerData(JoinAllocation allocation, string connectionType) : this(allocation.AllocationId, connectionType) { }

        RelayServerData(Guid allocationId, string connectionType)
        {
            AllocationId = allocationId;
            ConnectionType = connectionType;
        }
    }
}
