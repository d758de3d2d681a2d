/*
 * Drives each user-facing flow of the example end to end through typed lines: Steam start-up and
 * the lobby, starting the game as host, a direct address-and-port connection, walking and looking,
 * build mode, the inventory, pick-up prompts and the grow pot. Each test boots a scene with Start,
 * feeds further lines with Run or Hold, then checks the captured console Log, named scene objects
 * and the NetworkManager singleton. Because the tests share that state, they run one at a time.
 */
using System.Linq;
using Steamworks;
using Steamworks.Data;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using Xunit;

// One test for each thing a user does from the start.
public class Jobs : Play
{
    [Fact]
    public void Steam_start_up_logs_on_and_hands_over_to_the_lobby_manager()
    {
        // One wait is enough for the log-in; by then the start-up object is gone and the lobby
        // manager's component has been switched on.
        Start("Lobby", "wait 1");
        Assert.Contains("Steam has logged in (SteamStartUp)", Log);
        Assert.True(Get<SteamLobbyManager>("SteamLobbyManager").enabled);
        Assert.Null(GameObject.Find("SteamStartUp"));
    }

    [Fact]
    public void Lobby_is_hosted_friends_only_and_joinable_and_tells_who_joins()
    {
        // The simulated Steam join of Bob and the show line write the lobby's members and flags
        // into the log, which the checks below match word for word.
        Start("Lobby", "wait 2", "steam joins Bob", "show SteamLobbyManager");
        Assert.Contains("You have joined " + SteamClient.Name + "'s lobby", Log);
        Assert.NotNull(GameObject.Find("StartButton"));
        Assert.Contains("members " + SteamClient.Name + " Bob; friends only True; joinable True", Log);
        Assert.Contains("Bob joined the lobby (SteamLobbyManager)", Log);
    }

    [Fact]
    public void An_invite_button_joins_the_friends_lobby_and_goes_after_20_seconds()
    {
        Start("Lobby", "wait 2", "steam invites Alice", "show");
        // Keeps the player's first lobby so that, after joining Alice, it can be checked as left
        // behind with a blank member list.
        Lobby own = SteamLobbyManager.instance.currentLobby;
        Assert.Contains("Alice invited you to Alice's lobby", Log);
        Assert.Contains("FriendName: Alice", Log);
        Run("click InviteButton(Clone) JoinFriend");
        Assert.Contains("You have joined Alice's lobby", Log);
        Assert.Contains("members ;", own.ToString());
        // Once Alice's lobby is joined the Start button is no longer found, unlike in the player's
        // own lobby.
        Assert.Null(GameObject.Find("StartButton"));
        // The button is still present after 997 waits and gone after 2 more, which pins its
        // removal inside that window.
        Run("wait 997");
        Assert.NotNull(GameObject.Find("InviteButton(Clone)"));
        Run("wait 2");
        Assert.Null(GameObject.Find("InviteButton(Clone)"));
    }

    [Fact]
    public void The_owner_starts_the_game_as_host_and_marks_the_lobby_started()
    {
        // The show line prints the lobby data, where the game server entry carries the owner's own
        // SteamId and the started flag reads Yes.
        Start("Lobby", "wait 2", "click SteamLobbyManager StartGame", "wait 1", "show SteamLobbyManager");
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.Contains("Game is starting for other players", Log);
        Assert.Contains("game server " + SteamClient.SteamId + "; Has Started Yes", Log);
        Assert.Null(GameObject.Find("StartingPanel"));
        Assert.NotNull(GameObject.Find("InHandText"));
        // Exactly one SteamLobbyManager root must survive the scene change, so loading the game
        // leaves no duplicate manager.
        Assert.Single(Engine.roots, root => root.name == "SteamLobbyManager");
    }

    [Fact]
    public void Direct_connection_takes_the_typed_address_and_port_and_starts_once()
    {
        // A port of "port" does not parse, so after OnValueChanged the transport's address stays
        // null and nothing from the invalid pair is applied.
        Start("Game", "type AddressInput 127.0.0.1", "type PortInput port", "click GameManager OnValueChanged");
        var transport = Get<UnityTransport>("NetworkManager");
        Assert.Null(transport.Address);
        // With 7777 typed, the pair is applied; pressing Client after Host is refused with the
        // logged warning, so only one instance starts.
        Run("type PortInput 7777", "click GameManager OnValueChanged", "click GameManager HostButton", "click GameManager ClientButton");
        Assert.Equal(("127.0.0.1", (ushort)7777), (transport.Address, transport.Port));
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.Contains("Warning: Cannot start client while an instance is already running", Log);
    }

