/*
 * Keeps one Steam lobby session that lasts across scenes. On start it registers the matchmaking
 * callbacks, reads the local Steam name and id, and creates a lobby. Entering a lobby stores it in
 * currentLobby, which the handlers and StartGame use to tell the owner from members. The owner
 * loads the game scene through StartGame, and members load it when the lobby's game is created or
 * when the lobby is already flagged as started.
 */
using Steamworks;
using Steamworks.Data;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SteamLobbyManager : NetworkBehaviour
{
    public string steamName;
    public SteamId steamID;
    public int maxPlayers;

    public Lobby currentLobby;
    public string gameScene;

    public static SteamLobbyManager instance;

    public Button startGameBTN;
    public GameObject steamInvites;
    public SteamInviteBTN inviteBTNPrefab;

    private void Start()
    {
        // A later instance removes only this component, not its GameObject, and returns before
        // registering the callbacks a second time.
        if (instance)
        {
            Destroy(this);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        // Setup Steam Callbacks
        SteamMatchmaking.OnLobbyEntered += OnLobbyEntered;
        SteamMatchmaking.OnLobbyInvite += OnLobbyInvite;
        SteamMatchmaking.OnLobbyGameCreated += OnLobbyGameCreated;
        SteamMatchmaking.OnLobbyMemberJoined += OnLobbyMemberJoined;



        //Set Steam playerdata
        steamName = SteamClient.Name;
        steamID = SteamClient.SteamId;

        // The task is not awaited; currentLobby is set only when OnLobbyEntered runs.
        SteamMatchmaking.CreateLobbyAsync(maxPlayers);
    }

    private void OnLobbyMemberJoined(Lobby lobby, Friend friend)
    {
        Debug.Log(friend.Name + " joined the lobby (" + name + ")");
    }

    private void OnLobbyGameCreated(Lobby lobby, uint arg2, ushort arg3, SteamId steamID)
    {
        // The owner loads the scene through StartGame, so here only members load it.
        if (!currentLobby.IsOwnedBy(SteamClient.SteamId))
        {
            Debug.Log("Game is starting (" + name + ")");
            SceneManager.LoadScene(gameScene);
        }
        else
            Debug.Log("Game is starting for other players (" + name + ")");
    }

    private void OnLobbyInvite(Friend friend, Lobby lobby)
    {
        Debug.Log(friend.Name + " invited you to " + lobby.Owner.Name + "'s lobby (" + name + ")");

        SteamInviteBTN thisbtn = Instantiate(inviteBTNPrefab, steamInvites.transform);
        thisbtn.inviteLobby = lobby;
        thisbtn.friendNameText.text = friend.Name;

        // The invite button removes itself after 20 seconds.
        Destroy(thisbtn.gameObject, 20);
    }

    private void OnLobbyEntered(Lobby lobby)
    {
        Debug.Log("You have joined " + lobby.Owner.Name + "'s lobby (" + name + ")");
        currentLobby = lobby;
        // Only the owner sees the start button.
        startGameBTN.gameObject.SetActive(currentLobby.IsOwnedBy(SteamClient.SteamId));

        if (currentLobby.IsOwnedBy(SteamClient.SteamId))
        {
            currentLobby.SetFriendsOnly();
            currentLobby.SetJoinable(true);
        }
        else
        {
            // Members who join after the start go straight to the game scene.
            if (currentLobby.GetData("Has Started") == "Yes")
            {
                Debug.Log("Game is starting (" + name + ")");
                SceneManager.LoadScene(gameScene);
            }
        }
    }

    public void StartGame()
    {
        if (currentLobby.IsOwnedBy(SteamClient.SteamId))
        {
            Debug.Log("You are starting the game (" + name + ")");
            SceneManager.LoadScene(gameScene);
        }
    }
}
