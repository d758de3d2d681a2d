/*
 * Mouse-look for the owning player: pitch turns the camera pivot and yaw turns the player body.
 * OnNetworkSpawn disables the script and hides the camera on non-owners, so only local input moves
 * the local view. Enter toggles the cursor lock.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerLook : NetworkBehaviour
{
    [Header("Look Settings")]
    [SerializeField]
    private float mouse_sencitivity = 100;
    [SerializeField]
    private Transform camera_location;
    [SerializeField]
    private bool can_look;
    /// <summary>
    /// Accumulated pitch in degrees, which Look keeps between -90 and 90.
    /// </summary>
    float x_rotation = .001f;

    [SerializeField]
    private Camera playerCamera;

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        // Disabling the component stops Update on remote copies, so their Look never runs.
        enabled = IsOwner;
        if(IsOwner == true)
        {
            Cursor.lockState = CursorLockMode.Locked;
            can_look = true;
            playerCamera.transform.position = camera_location.position;
        }
        else
        {
            playerCamera.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            if (Cursor.lockState == CursorLockMode.Locked)
            {
                Cursor.lockState = CursorLockMode.None;
            }
            else if (Cursor.lockState == CursorLockMode.None)
            {
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
        if (can_look == true)
        {
            Look();
        }
    }

    private void Look()
    {
        // Uses the fixed timestep rather than frame time, so each mouse unit gives a constant
        // turn; with sensitivity 100, a 0.02 timestep and an axis value of 1, the view turns 2
        // degrees.
        float x = Input.GetAxis("Mouse X") * mouse_sencitivity * Time.fixedDeltaTime;
        float y = Input.GetAxis("Mouse Y") * mouse_sencitivity * Time.fixedDeltaTime;

        // Subtracting makes upward mouse motion tilt the view upward.
        x_rotation -= y;
        x_rotation = Mathf.Clamp(x_rotation, -90, 90);

        camera_location.transform.localRotation = Quaternion.Euler(x_rotation, 0, 0);
        transform.Rotate(Vector3.up * x);



    }

  

}
