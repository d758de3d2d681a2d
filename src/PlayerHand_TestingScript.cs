/*
 * Test script that switches a held-tool enum from number keys 1–7 and shows the current choice in
 * a text object found by the "Text" tag.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;

public class PlayerHand_TestingScript : MonoBehaviour
{
    public enum InHand{Nothing,GrowingMedium,WateringCan,Seed,Light,LightStand,Clippers}

    public InHand inHand = InHand.Nothing;
    public TMP_Text inHandTxt;
    // Start is called before the first frame update
    void Start()
    {
        // Requires an object tagged "Text" that has a TMP_Text component; this overwrites any
        // value set in the inspector.
        inHandTxt = GameObject.FindGameObjectWithTag("Text").GetComponent<TMP_Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Key 5 selects LightStand and key 6 selects Light, so the key order differs from the
        // enum's declaration order; keys 8 and 9 do nothing here.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            inHand = InHand.Nothing;
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            inHand = InHand.GrowingMedium;
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            inHand = InHand.WateringCan;
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            inHand = InHand.Seed;
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            inHand = InHand.LightStand;
        }
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            inHand = InHand.Light;
        }
        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            inHand = InHand.Clippers;
        }

        // ToString gives the member name, for example "In Hand: WateringCan".
        inHandTxt.text = "In Hand: " + inHand.ToString();
    }
}
