/*
 * Checks the rules beneath the user-facing flows: refusals when a pot is not ready, growth with
 * and without a light and while dry, which stale values make the server send its state back, and
 * what a resync clears or sets. It also covers how a lobby member follows the owner into the game
 * and that an empty slot drops nothing. Private pot fields are read through Field, and the pot is
 * handled as dynamic where both pot kinds are tested.
 */
using Netcode.Transports.Facepunch;
using Unity.Netcode;
using UnityEngine;
using Xunit;

// The rules, branches and error paths that the jobs rest on.
public class Rules : Play
{
    [Theory]
    [InlineData("BasicPot")]
    [InlineData("GrowPot(Clone)")]
    public void Pot_refuses_what_it_is_not_ready_for(string name)
    {
        // Each step is tried before its prerequisite: water and seed before a medium, light before
        // a stand, harvest before growth; the closing two waters show the first is taken and only
        // the second is refused as saturated.
        StartPot(name, "WaterPlant", "AddSeed", "AddGrowLight", "HarvistPlant", "AddGrowMedium", "AddSeed", "WaterPlant", "WaterPlant");
        Assert.Contains("Cant water, plant pot has no grow medium (" + name + ")", Log);
        Assert.Contains("Can't add seed, no grow medium (" + name + ")", Log);
        Assert.Contains("Can't add grow light, no light stand (" + name + ")", Log);
        Assert.Contains("Cant harvest, not fully grown (" + name + ")", Log);
        Assert.Equal(1, Count("Cant water, growing medium is saturated"));
    }

    [Theory]
    [InlineData("BasicPot")]
    [InlineData("GrowPot(Clone)")]
    public void Without_a_light_growth_is_halved_and_stops_while_dry_until_watered(string name)
    {
        // Without a light each step grows 0.125, half the lit 0.25; four steps reach 0.5 before
        // the medium dries and isWatered turns false.
        dynamic pot = StartPot(name, "AddGrowMedium", "AddSeed", "WaterPlant");
        Run("wait 250");
        Assert.Equal(4, Count("Growing plant by 0.125 !No Grow Light (" + name + ")"));
        Assert.Contains("Growing medium is to dry (" + name + ")", Log);
        Assert.False(pot.isWatered);
        // A further 100 waits add no step while dry; a fresh watering and 250 waits give 4 more, 8
        // in all, reaching 1.
        Run("wait 100");
        Assert.Equal(4, Count("Growing plant by 0.125"));
        Run("click " + name + " WaterPlant", "wait 250");
        Assert.Equal(8, Count("Growing plant by 0.125"));
        Assert.True(pot.isGrown);
        Assert.Equal(1f, (float)Field(pot, "grownPercent"));
    }

    [Fact]
    public void Networked_pot_sends_the_servers_state_back_for_any_stale_field_but_the_timer()
    {
        // After 60 waits the pot is watered to 0.75 and grown by one 0.125 step; the array mirrors
        // the arguments CheckReSyncRPC takes, with the pot's own timer at index 5.
        var pot = (BasicPotNetworked)StartPot("GrowPot(Clone)", "AddGrowMedium", "AddSeed", "WaterPlant");
        Run("wait 60");
        object[] server = { 0UL, 0.75f, 0.125f, 1f, 0f, pot.timer, true, true, false, false, true, true, false };
        for (int i = 1; i < server.Length; i++)
        {
            // Each pass changes one value of a copy, flipping a bool or raising a float by 0.5 so
            // that 0.75 becomes 1.25; every change except the timer's must log one resync.
            var stale = (object[])server.Clone();
            stale[i] = stale[i] is bool b ? !b : (float)stale[i] + 0.5f;
            int resyncs = Count("ReSyncWithServer was called");
            typeof(BasicPotNetworked).GetMethod("CheckReSyncRPC").Invoke(pot, stale);
            Assert.Equal(i == 5 ? resyncs : resyncs + 1, Count("ReSyncWithServer was called"));
            // The stale report leaves the pot as it was, including the plant scale, which follows
            // grownPercent.
            Assert.Equal((0.75f, 0.125f), ((float)Field(pot, "wateredPercent"), (float)Field(pot, "grownPercent")));
            Assert.True(pot.hasSeed && pot.canGrow && pot.isWatered && !pot.isGrown && !pot.hasLightStand && !pot.hasLight);
            Assert.Equal(0.125f, ((GameObject)Field(pot, "plant_GO")).transform.localScale.x);
        }
    }

