/*
 * Holds a nine-slot inventory that is filled with random items at start and can drop items into
 * the world. InventoryItem is a plain name-and-quantity holder. InventoryManager redraws every
 * slot label each frame and maps keys 1–9 to the selected slot, moving the marker over it. On X it
 * takes one from the selected slot and asks the server, through GameManager's RPC, to spawn a
 * world drop of that item at the player's position.
 */
using Unity.Netcode;
using UnityEngine;

public class InventoryItem
{
    string ItemName;
    int Quantity;

    public string GetName()
    {
        return ItemName;
    }
    public void SetName(string n)
    {
        ItemName = n;
    }

    public int GetQuantity()
    {
        return Quantity;
    }
    public void SetQuantity(int Q)
    {
        Quantity = Q;
    }


    public InventoryItem()
    {
        //Default Item
    }
    public InventoryItem(string N, int Q)
    {
        ItemName = N;
        Quantity = Q;
    }

    ~InventoryItem()
    {

    }
}

public class InventoryManager : NetworkBehaviour
{
    NetworkObject LocalPlayerObject;
    [SerializeField]
    GameObject GameManager;
    public GameObject SlotMarker;
    /// <summary>
    /// Must hold at least nine entries, because Start and Update index it with every SlotItems
    /// index.
    /// </summary>
    public GameObject[] Slots;
    public InventoryItem[] SlotItems;
    int Selection = 0;
    
    string GetRandomItemName()
    {
        string result = "";
        // The int overload of Range excludes its upper bound, so this yields 1 to 10 and every
        // case is reachable.
        int itemNumber = UnityEngine.Random.Range(1, 11);
        switch (itemNumber)
        {
            case 1:
                result = "Space Weed";
                break;
            case 2:
                result = "Soil";
                break;
            case 3:
                result = "SWeed Seed";
                break;
            case 4:
                result = "Oxygen Tank";
                break;
            case 5:
                result = "Fuel Tank";
                break;
            case 6:
                result = "Antimatter Tank";
                break;
            case 7:
                result = "Ultra Grow";
                break;
            case 8:
                result = "Hoverboard";
                break;
            case 9:
                result = "HyperFruit";
                break;
            case 10:
                result = "Time Crystal";
                break;
        }
        return result;
    }

    // Start is called before the first frame update
    void Start()
    {
        SlotItems = new InventoryItem[9];
        for (int i = 0; i < SlotItems.Length; i++)
        {
            // Quantities come from Range(1,10), so each slot starts with 1 to 9 items.
            SlotItems[i] = new InventoryItem(GetRandomItemName(), UnityEngine.Random.Range(1,10));

            Slots[i].GetComponentInChildren<TMPro.TMP_Text>().text = SlotItems[i].GetName() + "\n[" + SlotItems[i].GetQuantity() + "X]";

        }
        InventoryItem OOB = new InventoryItem("SpaceWeed", 3);
        print(OOB.GetName() + " " + OOB.GetQuantity());




    }

    void DropItem()
    {
        // A slot at zero is not decremented further, and nothing is dropped before the local
        // player object is known; the emptied slot keeps its name.
        if (SlotItems[Selection].GetQuantity() >= 1 && LocalPlayerObject != null)
        {
            SlotItems[Selection].SetQuantity(SlotItems[Selection].GetQuantity() - 1);
            // The drop spawns at the player's current position, and the RPC fixes its quantity at
            // 1.
            GameManager.GetComponent<GameManager>().SpawnWorldDropItemRpc("WorldDropItem", SlotItems[Selection].GetName(), LocalPlayerObject.transform.position);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Labels are rebuilt every frame, so quantity changes from DropItem appear without an
        // explicit refresh.
        for (int i = 0; i < SlotItems.Length; i++)
        {
            Slots[i].GetComponentInChildren<TMPro.TMP_Text>().text = SlotItems[i].GetName() + "\n[" + SlotItems[i].GetQuantity() + "X]";
        }
        if (LocalPlayerObject == null)
        {
            LocalPlayerObject = GameManager.GetComponent<GameManager>().LocalPlayerObject;
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            Selection = 0;
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            Selection = 1;
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            Selection = 2;
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            Selection = 3;
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            Selection = 4;
        }
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            Selection = 5;
        }
        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            Selection = 6;
        }
        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            Selection = 7;
        }
        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            Selection = 8;
        }
        // GetKeyDown fires once per press, so holding X drops only one item.
        if (Input.GetKeyDown(KeyCode.X))
        {
            DropItem();
        }
        SlotMarker.transform.position = Slots[Selection].transform.position;
    }
}
