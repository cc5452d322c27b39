// Stand-in for Cinemachine: the virtual camera keeps what it follows and looks at.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Behaviour
    {
        public Transform Follow, LookAt;
    }
}
