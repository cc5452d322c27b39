/*
 * Starts Netcode when the object starts, as host or client depending on
 * PlayerStatus.startPlayermode. The mode must be set before this Start runs, and only one branch
 * fires because the mode holds a single value.
 */
using UnityEngine;
using Unity.Netcode;
using UnityEngine.UI;
using static PlayerStatus;

public class NetworkUIManager : NetworkBehaviour
{
    [SerializeField]
    private Button ServerBn;
    [SerializeField]
    private Button HostBn;
    [SerializeField]
    private Button ClientBn;
    private void Start()
    {
        if (startPlayermode == StartMode.host)
        {
            Debug.Log("Start the Host");
            NetworkManager.Singleton.StartHost();
        }
        if (startPlayermode == StartMode.client)
        {
            Debug.Log("Start the client");
            NetworkManager.Singleton.StartClient();
        }
    }
}
