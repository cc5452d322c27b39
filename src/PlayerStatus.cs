/*
 * Holds the process-wide choice of starting Netcode as host or client.
 */
using UnityEngine;

public class PlayerStatus : MonoBehaviour
{
    public static StartMode startPlayermode;
    public enum StartMode
    {
        host, client
    }
}