    [Fact]
    public void Resync_clears_what_the_server_has_not_and_waters_a_pot_the_client_has_grown()
    {
        var pot = (BasicPotNetworked)StartPot("GrowPot(Clone)", "AddGrowMedium", "AddSeed", "AddLightStand", "AddGrowLight", "WaterPlant");
        Run("wait 250");
        var medium = (GameObject)Field(pot, "growingMedium_GO");
        // A resync saying watered, sent while the client's pot had grown, leaves the pot watered
        // but not grown and gives the medium its wet material.
        pot.ReSyncWithServerClientRPC(1f, 0f, 1f, 0f, 1f, true, true, true, true, true, true, false);
        Assert.True(pot.isWatered && !pot.isGrown);
        Assert.Equal("GrowingMediumWet", medium.GetComponent<Renderer>().material.name);
        // With every flag false, the resync clears each state, hides the medium and light objects
        // and gives the medium its dry material.
        pot.ReSyncWithServerClientRPC(0f, 0f, 1f, 0f, 1f, false, false, false, false, false, false, false);
        Assert.False(pot.isWatered || pot.hasGrowMedium || pot.hasSeed || pot.hasLightStand || pot.hasLight || pot.canGrow);
        Assert.False(medium.activeSelf || ((GameObject)Field(pot, "growLight_GO")).activeSelf);
        Assert.Equal("GrowingMediumDry", medium.GetComponent<Renderer>().material.name);
    }

    [Fact]
    public void A_member_does_not_start_the_game_but_follows_the_owner_as_a_client()
    {
        // As a member of Alice's lobby, clicking StartGame neither logs the start nor creates a
        // NetworkManager.
        Start("Lobby", "wait 2", "steam invites Alice", "click InviteButton(Clone) JoinFriend", "click SteamLobbyManager StartGame");
        Assert.DoesNotContain("You are starting the game", Log);
        Assert.Null(GameObject.Find("NetworkManager"));
        // The simulated start from Steam makes the member a client only, with the transport aimed
        // at the lobby owner's SteamId.
        Run("steam starts", "wait 1");
        Assert.Contains("Game is starting (SteamLobbyManager)", Log);
        Assert.False(NetworkManager.Singleton.IsHost);
        Assert.True(NetworkManager.Singleton.IsClient);
        Assert.Equal((ulong)SteamLobbyManager.instance.currentLobby.Owner.Id, Get<FacepunchTransport>("NetworkManager").targetSteamId);
        Assert.NotNull(GameObject.Find("InHandText"));
    }

    [Fact]
    public void Joining_a_lobby_whose_game_has_started_loads_it_at_once()
    {
        // The invite marks Alice's lobby as started, so joining goes straight into the game as a
        // client.
        Start("Lobby", "wait 2", "steam invites Alice started", "click InviteButton(Clone) JoinFriend", "wait 1");
        Assert.Contains("Game is starting (SteamLobbyManager)", Log);
        Assert.True(NetworkManager.Singleton.IsClient);
        Assert.Equal("Alice", SteamLobbyManager.instance.currentLobby.Owner.Name);
    }

    [Fact]
    public void An_empty_slot_drops_nothing()
    {
        // Alpha7 picks index 6; pressing X once more than the quantity, for example 4 presses for
        // 3 items, empties the slot and creates exactly 3 drops, the last press none.
        Start("TestingGrounds", "wait 2", "Alpha7");
        InventoryItem item = Get<InventoryManager>("InventoryManager").SlotItems[6];
        int quantity = item.GetQuantity();
        for (int i = 0; i <= quantity; i++)
        {
            Run("X", "wait 1");
        }
        Assert.Equal(0, item.GetQuantity());
        Assert.Equal(quantity, Count("Creating WorldDropItem"));
    }
}
