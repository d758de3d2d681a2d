// The start's scenes, built in code as Unity's scene files would hold them: Lobby, Game and TestingGrounds, with only the
// objects, prefabs and values that src/ looks up or references. Serialized fields, private ones too, are set by name as
// Unity's serializer sets them. Missing art is a blank placeholder: a Material with a name.
using System.Reflection;
using Netcode.Transports.Facepunch;
using Steamworks;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    // Starts the engine afresh in the named scene.
    public static void Boot(string scene)
    {
        // Reset clears the roots, pending destroys, input and cursor, and OtherPlayers drops its
        // lobbies, accounts and Steam callbacks, so nothing from an earlier boot is left behind.
        Engine.Reset();
        OtherPlayers.Reset();
        // NetworkManager's constructor sets Singleton, so clearing it leaves a Lobby scene, which
        // builds no manager, with none.
        NetworkManager.Singleton = null;
        SteamLobbyManager.instance = null;
        // This must be set before Load, which calls it; SceneManager.LoadScene later builds scenes
        // through the same delegate.
        Engine.buildScene = Build;
        Engine.Load(scene);
    }

    /// <summary>
    /// Game and TestingGrounds share one layout. An unknown name only logs an error, and since Load
    /// has already removed the old objects, the scene is left empty.
    /// </summary>
    static void Build(string scene)
    {
        if (scene == "Lobby")
        {
            Lobby();
        }
        else if (scene == "Game" || scene == "TestingGrounds")
        {
            Game(scene == "TestingGrounds");
        }
        else
        {
            Debug.LogError("No scene named " + scene);
        }
    }

    /// <summary>
    /// The constructor makes the object a root, and giving it a parent takes it back out of the
    /// roots. An inactive object is skipped by Find, and its scripts do not run.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var obj = new GameObject(name);
        if (parent != null)
        {
            obj.transform.parent = parent.transform;
        }
        obj.SetActive(active);
        return obj;
    }

    // A prefab stands outside the scene.
    static GameObject Prefab(string name)
    {
        GameObject prefab = Obj(name);
        Engine.roots.Remove(prefab);
        return prefab;
    }

    /// <summary>
    /// Sets each named field by reflection. GetField sees public fields inherited from base types,
    /// but not private fields declared there. A name that T lacks makes GetField return null, so
    /// SetValue throws, as it also does for a value of the wrong type.
    /// </summary>
    static T Add<T>(GameObject obj, params (string field, object value)[] fields) where T : Component, new()
    {
        T component = obj.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }

    static void Lobby()
    {
        GameObject inviteButton = Prefab("InviteButton");
        var friendName = Obj("FriendName", inviteButton).AddComponent<TMP_Text>();
        // With enabled false, SteamLobbyManager's Start and Update don't run until something
        // enables it. inviteBTNPrefab holds the prefab's SteamInviteBTN, whose friendNameText
        // points at the prefab's own FriendName; Instantiate repoints that field at the copy's
        // FriendName.
        var lobbyManager = Add<SteamLobbyManager>(Obj("SteamLobbyManager"), ("enabled", false), ("maxPlayers", 4), ("gameScene", "Game"),
            ("startGameBTN", Obj("StartButton", active: false).AddComponent<Button>()), ("steamInvites", Obj("InvitesPanel")),
            ("inviteBTNPrefab", Add<SteamInviteBTN>(inviteButton, ("friendNameText", friendName))));
        Add<SteamStartUp>(Obj("SteamStartUp"), ("lobbyManager", lobbyManager));
    }

    static void Game(bool testingGrounds)
    {
        GameObject player = Prefab("Player");
        GameObject cameraLocation = Obj("CameraLocation", player);
        // The camera sits 1.6 above the player's origin, so a player at (0, 0, 0) looks from (0,
        // 1.6, 0).
        cameraLocation.transform.localPosition = new Vector3(0, 1.6f, 0);
        var camera = Obj("Camera", cameraLocation).AddComponent<Camera>();
        player.AddComponent<NetworkObject>();
        Add<PlayerScript>(player, ("Camera", camera.gameObject));
        Add<PlayerLook>(player, ("camera_location", cameraLocation.transform), ("playerCamera", camera));
        player.AddComponent<PlayerHand_TestingScript>();

        GameObject networkManager = Obj("NetworkManager");
        // StartHost and StartClient instantiate PlayerPrefab as the local player.
        Add<NetworkManager>(networkManager, ("PlayerPrefab", player));
        networkManager.AddComponent<UnityTransport>();
        networkManager.AddComponent<FacepunchTransport>();

        GameObject growPot = Prefab("GrowPot");
        var growPotNetworkObject = growPot.AddComponent<NetworkObject>();
        Pot<BasicPotNetworked>(growPot);
        GameObject worldDropItem = Prefab("WorldDropItem");
        var worldDropItemNetworkObject = worldDropItem.AddComponent<NetworkObject>();
        GameObject interactText = Obj("InteractText", worldDropItem, false);
        interactText.AddComponent<TMP_Text>();
        Add<InteractBlock>(worldDropItem, ("InteractText", interactText));

        GameObject gameManager = Obj("GameManager");
        gameManager.AddComponent<NetworkObject>();
        GameObject addressInput = Obj("AddressInput");
        addressInput.AddComponent<TMP_InputField>();
        GameObject portInput = Obj("PortInput");
        portInput.AddComponent<TMP_InputField>();
        // GrowPotPrefab and WorldDropItem take the prefabs' NetworkObject components, not their
        // GameObjects.
        Add<GameManager>(gameManager, ("NetworkManagerGameObject", networkManager), ("AddressInputField", addressInput), ("PortInputField", portInput),
            ("GrowPotPrefab", growPotNetworkObject), ("WorldDropItem", worldDropItemNetworkObject));

        GameObject inHandText = Obj("InHandText", active: false);
        inHandText.tag = "Text";
        Add<SteamConnectionStarter>(Obj("SteamConnectionStarter"), ("inHandTXT", inHandText.AddComponent<TMP_Text>()), ("startingGamePNL", Obj("StartingPanel")));

        var slots = new GameObject[9];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = Obj("Slot" + (i + 1));
            // The nine slots form a row at y 20, spaced 60 apart: Slot1 is at x 100 and Slot9 at
            // 100 + 60 × 8 = 580.
            slots[i].transform.position = new Vector3(100 + 60 * i, 20, 0);
            Obj("Slot" + (i + 1) + "Text", slots[i]).AddComponent<TMP_Text>();
        }
        GameObject inventoryManager = Obj("InventoryManager");
        inventoryManager.AddComponent<NetworkObject>();
        Add<InventoryManager>(inventoryManager, ("GameManager", gameManager), ("Slots", slots), ("SlotMarker", Obj("SlotMarker")));

        Obj("PlacementGhostPrefab");
        Obj("ObjectGhost").AddComponent<MeshRenderer>();
        Pot<BasicPot>(Obj("BasicPot"));
        if (testingGrounds)
        {
            Add<ConnectionStarter_SyverenTestingGrounds>(Obj("ConnectionStarter"), ("startAsHost", true));
        }
    }

    // A pot grows by a quarter about every second while watered, a full watering lasting four growths.
    static void Pot<T>(GameObject pot) where T : Component, new()
    {
        // GrowingMedium starts hidden and shows the same dry Material instance that is passed as
        // growingMediumDry_M. Instantiate remaps GameObject and component fields but not
        // Materials, so a copied pot shares both materials with the prefab.
        GameObject growingMedium = Obj("GrowingMedium", pot, false);
        var dry = new Material("GrowingMediumDry");
        growingMedium.AddComponent<MeshRenderer>().material = dry;
        GameObject plant = Obj("Plant", pot);
        plant.transform.localScale = Vector3.zero;
        Add<T>(pot, ("growingPot_GO", Obj("Pot", pot)), ("growingMedium_GO", growingMedium), ("plant_GO", plant),
            ("LightStand_GO", Obj("LightStand", pot, false)), ("growLight_GO", Obj("GrowLight", pot, false)), ("plantSeed_GO", Obj("Seed", pot, false)),
            ("growingMediumWet_M", new Material("GrowingMediumWet")), ("growingMediumDry_M", dry), ("growTime", 1f), ("growAmmount", 0.25f), ("dryingAmmount", 0.25f));
    }
}
