/*
 * Empty component with no members, so adding it to an object has no effect.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

public class MobileDisableAutoSwitchControls : MonoBehaviour
{
}
