/*
 * Starts Netcode as host or client. The first class chooses by an inspector flag.
 * SteamConnectionStarter reads the current lobby from SteamLobbyManager, points the Facepunch
 * transport at the lobby owner's Steam ID, and hosts if the local user owns the lobby, otherwise
 * joins. Its callbacks swap UI panels when a client connects and mark the lobby as started.
 */
using UnityEngine;
using Unity.Netcode;
using Steamworks;
using Netcode.Transports.Facepunch;
using TMPro;

public class ConnectionStarter_SyverenTestingGrounds : MonoBehaviour
{
    public bool startAsHost = false;
    void Start()
    {
        if (startAsHost)
        {
            NetworkManager.Singleton.StartHost();
        }
        else
        {
            NetworkManager.Singleton.StartClient();
        }
    }
}
public class SteamConnectionStarter : MonoBehaviour
{
    public Steamworks.Data.Lobby currentLobby;
    public TMP_Text inHandTXT;
    public GameObject startingGamePNL;
    // Start is called before the first frame update
    void Start()
    {
        // Handlers are subscribed before StartHost or StartClient, so events raised during startup
        // are received.
        NetworkManager.Singleton.OnServerStarted += OnServerStarted;
        NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnectedCallback;

        if (SteamLobbyManager.instance)
        {
            currentLobby = SteamLobbyManager.instance.currentLobby;

            // Clients connect to the owner's Steam ID; on the host this value is its own ID.
            NetworkManager.Singleton.GetComponent<FacepunchTransport>().targetSteamId = currentLobby.Owner.Id;

            if (currentLobby.IsOwnedBy(SteamClient.SteamId))
            {
                NetworkManager.Singleton.StartHost();
            }
            else
            {
                NetworkManager.Singleton.StartClient();
            }
        }        
    }
    private void OnClientConnectedCallback(ulong obj)
    {
        // On the host this can run once for each connecting client; repeating it leaves the same
        // UI state.
        inHandTXT.gameObject.SetActive(true);
        startingGamePNL.SetActive(false);
    }
    private void OnServerStarted()
    {        

        // Only the lobby owner registers itself as the game server and sets "Has Started" to "Yes"
        // in the lobby data.
        if (currentLobby.IsOwnedBy(SteamClient.SteamId))
        {
            currentLobby.SetGameServer(SteamClient.SteamId);
            currentLobby.SetData("Has Started", "Yes");
            Debug.Log("Has game started " + currentLobby.GetData("Has Started") + " (" + name + ")");

            Debug.Log("Sent game started callback, and set lobby data (" + name + ")");
        }
    }
}
