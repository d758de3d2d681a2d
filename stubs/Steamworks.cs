// Stand-in for Facepunch.Steamworks (Steamworks, Steamworks.Data): there is no Steam client or Steam server here. Init logs
// this machine's user on; lobbies, with their owner, members and data, live in this process and are shared by every copy of
// a Lobby value. OtherPlayers plays Steam's side of other players, which the start drives from typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public struct SteamId
    {
        public ulong Value;

        public static implicit operator ulong(SteamId id) => id.Value;
        public static implicit operator SteamId(ulong value) => new SteamId { Value = value };

        public override string ToString() => Value.ToString();
    }

    public struct Friend
    {
        public SteamId Id;
        public string Name;
    }

    public static class SteamClient
    {
        public static bool IsLoggedOn { get; internal set; }
        public static string Name { get; internal set; }
        public static SteamId SteamId { get; internal set; }

        /// <summary>
        /// Always logs on as the operating system's user and ignores appid, whereas Facepunch's
        /// Init throws when Steam is not running.
        /// </summary>
        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            Friend user = OtherPlayers.Account(Environment.UserName);
            Name = user.Name;
            SteamId = user.Id;
            IsLoggedOn = true;
        }
    }

    public static class SteamMatchmaking
    {
        public static Action<Lobby> OnLobbyEntered;
        public static Action<Friend, Lobby> OnLobbyInvite;
        public static Action<Lobby, uint, ushort, SteamId> OnLobbyGameCreated;
        public static Action<Lobby, Friend> OnLobbyMemberJoined;

        /// <summary>
        /// Completes at once, ignores maxMembers and has already joined, so OnLobbyEntered fires
        /// inside this call, before the caller's await resumes. In Facepunch, both happen later
        /// through Steam callbacks.
        /// </summary>
        public static Task<Lobby?> CreateLobbyAsync(int maxMembers = 100)
        {
            Lobby lobby = OtherPlayers.Open(OtherPlayers.Account(SteamClient.Name));
            lobby.Join();
            return Task.FromResult<Lobby?>(lobby);
        }
    }

    // Steam's side of other players: a friend joins the user's lobby, invites the user to the friend's own lobby, or starts
    // the game of the lobby the user is in.
    public static class OtherPlayers
    {
        internal static readonly Dictionary<ulong, LobbyState> lobbies = new Dictionary<ulong, LobbyState>();
        static readonly Dictionary<string, Friend> accounts = new Dictionary<string, Friend>();
        static ulong lastId = 76561197960265728;

        internal static Friend Account(string name)
        {
            if (!accounts.TryGetValue(name, out Friend friend))
            {
                accounts[name] = friend = new Friend { Id = ++lastId, Name = name };
            }
            return friend;
        }

        internal static Lobby Open(Friend owner)
        {
            var lobby = new Lobby { Id = ++lastId };
            lobbies[lobby.Id] = new LobbyState { Owner = owner };
            return lobby;
        }

        internal static bool IsUser(Friend friend) => friend.Id.Value == SteamClient.SteamId.Value;

        static Lobby? UsersLobby => lobbies.Where(l => l.Value.Members.Any(IsUser)).Select(l => (Lobby?)new Lobby { Id = l.Key }).FirstOrDefault();

        public static void Joins(string friendName)
        {
            if (UsersLobby is not Lobby lobby)
            {
                Console.WriteLine("You are in no lobby");
                return;
            }
            Friend friend = Account(friendName);
            lobbies[lobby.Id].Members.Add(friend);
            SteamMatchmaking.OnLobbyMemberJoined?.Invoke(lobby, friend);
        }

        public static void Invites(string friendName, bool started)
        {
            Friend friend = Account(friendName);
            Lobby lobby = Open(friend);
            lobbies[lobby.Id].Members.Add(friend);
            if (started)
            {
                StartGame(lobby);
            }
            SteamMatchmaking.OnLobbyInvite?.Invoke(friend, lobby);
        }

        public static void Starts()
        {
            if (UsersLobby is not Lobby lobby || lobby.IsOwnedBy(SteamClient.SteamId))
            {
                Console.WriteLine("You are in no friend's lobby");
                return;
            }
            StartGame(lobby);
        }

        // What the owner's game does once its server runs.
        static void StartGame(Lobby lobby)
        {
            lobby.SetData("Has Started", "Yes");
            lobby.SetGameServer(lobby.Owner.Id);
        }

        public static void Reset()
        {
            lobbies.Clear();
            accounts.Clear();
            SteamClient.IsLoggedOn = false;
            SteamClient.Name = null;
            SteamClient.SteamId = default;
            SteamMatchmaking.OnLobbyEntered = null;
            SteamMatchmaking.OnLobbyInvite = null;
            SteamMatchmaking.OnLobbyGameCreated = null;
            SteamMatchmaking.OnLobbyMemberJoined = null;
        }
    }
}

namespace Steamworks.Data
{
    internal class LobbyState
    {
        public Friend Owner;
        public readonly List<Friend> Members = new List<Friend>();
        public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
        public bool FriendsOnly, Joinable;
        public SteamId GameServer;
    }

    // A Lobby value that names no lobby (the default) has no owner.
    public struct Lobby
    {
        public SteamId Id;

        LobbyState State => OtherPlayers.lobbies.TryGetValue(Id, out LobbyState state) ? state : null;

        public Friend Owner => State?.Owner ?? default;

        public bool IsOwnedBy(SteamId k) => State != null && State.Owner.Id.Value == k.Value;

        public bool SetFriendsOnly() => State.FriendsOnly = true;

        public bool SetJoinable(bool b)
        {
            State.Joinable = b;
            return true;
        }

        public bool SetData(string key, string value)
        {
            State.Data[key] = value;
            return true;
        }

        public string GetData(string key) => State != null && State.Data.TryGetValue(key, out string value) ? value : "";

        // Every member hears of it; the user is the only member in this process.
        public void SetGameServer(SteamId steamServer)
        {
            State.GameServer = steamServer;
            if (State.Members.Any(OtherPlayers.IsUser))
            {
                SteamMatchmaking.OnLobbyGameCreated?.Invoke(this, 0, 0, steamServer);
            }
        }

        /// <summary>
        /// Joins synchronously and with no member limit, where Facepunch's Join is asynchronous.
        /// </summary>
        public void Join()
        {
            State.Members.Add(OtherPlayers.Account(SteamClient.Name));
            SteamMatchmaking.OnLobbyEntered?.Invoke(this);
        }

        public void Leave()
        {
            State?.Members.RemoveAll(OtherPlayers.IsUser);
        }

        public override string ToString()
        {
            LobbyState state = State;
            if (state == null)
            {
                return "no lobby";
            }
            return string.Format("{0}'s lobby {1}: members {2}; friends only {3}; joinable {4}; game server {5}; {6}", state.Owner.Name, Id,
                string.Join(" ", state.Members.Select(m => m.Name)), state.FriendsOnly, state.Joinable, state.GameServer,
                string.Join(", ", state.Data.Select(d => d.Key + " " + d.Value)));
        }
    }
}
