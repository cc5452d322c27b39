/*
 * On the owning client, points the virtual camera found on the CamTarget-tagged object at this
 * player's target, so each client's camera follows only its own player.
 */
using Unity.Netcode;
using UnityEngine;
using Cinemachine;

public class FollowPlayerCamera : NetworkBehaviour
{
    [SerializeField] private GameObject CinemachineTarget;
    private CinemachineVirtualCamera cinemachineVirtualCamera;
    
    private void Start()
    {
        if(IsClient && IsOwner){
            cinemachineVirtualCamera = GameObject.FindGameObjectWithTag("CamTarget").GetComponent<CinemachineVirtualCamera>();
            cinemachineVirtualCamera.Follow = CinemachineTarget.transform;
            cinemachineVirtualCamera.LookAt = CinemachineTarget.transform;
        }
        
    }

}