    [Fact]
    public void Walking_follows_the_facing_and_the_look_is_held_within_90_degrees()
    {
        Start("TestingGrounds", "wait 2");
        // Ten W steps move 2 units along z, so each step is 0.2.
        Hold("W", 10);
        Assert.Equal(2f, Player.position.z, 3);
        // After 45 E steps the facing points along +x, as one more W step then moves x by 0.2.
        Hold("E", 45);
        Run("W");
        Assert.Equal(0.2f, Player.position.x, 3);
        // MouseX=-45 turns the facing back to +z, shown by S taking z from 2 to 1.8; MouseY=100
        // asks for more than 90 degrees of pitch, yet the camera's forward ends at y = 1, straight
        // up.
        Run("MouseX=-45", "S", "MouseY=100");
        Assert.Equal(1.8f, Player.position.z, 3);
        Assert.Equal(1f, (Player.GetComponentInChildren<Camera>().transform.rotation * Vector3.forward).y, 3);
        // The cursor stays locked during play until Return releases it.
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Run("Return");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void Build_mode_places_a_grow_pot_for_the_host_only()
    {
        // Across these look changes and clicks, one pot is created at (0, 0, 1.6); after B the
        // ghost renderer is off.
        Start("TestingGrounds", "wait 2", "MouseY=-22.5", "Mouse0", "MouseY=45", "Mouse0", "B");
        Assert.Contains("Creating GrowPot At (0.00, 0.00, 1.60)", Log);
        Assert.NotNull(GameObject.Find("GrowPot(Clone)"));
        Assert.False(Get<MeshRenderer>("ObjectGhost").enabled);
        // A further click after B creates nothing, so the count of creations stays at one.
        Run("MouseY=-45", "Mouse0");
        Assert.Equal(1, Count("Creating GrowPot"));

        // After booting Game again and joining as a client, the same click is refused with Is Not
        // Host and no pot appears.
        Start("Game", "wait 1", "click GameManager ClientButton", "Mouse0");
        Assert.Contains("Is Not Host", Log);
        Assert.Null(GameObject.Find("GrowPot(Clone)"));
    }

    [Fact]
    public void Inventory_drops_one_of_the_chosen_slot()
    {
        // Alpha3 chooses the third slot, index 2 of SlotItems; dropping moves the marker onto
        // Slot3 and lowers the label, so a quantity of 5 becomes "[4X]".
        Start("TestingGrounds", "wait 2", "Alpha3");
        InventoryItem item = Get<InventoryManager>("InventoryManager").SlotItems[2];
        int quantity = item.GetQuantity();
        Run("X", "wait 1");
        Assert.Equal(GameObject.Find("Slot3").transform.position, GameObject.Find("SlotMarker").transform.position);
        Assert.Equal(item.GetName() + "\n[" + (quantity - 1) + "X]", Get<TMP_Text>("Slot3Text").text);
        // The dropped world item carries the slot item's name in its networked ItemName.
        Assert.Equal(item.GetName(), Get<InteractBlock>("WorldDropItem(Clone)").ItemName.Value.ToString());
    }

    [Fact]
    public void Pick_up_prompt_faces_the_player_within_3_units()
    {
        Start("TestingGrounds", "wait 2", "X");
        // Five steps of 0.2 put the player 1 unit forward, close enough for the prompt, which
        // faces back along -z toward the player.
        Hold("W", 5);
        GameObject prompt = GameObject.Find("InteractText");
        Assert.Equal("Press F To Pick Up ( " + Get<InteractBlock>("WorldDropItem(Clone)").ItemName.Value + " | 1X)", prompt.GetComponent<TMP_Text>().text);
        Assert.Equal(-1f, (prompt.transform.rotation * Vector3.forward).z, 3);
        // Eleven more steps make 3.2 units from the start, and the prompt is removed.
        Hold("W", 11);
        Assert.Null(GameObject.Find("InteractText"));
    }

    [Fact]
    public void In_hand_text_follows_the_number_keys()
    {
        // Alpha7 puts the seventh slot in hand, whose item here is the Clippers.
        Start("TestingGrounds", "wait 2", "Alpha7", "wait 1");
        Assert.Equal("In Hand: Clippers", Get<TMP_Text>("InHandText").text);
    }

    [Theory]
    [InlineData("BasicPot")]
    [InlineData("GrowPot(Clone)")]
    public void Pot_grows_with_a_light_and_harvest_keeps_the_light(string name)
    {
        // Both pot kinds take the same set-up; with a light, 4 steps of 0.25 bring growth to 1,
        // after which watering is refused.
        dynamic pot = StartPot(name, "AddGrowMedium", "AddSeed", "AddLightStand", "AddGrowLight", "WaterPlant");
        Run("wait 250", "click " + name + " WaterPlant");
        Assert.Equal(4, Count("Growing plant by 0.25 (" + name + ")"));
        Assert.True(pot.isGrown);
        Assert.Contains("Cant water, plant is fully grown (" + name + ")", Log);
        // Harvesting empties seed, medium and growth but leaves the light in place, and the
        // networked pot never logs a resync along the way.
        Run("click " + name + " HarvistPlant");
        Assert.False(pot.isGrown || pot.hasSeed || pot.hasGrowMedium);
        Assert.True(pot.hasLight);
        Assert.DoesNotContain("ReSyncWithServer", Log);
    }
}
