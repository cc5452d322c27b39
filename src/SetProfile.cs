/*
 * Copies the input field text into LobbyManager.playerName; it only affects lobbies created or
 * joined afterwards.
 */
using UnityEngine;
using TMPro;

public class SetProfile : MonoBehaviour
{

    [SerializeField]
    private TMP_InputField Name_InputField;
    public void SetProfileName()
    {
        LobbyManager.Instance.playerName = Name_InputField.text;
        Debug.Log("Name change to " + LobbyManager.Instance.playerName);
    }
}
