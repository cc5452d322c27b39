// Stand-in for Unity Gaming Services (Unity.Services.Core, .Authentication, .Lobbies, .Relay). The
// sign-in, lobby and relay servers are not rebuilt: lobbies and relay join codes live in one JSON
// file (path from LOBBY_SERVICES_FILE, by default in the temp folder), so that two processes on this
// machine meet in the same lobby. Every call returns a completed task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay.Models;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static Task InitializeAsync() => Task.CompletedTask;

        internal class State
        {
            public List<Lobby> Lobbies { get; set; } = new List<Lobby>();
            public Dictionary<string, Guid> RelayCodes { get; set; } = new Dictionary<string, Guid>();
        }

        /// <summary>Reads the file, applies the change and writes it back, holding the file meanwhile.</summary>
        internal static Task<T> Call<T>(Func<State, T> change)
        {
            string path = Environment.GetEnvironmentVariable("LOBBY_SERVICES_FILE") ?? Path.Combine(Path.GetTempPath(), "lobby-services.json");
            for (int tries = 0; ; tries++)
            {
                try
                {
                    using FileStream file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    State state = file.Length == 0 ? new State() : JsonSerializer.Deserialize<State>(file);
                    T result = change(state);
                    file.SetLength(0);
                    JsonSerializer.Serialize(file, state);
                    return Task.FromResult(result);
                }
                catch (IOException) when (tries < 100) { Thread.Sleep(10); }
                catch (Exception e) { return Task.FromException<T>(e); }
            }
        }

        internal static string NewCode() => new string(Enumerable.Range(0, 6).Select(_ => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[Random.Shared.Next(32)]).ToArray());
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();
        public string PlayerId { get; private set; }
        public event Action SignedIn;

        public Task SignInAnonymouslyAsync()
        {
            PlayerId = Guid.NewGuid().ToString("N");
            SignedIn?.Invoke();
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Lobbies.Models
{
    public class DataObject
    {
        public enum VisibilityOptions { Public, Member, Private }
        public VisibilityOptions Visibility { get; }
        public string Value { get; }
        public DataObject(VisibilityOptions visibility, string value) { Visibility = visibility; Value = value; }
    }

    public class PlayerDataObject
    {
        public enum VisibilityOptions { Public, Member, Private }
        public VisibilityOptions Visibility { get; }
        public string Value { get; }
        public PlayerDataObject(VisibilityOptions visibility, string value) { Visibility = visibility; Value = value; }
    }

    public class Player
    {
        public string Id { get; set; }
        public Dictionary<string, PlayerDataObject> Data { get; set; }
    }

    public class Lobby
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string LobbyCode { get; set; }
        public int MaxPlayers { get; set; }
        public List<Player> Players { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class QueryResponse
    {
        public List<Lobby> Results { get; set; }
    }
}

namespace Unity.Services.Lobbies
{
    using static Unity.Services.Core.UnityServices;

    public class LobbyServiceException : Exception
    {
        public LobbyServiceException(string message) : base(message) { }
    }

    public class CreateLobbyOptions
    {
        public bool IsPrivate { get; set; }
        public Player Player { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class JoinLobbyByCodeOptions
    {
        public Player Player { get; set; }
    }

    public class UpdateLobbyOptions
    {
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class LobbyService
    {
        public static LobbyService Instance { get; } = new LobbyService();

        static Player Caller(Player player) => new Player { Id = AuthenticationService.Instance.PlayerId, Data = player?.Data };

        static Lobby Find(State state, string lobbyId) =>
            state.Lobbies.FirstOrDefault(l => l.Id == lobbyId) ?? throw new LobbyServiceException("Lobby not found: " + lobbyId);

        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options) => Call(state =>
        {
            Lobby lobby = new Lobby
            {
                Id = Guid.NewGuid().ToString("N"), Name = lobbyName, LobbyCode = NewCode(), MaxPlayers = maxPlayers,
                Players = new List<Player> { Caller(options.Player) }, Data = options.Data
            };
            state.Lobbies.Add(lobby);
            return lobby;
        });

        public Task<QueryResponse> QueryLobbiesAsync() => Call(state => new QueryResponse { Results = state.Lobbies });

        public Task<Lobby> JoinLobbyByCodeAsync(string lobbyCode, JoinLobbyByCodeOptions options) => Call(state =>
        {
            Lobby lobby = state.Lobbies.FirstOrDefault(l => l.LobbyCode == lobbyCode) ?? throw new LobbyServiceException("No lobby has the code " + lobbyCode);
            Player caller = Caller(options.Player);
            if (lobby.Players.Any(p => p.Id == caller.Id)) return lobby;
            if (lobby.Players.Count >= lobby.MaxPlayers) throw new LobbyServiceException("Lobby is full");
            lobby.Players.Add(caller);
            return lobby;
        });

        public Task<Lobby> GetLobbyAsync(string lobbyId) => Call(state => Find(state, lobbyId));

        /// <summary>Merges the data keys given.</summary>
        public Task<Lobby> UpdateLobbyAsync(string lobbyId, UpdateLobbyOptions options) => Call(state =>
        {
            Lobby lobby = Find(state, lobbyId);
            foreach (var pair in options.Data) lobby.Data[pair.Key] = pair.Value;
            return lobby;
        });

        public Task RemovePlayerAsync(string lobbyId, string playerId) => Call(state => Find(state, lobbyId).Players.RemoveAll(p => p.Id == playerId));

        public Task DeleteLobbyAsync(string lobbyId) => Call(state => state.Lobbies.Remove(Find(state, lobbyId)));

        public Task SendHeartbeatPingAsync(string lobbyId) => Task.CompletedTask;
    }
}

namespace Unity.Services.Relay.Models
{
    public class Allocation
    {
        public Guid AllocationId { get; set; }
    }

    public class JoinAllocation
    {
        public Guid AllocationId { get; set; }
    }
}

namespace Unity.Services.Relay
{
    using static Unity.Services.Core.UnityServices;

    public class RelayServiceException : Exception
    {
        public RelayServiceException(string message) : base(message) { }
    }

    public class RelayService
    {
        public static RelayService Instance { get; } = new RelayService();

        public Task<Allocation> CreateAllocationAsync(int maxConnections) => Task.FromResult(new Allocation { AllocationId = Guid.NewGuid() });

        public Task<string> GetJoinCodeAsync(Guid allocationId) => Call(state =>
        {
            string code = NewCode();
            state.RelayCodes[code] = allocationId;
            return code;
        });

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode) => Call(state =>
            state.RelayCodes.TryGetValue(joinCode, out Guid id) ? new JoinAllocation { AllocationId = id } : throw new RelayServiceException("No relay has the join code " + joinCode));
    }
}
