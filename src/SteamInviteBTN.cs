/*
 * Holds an invited lobby; clicking leaves the current lobby, then joins that one.
 */
using Steamworks.Data;
using TMPro;
using UnityEngine;

public class SteamInviteBTN : MonoBehaviour
{
    public Lobby inviteLobby;
    public TMP_Text friendNameText;
    
    public void JoinFriend()
    {
        SteamLobbyManager.instance.currentLobby.Leave();
        inviteLobby.Join();
    }
}
