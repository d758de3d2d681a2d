/*
 * Connects a Netcode session from UI buttons and input fields, and spawns networked objects on the
 * server when asked. Start caches the NetworkManager component from an assigned object, and the
 * buttons start a client or host only once that cache is set. OnValueChanged reads the address and
 * port fields and passes them to the UnityTransport whenever the port parses as a ushort. The two
 * spawn RPCs run on the server, instantiate a prefab at a given position and spawn it. Update
 * polls until the local player object exists, and other scripts read it from here.
 */
using UnityEngine;
using TMPro;
using Unity.Netcode.Transports.UTP;
using Unity.Netcode;
using System;

public class GameManager : NetworkBehaviour
{
    public NetworkObject LocalPlayerObject;
    public GameObject NetworkManagerGameObject;
    NetworkManager NManager;
    NetworkObject NetObject;

    string AddressInput = "";
    string PortInput = "";
    public GameObject AddressInputField;
    public GameObject PortInputField;

    [Header("Prefabs")]
    [SerializeField]
    NetworkObject GrowPotPrefab;
    [SerializeField]
    NetworkObject WorldDropItem;

    public void ClientButton()
    {
        if (NManager != null)
        {
            NManager.StartClient();
        }
    }
    public void HostButton()
    {
        if (NManager != null)
        {
            NManager.StartHost();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        NManager = NetworkManagerGameObject.GetComponent<NetworkManager>();
        NetObject = GetComponent<NetworkObject>();
    }

    public void OnValueChanged()
    {
        AddressInput = AddressInputField.GetComponent<TMP_InputField>().text;
        PortInput = PortInputField.GetComponent<TMP_InputField>().text;

        ushort port;
        // An empty port or one out of range, such as "70000", fails the parse, so the transport
        // keeps its previous connection data.
        if (ushort.TryParse(PortInput, out port))
        {
            NetworkManagerGameObject.GetComponent<UnityTransport>().SetConnectionData(AddressInput, port);
        }

    }

    [Rpc(SendTo.Server)]
    public void SpawnItemRpc(string Item, Vector3 Position)
    {
        // This check passes only on a host; a server that is not also a client takes the else
        // branch and spawns nothing.
        if (NetworkManager.Singleton.IsHost)
        {
            print("Creating " + Item + " At " + Position.ToString());
            // Only the exact name "GrowPot" spawns anything; any other name just prints.
            if (Item == "GrowPot" && GrowPotPrefab != null)
            {
                var go = Instantiate(GrowPotPrefab);
                go.transform.position = Position;
                go.Spawn();
            }
        }
        else
        {
            print("Is Not Host");
        }

    }

    [Rpc(SendTo.Server)]
    public void SpawnWorldDropItemRpc(string Item, string Type, Vector3 Position)
    {
        if (NetworkManager.Singleton.IsHost)
        {
            print("Creating " + Item + " At " + Position.ToString());
            if (Item == "WorldDropItem" && WorldDropItem != null)
            {
                var go = Instantiate(WorldDropItem);
                go.transform.position = Position;
                // Name and quantity are set before Spawn, so the spawned object starts with these
                // values.
                go.GetComponent<InteractBlock>().ItemName.Value = Type;
                go.GetComponent<InteractBlock>().Quantity.Value = 1;
                go.Spawn();
            }
        }
        else
        {
            print("Is Not Host");
        }

    }

    public void InvokeSpawnItem(string Item, Vector3 Position)
    {
        SpawnItemRpc(Item, Position);

    }

    // Update is called once per frame
    void Update()
    {
        // Retried every frame until Netcode assigns a player object; once set, it is never
        // refreshed.
        if (LocalPlayerObject == null)
        {
            if (NManager != null)
            {
                LocalPlayerObject = NManager.LocalClient.PlayerObject;
            }
        }

    }
}
