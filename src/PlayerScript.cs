/*
 * Drives a networked player. Only the owning client reads input: it moves and turns the object and
 * toggles build mode, while on every other client this player's camera is switched off. Scene
 * objects are looked up by name each frame until they are found. In build mode, a ray from the
 * camera through the mouse places the placement ghost and, on click, asks the GameManager object
 * to spawn a grow pot at the hit point.
 */
using UnityEngine;
using Unity.Netcode;

public class PlayerScript : MonoBehaviour
{
    public bool IsBuildMode = true;

    NetworkObject NetObject;
    GameObject GameManager;
    GameObject PlacementGhost;
    GameObject ObjectGhost;

    [SerializeField] GameObject Camera = null;

    private void Start()
    {
        NetObject = GetComponent<NetworkObject>();

        if(!NetObject.IsOwner)
        {
            // Copies owned by someone else turn off their camera, so each client sees only through
            // its own player.
            gameObject.GetComponentInChildren<Camera>().enabled = false;
        }
    }

    public void DoInvokeSpawnItem(string Item, Vector3 Position)
    {
        // Does nothing until Update has found the GameManager object.
        if (GameManager != null)
        {
            GameManager.GetComponent<GameManager>().InvokeSpawnItem(Item, Position);
        }
    }

    private void Update()
    {
        // Searched for every frame until found, so objects that appear later still get picked up.
        if(PlacementGhost == null)
        {
            PlacementGhost = GameObject.Find("PlacementGhostPrefab");
        }
        if (ObjectGhost == null)
        {
            ObjectGhost = GameObject.Find("ObjectGhost");
        }
        if (GameManager == null)
        {
            GameManager = GameObject.Find("GameManager");
        }


        if (NetObject.IsOwner)
        {
            float deltatime = Time.deltaTime;

            //// Player Movement ////

            float Speed = 10;

            Vector3 InputVector = Vector3.zero;
            if(Input.GetKey(KeyCode.W)) { InputVector += Vector3.forward; }
            if(Input.GetKey(KeyCode.S)) { InputVector += -Vector3.forward; }
            if(Input.GetKey(KeyCode.A)) { InputVector += -Vector3.right; }
            if(Input.GetKey(KeyCode.D)) { InputVector += Vector3.right; }

            // The turn rate is Speed * 10, which is 100 degrees per second.
            if(Input.GetKey(KeyCode.Q)) { gameObject.transform.Rotate(Vector3.up, deltatime * -Speed *10);}
            if(Input.GetKey(KeyCode.E)) { gameObject.transform.Rotate(Vector3.up, deltatime * Speed * 10);}

            // GetKeyDown fires once per press, so holding B toggles only once.
            if(Input.GetKeyDown(KeyCode.B)) { IsBuildMode = !IsBuildMode; }

            // Normalizing keeps diagonal moves at 10 units per second. Translate uses the object's
            // local axes, so W follows the way it faces.
            gameObject.transform.Translate(InputVector.normalized * Speed * deltatime);

            Debug.DrawRay(gameObject.transform.position, InputVector * 100);

            if(IsBuildMode == true)
            {
                //// Enable Build when in buildmode ////
                if(ObjectGhost != null)
                {
                    ObjectGhost.GetComponent<MeshRenderer>().enabled = true;
                }
                
                
                RaycastHit hit;
                // hit holds a meaningful point only when HasHit is true.
                bool HasHit = Physics.Raycast(Camera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hit);
                if (HasHit)
                {
                    Debug.DrawLine(Camera.transform.position, hit.point);
                }

                // A click places an item only where the raycast hit something.
                if (Input.GetMouseButtonDown(0) && HasHit)
                {
                    DoInvokeSpawnItem("GrowPot", hit.point);
                }

                if (PlacementGhost != null)
                {
                    PlacementGhost.transform.position = hit.point;
                }
            }
            else
            {
                //// Disable Build when not in buildmode ////
                if (ObjectGhost != null)
                {
                    ObjectGhost.GetComponent<MeshRenderer>().enabled = false;
                }
            }
        }
    }
}
