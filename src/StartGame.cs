/*
 * Handles main-menu buttons. CreateGame and JoinGame set the PlayerStatus mode and load build
 * index 2 directly, bypassing the lobby. JoinInLobby passes the typed code to LobbyManager, and
 * ExitGame quits. Reading LobbyManager.Instance in Start makes sure the lobby manager exists and
 * begins signing in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class StartGame : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField JoinCode_inputField;

    LobbyManager lobbyManager;
    private void Start()
    {
        lobbyManager = LobbyManager.Instance;

        IngameDebugConsole.DebugLogConsole.AddCommand("client", "To start client", JoinGame);
    }

    public void CreateGame()
    {
        PlayerStatus.startPlayermode = PlayerStatus.StartMode.host;
        SceneManager.LoadSceneAsync(2,LoadSceneMode.Single);
    }

    public void JoinGame()
    {
        PlayerStatus.startPlayermode = PlayerStatus.StartMode.client;
        SceneManager.LoadSceneAsync(2, LoadSceneMode.Single);
    }

    public void JoinInLobby()
    {
        Debug.Log(JoinCode_inputField.text);
        lobbyManager.JoinLobbyBycode(JoinCode_inputField.text);
    }

    public void ExitGame()
    {
        Debug.Log("Quit Game!!");
        Application.Quit();
    }
}
