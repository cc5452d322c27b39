/*
 * Runs the Unity Lobby side of matchmaking for the local player and hands off to Relay when a
 * match starts. Start initializes Unity Services, signs in anonymously and then registers the
 * lobby actions as console commands. Each frame the host sends heartbeats and every member polls
 * its joined lobby. The StartGame data key holds "0" until the host publishes a Relay join code
 * there, and a polling client that sees the code joins the relay. The static
 * PlayerStatus.startPlayermode records whether this player hosts, and lobby service errors are
 * logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Unity.Services.Core;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using Unity.Networking.Transport.Relay;

public class LobbyManager : Singleton<LobbyManager>
{
    /// <summary>
    /// Hostlobby is set only on the client that created the lobby. Joinedlobby is set on host and
    /// joiners alike, and goes back to null once the start signal is seen. Both go back to null
    /// when the lobby is left or deleted.
    /// </summary>
    Lobby Hostlobby;
    Lobby Joinedlobby;
    /// <summary>
    /// Cached in Start; the poll loop uses it to join the host's relay once the join code appears.
    /// </summary>
    RelayNetwork relayNetwork;
    /// <summary>
    /// Counts down only while hosting; because it starts at zero, the first heartbeat goes out on
    /// the first frame after a lobby is created.
    /// </summary>
    float heartbeatTimer;
    /// <summary>
    /// Lobby data key whose value "0" means not started; any other value is the host's Relay join
    /// code.
    /// </summary>
    private string KEY_START_GAME = "StartGame";
    private string KEY_GAME_MODE = "GameMode";
    /// <summary>
    /// Player data key for display names; PlayerTable looks it up by the same literal text, so both
    /// must change together.
    /// </summary>
    private string KEY_PLAYER_NAME = "PlayerName";
    /// <summary>
    /// GetPlayer reads this only when creating or joining, so a later change is not sent to a lobby
    /// already joined. Start assigns it after sign-in, replacing any earlier value.
    /// </summary>
    public string playerName;
    /// <summary>
    /// Starts at zero, so the first poll after joining runs at once.
    /// </summary>
    float lobbyUpdateTimer;

    /// <summary>
    /// Build index of the map scene that the host loads after publishing the join code.
    /// </summary>
    int mapSceneIndex = 2;


    /// <summary>
    /// Unity calls this async void method without waiting for it. The console commands are
    /// registered only after sign-in completes, so none of them can reach the service before
    /// authentication.
    /// </summary>
    private async void Start()
    {
        relayNetwork = RelayNetwork.Instance;

        await UnityServices.InitializeAsync();
        // Subscribed before signing in, so this log fires for the sign-in below.
        AuthenticationService.Instance.SignedIn += () =>
        {
            Debug.Log("You sing in as "+AuthenticationService.Instance.PlayerId);
        };
        await AuthenticationService.Instance.SignInAnonymouslyAsync();

        // The integer overload of Random.Range excludes its upper bound, so names run from
        // PlayerDemo1 to PlayerDemo20.
        playerName = "PlayerDemo" + UnityEngine.Random.Range(1, 21);
        Debug.Log("This is player name: " + playerName);
        //default start mode is client
        PlayerStatus.startPlayermode = PlayerStatus.StartMode.client;

        IngameDebugConsole.DebugLogConsole.AddCommand("CreateLobby", "To create lobby", CreateLobby);
        IngameDebugConsole.DebugLogConsole.AddCommand("ListLobby", "To read all lobby", listLobby);
        // The typed overloads parse one argument from the console line, for example JoinLobby
        // followed by a lobby code.
        IngameDebugConsole.DebugLogConsole.AddCommand<string>("JoinLobby", "To join lobby by code", JoinLobbyBycode);
        IngameDebugConsole.DebugLogConsole.AddCommand<string>("UpdateLobby", "To update lobby",UpdateLobbyGameMode);
        IngameDebugConsole.DebugLogConsole.AddCommand("PrintPlayer", "To print joined lobby player", PrintPlayer);
        IngameDebugConsole.DebugLogConsole.AddCommand("LeaveLobby", "Leave the lobby", LeaveLobby);
        IngameDebugConsole.DebugLogConsole.AddCommand<int>("KickPlayer", "Kick the player by index", KickPlayer);
        IngameDebugConsole.DebugLogConsole.AddCommand("DeleteLobby", "Delete lobby", DeleteLobby);
        IngameDebugConsole.DebugLogConsole.AddCommand("StartGame", "Start Game from lobby", StartGame);

    }

    private void Update()
    {
        HandleHeartbeat();
        HandleLobbyPollForUpdate();
    }

    /// <summary>
    /// Only the creator sends heartbeats, one every 15 seconds, so the service keeps the lobby
    /// active. The ping is not awaited, so the frame never waits on it.
    /// </summary>
    private void HandleHeartbeat()
    {
        if (Hostlobby != null)
        {
            heartbeatTimer -= Time.deltaTime;
            if (heartbeatTimer <= 0f)
            {
                float heartbeatTimerMax = 15f;
                heartbeatTimer = heartbeatTimerMax;
                LobbyService.Instance.SendHeartbeatPingAsync(Hostlobby.Id);
            }
        }
    }

    /// <summary>
    /// This runs every frame, and the timer limits requests to one per 1.1 seconds. The timer is
    /// reset before the await, so a reply slower than that overlaps the next request; a reply that
    /// lands after the lobby was cleared is dropped.
    /// </summary>
    private async void HandleLobbyPollForUpdate()
    {
        if (Joinedlobby != null)
        {
            lobbyUpdateTimer -= Time.deltaTime;
            if (lobbyUpdateTimer <= 0f)
            {
                float lobbyUpdateTimerMax = 1.1f;
                lobbyUpdateTimer = lobbyUpdateTimerMax;
                // The fetched lobby replaces the local copy whole, so the player list and data
                // always come from the latest reply.
                Lobby lobby = await LobbyService.Instance.GetLobbyAsync(Joinedlobby.Id);
                if (Joinedlobby == null) return;
                Joinedlobby = lobby;

                //When join player start the game
                if(Joinedlobby.Data[KEY_START_GAME].Value != "0")
                {
                    // The host also sees the code but does not join, since it already owns the
                    // allocation and loads the map itself.
                    if (PlayerStatus.startPlayermode == PlayerStatus.StartMode.client)
                    {
                        relayNetwork.joinRelay(Joinedlobby.Data[KEY_START_GAME].Value);
                    }
                    // Clearing this ends polling, so the relay is joined once. Hostlobby stays
                    // set, so the host keeps sending heartbeats.
                    Joinedlobby = null;
                }
            }
        }
    }

    /// <summary>
    /// Creates a public 4-player lobby named Test1 and makes this player its host. GameMode is
    /// public so lobby queries can show it, while StartGame is member-only so only members can read
    /// the join code. The creator holds the lobby in both fields, so it both sends heartbeats and
    /// polls.
    /// </summary>
    public async void CreateLobby()
    {
        try
        {
            string lobbyName = "Test1";
            int maxPlayers = 4;
            CreateLobbyOptions createLobbyOptions = new CreateLobbyOptions
            {
                IsPrivate = false,
                Player = GetPlayer(),
                Data = new Dictionary<string,DataObject>
                {
                    {KEY_GAME_MODE, new DataObject(DataObject.VisibilityOptions.Public,"NormalMode") },
                    { KEY_START_GAME, new DataObject(DataObject.VisibilityOptions.Member, "0") }
                }
            };

            Lobby lobby = await LobbyService.Instance.CreateLobbyAsync(lobbyName, maxPlayers, createLobbyOptions);

            // The fields and the mode are set only after the await succeeds; on failure they keep
            // their earlier values.
            Hostlobby = lobby;
            Joinedlobby = Hostlobby;

            Debug.Log($"Created lobby {lobby.Name} Maxplayer: {lobby.MaxPlayers} lobbyid: {lobby.Id} \nCode: {lobby.LobbyCode}");

            PrintPlayer(Hostlobby);

            //Set player mode to host
            PlayerStatus.startPlayermode = PlayerStatus.StartMode.host;
        }
        catch(LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Runs an unfiltered query and logs each result's name, capacity and game mode.
    /// </summary>
    private async void listLobby()
    {
        try
        {
            QueryResponse queryResponse = await LobbyService.Instance.QueryLobbiesAsync();
            Debug.Log("Lobby found: " + queryResponse.Results.Count);
            foreach(Lobby lobby_i in queryResponse.Results)
            {
                Debug.Log(lobby_i.Name + " " + lobby_i.MaxPlayers + lobby_i.Data[KEY_GAME_MODE].Value);
            }
        }
        catch(LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Joining sets only Joinedlobby, so the joiner polls but never sends heartbeats. Its mode
    /// stays client for the relay hand-off.
    /// </summary>
    public async void JoinLobbyBycode(string lobbycode)
    {
        try
        {
            JoinLobbyByCodeOptions joinLobbyByCodeOptions = new JoinLobbyByCodeOptions
            {
                Player = GetPlayer()
            };

            Lobby joinlobby = await LobbyService.Instance.JoinLobbyByCodeAsync(lobbycode,joinLobbyByCodeOptions);

            Joinedlobby = joinlobby;
            Debug.Log("you join with code: " + lobbycode);
            PrintPlayer(joinlobby);

        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Builds a fresh player entry from the current playerName on each call; Member visibility
    /// hides the name from non-members.
    /// </summary>
    private Player GetPlayer()
    {
        return new Player
        {
            Data = new Dictionary<string, PlayerDataObject>
            {
                { KEY_PLAYER_NAME, new PlayerDataObject(PlayerDataObject.VisibilityOptions.Member,playerName)}
            }
        };
    }

    private void PrintPlayer()
    {
        PrintPlayer(Joinedlobby);
    }

    private void PrintPlayer(Lobby lobby)
    {
        Debug.Log("Player in lobby : " + lobby.Name +" "+ lobby.Data[KEY_GAME_MODE].Value);
        foreach (Player player in lobby.Players)
        {
            Debug.Log(player.Id + " "+ player.Data[KEY_PLAYER_NAME].Value);
        }
    }

    /// <summary>
    /// Returns the player list from the latest poll or create/join reply, so it is no fresher than
    /// that reply.
    /// </summary>
    public List<Player> playerListInLobby()
    {
        return Joinedlobby.Players;
    }

    /// <summary>
    /// Host-only: it updates by Hostlobby's id and stores the reply in both fields, so the host's
    /// poll sees the new mode.
    /// </summary>
    private async void UpdateLobbyGameMode(string GameMode)
    {
        try
        {
               Hostlobby = await LobbyService.Instance.UpdateLobbyAsync(Hostlobby.Id, new UpdateLobbyOptions
                {
                    Data = new Dictionary<string, DataObject>
                    {
                        {KEY_GAME_MODE, new DataObject(DataObject.VisibilityOptions.Public,GameMode) }
                    }
            });
            Joinedlobby = Hostlobby;
            PrintPlayer(Hostlobby);
        }

        catch(LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Removes this player by its sign-in id, then clears both fields so heartbeats and polling
    /// stop.
    /// </summary>
    private async void LeaveLobby()
    {
        try
        {
            await LobbyService.Instance.RemovePlayerAsync(Joinedlobby.Id, AuthenticationService.Instance.PlayerId);
            Hostlobby = Joinedlobby = null;
        }
        catch(LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// The index counts into the player list from the last poll. The local copy is not changed
    /// here; the next poll shows the removal.
    /// </summary>
    public async void KickPlayer(int playerindex)
    {
        try
        {
            await LobbyService.Instance.RemovePlayerAsync(Joinedlobby.Id, Joinedlobby.Players[playerindex].Id);
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Both fields are cleared only after the service confirms, so a failed delete leaves
    /// heartbeats and polling running.
    /// </summary>
    private async void DeleteLobby()
    {
        try
        {
            await LobbyService.Instance.DeleteLobbyAsync(Joinedlobby.Id);
            Hostlobby = Joinedlobby = null;
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Only the host acts. The relay is allocated and the transport pointed at it before the code
    /// is written to the lobby, so joiners who read the code find a ready allocation. After that
    /// the map scene loads.
    /// </summary>
    public async void StartGame()
    {
        if(PlayerStatus.startPlayermode == PlayerStatus.StartMode.host)
        {
            try
            {
                Debug.Log("StartGame");
                string relayCode = await RelayNetwork.Instance.createRelay();

                await LobbyService.Instance.UpdateLobbyAsync(Joinedlobby.Id, new UpdateLobbyOptions
                {
                    Data = new Dictionary<string, DataObject>
                {
                    {KEY_START_GAME, new DataObject(DataObject.VisibilityOptions.Member,relayCode) }
                }
                });

            }
            catch (LobbyServiceException e)
            {
                Debug.Log(e);
                // Joiners could not follow without the code, so the host stays in the lobby.
                return;
            }
            // Single mode unloads the currently loaded scenes before showing the map.
            SceneManager.LoadScene(mapSceneIndex, LoadSceneMode.Single);
        }
    }

}
