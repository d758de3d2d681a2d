/*
 * Shows a floating "Press F To Pick Up" prompt on a networked world item when the local player is
 * within range. Each frame it finds the GameManager object by name and borrows its
 * LocalPlayerObject, then compares distances. The prompt text shows the synced name and quantity.
 */
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

public class InteractBlock : NetworkBehaviour
{
    NetworkObject LocalPlayerObject;
    [SerializeField]
    float DistanceToInteract = 3;

    [SerializeField]
    GameObject GameManager;


    /// <summary>
    /// Both values are written on the server by GameManager.SpawnWorldDropItemRpc before the object
    /// is spawned.
    /// </summary>
    public NetworkVariable<FixedString64Bytes> ItemName = new NetworkVariable<FixedString64Bytes>("");
    public NetworkVariable<int> Quantity = new NetworkVariable<int>(1);

    [SerializeField]
    GameObject InteractText;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager == null)
        {
            GameManager = GameObject.Find("GameManager");
        }
        if (LocalPlayerObject == null)
        {
            // This stays null until the GameManager's own copy is set, so the range check starts
            // on a later frame.
            LocalPlayerObject = GameManager.GetComponent<GameManager>().LocalPlayerObject;
        }
        else
        {
            if ((LocalPlayerObject.transform.position - transform.position).magnitude <= DistanceToInteract)
            {
                InteractText.GetComponent<TMPro.TMP_Text>().text = "Press F To Pick Up ( " + ItemName.Value + " | " + Quantity.Value + "X)";

                InteractText.transform.LookAt(LocalPlayerObject.transform.position);
                // After LookAt aims the text's forward axis at the player, the half turn about up
                // points its readable side toward them.
                InteractText.transform.Rotate(Vector3.up, 180);
                InteractText.SetActive(true);
            }
            else
            {
                InteractText.SetActive(false);
            }
        }
    }
}
