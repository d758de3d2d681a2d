/*
 * Starts the Steam client and logs any failure. Once logged on, it enables the lobby manager and
 * destroys its own object; otherwise it leaves both as they are.
 */
using UnityEngine;

public class SteamStartUp : MonoBehaviour
{
    public SteamLobbyManager lobbyManager;

    private void Start()
    {
        try
        {
            Steamworks.SteamClient.Init(480, true);
        }
        catch (System.Exception exp)
        {
            Debug.LogError(string.Format("Steam did not start up correctly, Exception: {0} ({1})", exp, name));
        }

        if (Steamworks.SteamClient.IsLoggedOn) Debug.Log("Steam has logged in (" + name + ")");
        else return;

        lobbyManager.enabled = true;

        Destroy(gameObject);
    }
}
