/*
 * Simulates a plant pot. Public calls add a grow medium, seed, light stand and grow light, and
 * each physics step then waters, dries and grows the plant. State lives in plain fields, so
 * FixedUpdate advances it separately on every instance. When the object spawns on a client, it
 * sends its values to the server. If any of them differ from the server's, the server answers that
 * one client with its own values, and the client rebuilds the pot through the same Add and Water
 * methods used in play.
 */
using Unity.Netcode;
using UnityEngine;

public class BasicPotNetworked : NetworkBehaviour
{
    [Header("Game Objects")]
    [SerializeField] private GameObject growingPot_GO;
    [SerializeField] private GameObject growingMedium_GO;
    [SerializeField] private GameObject plant_GO;
    [SerializeField] private GameObject LightStand_GO;
    [SerializeField] private GameObject growLight_GO;
    [SerializeField] private GameObject plantSeed_GO;
    [Header("Materials")]
    [SerializeField] private Material growingMediumWet_M;
    [SerializeField] private Material growingMediumDry_M;
    [Header("Plant Stats")]
    [SerializeField] private float wateredPercent = 0;
    /// <summary>
    /// Growth progress toward 1; FixedUpdate clamps it to 1 and marks the plant grown once it gets
    /// there.
    /// </summary>
    [SerializeField] private float grownPercent = 0;
    [Header("Plant Grow Settings")]
    [SerializeField] private float growTime;
    [Tooltip("Used to increas rate or slow rate of growth")]
    [SerializeField] private float growTimeMultiplyer = 0;
    [Range(0, 1)] public float growAmmount;
    [Range(0, 1)] public float dryingAmmount;
	[Header("Time untill next growth")]
    public float timer;
    [Header("Plant State")]
    public bool isWatered;
    public bool isGrown;
    public bool hasGrowMedium;
    public bool hasSeed;
    public bool hasLightStand;
    public bool hasLight;
    public bool canGrow;

    private void Start()
    {
        // Example: with growTime 5, growTimeMultiplyer 0 and deltaTime 0.02, the countdown starts
        // at 5.02.
        timer = (Time.deltaTime + growTime) + growTimeMultiplyer;
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
		
        if (IsClient)
        {
            // Sends this instance's own field values so the server can compare them with its copy.
            CheckReSyncRPC(NetworkManager.Singleton.LocalClientId, wateredPercent, grownPercent, growTime, growTimeMultiplyer, timer, hasGrowMedium, hasSeed, hasLightStand, hasLight, canGrow, isWatered, isGrown);
        }
    }
	
    public void WaterPlant()
    {
        bool passedChecks = true;

        // Watering is refused above half moisture, so a pot can only be rewatered once the level
        // has dropped to 0.5 or below.
        if (wateredPercent > 0.5f)
        {
            Debug.LogWarning("Cant water, growing medium is saturated (" + this.name + ")");
            passedChecks = false;
        }
        if (!hasGrowMedium)
        {
            Debug.LogWarning("Cant water, plant pot has no grow medium (" + this.name + ")");
            passedChecks = false;
        }
        if (isGrown)
        {
            Debug.LogWarning("Cant water, plant is fully grown (" + this.name + ")");
            passedChecks = false;
        }
        if (!passedChecks) //Checks if trying to water plant is requirments are met
        {
            return;
        }

        isWatered = true;
        wateredPercent = 1;
        growingMedium_GO.GetComponent<Renderer>().material = growingMediumWet_M;
    }

    private void DryPlant()
    {
        Debug.LogWarning("Growing medium is to dry (" + this.name + ")");
        wateredPercent = 0;
        growingMedium_GO.GetComponent<Renderer>().material = growingMediumDry_M;
    }

    /// <summary>
    /// Adds the same amount to growth and to each scale axis, so scale tracks grownPercent from a
    /// zero start. Without a grow light the step is halved, e.g. growAmmount 0.1 adds 0.05. Every
    /// call, lit or not, takes dryingAmmount from the moisture.
    /// </summary>
    private void GrowPlant(float ammount)
    {
        if (!hasLight)
        {
            grownPercent += ammount / 2;
            Debug.Log(string.Format("Growing plant by {0} !No Grow Light ({1})", ammount / 2, this.name));
            plant_GO.transform.localScale = new Vector3(plant_GO.transform.localScale.x + (ammount / 2), plant_GO.transform.localScale.y + (ammount / 2), plant_GO.transform.localScale.z + (ammount / 2));
            wateredPercent -= dryingAmmount;
            return;
        }
        grownPercent += ammount;
        Debug.Log(string.Format("Growing plant by {0} ({1})", ammount, this.name));
        plant_GO.transform.localScale = new Vector3(plant_GO.transform.localScale.x + ammount, plant_GO.transform.localScale.y + ammount, plant_GO.transform.localScale.z + ammount);
        wateredPercent -= dryingAmmount;
    }

    /// <summary>
    /// Empties the pot after a harvest or before a resync: medium, seed, growth and water are
    /// cleared, but the light stand and grow light are left as they are.
    /// </summary>
    private void ResetPlantPot()
    {
        isWatered = false;
        isGrown = false;
        hasGrowMedium = false;
        hasSeed = false;
        canGrow = false;

        growingMedium_GO.SetActive(false);
        plantSeed_GO.SetActive(false);

        plant_GO.transform.localScale = new Vector3(0, 0, 0);

        wateredPercent = 0;
        grownPercent = 0;
        growingMedium_GO.GetComponent<Renderer>().material = growingMediumDry_M;
    }

    /// <summary>
    /// Drying is handled first, then the grown check, then the growth step. That step returns
    /// early, so the countdown is not also reduced in the same physics step.
    /// </summary>
    private void FixedUpdate()
    {
        if (wateredPercent <= 0 && isWatered)
        {
            DryPlant();
            isWatered = false;
        }

        // Clearing canGrow here stops further growth steps, and the timer stops counting because
        // grownPercent is now 1.
        if (grownPercent >= 1 && !isGrown)
        {
            grownPercent = 1;
            isGrown = true;
            canGrow = false;
            Debug.Log("Plant is fully grown (" + this.name + ")");
            growingMedium_GO.GetComponent<Renderer>().material = growingMediumDry_M;
        }

        // The step uses growAmmount, and the countdown then restarts from growTime plus
        // growTimeMultiplyer.
        if (timer <= Time.deltaTime && canGrow)
        {
            GrowPlant(growAmmount);
            timer = (Time.deltaTime + growTime) + growTimeMultiplyer;
            return;
        }
        // A dry pot or a fully grown plant freezes the countdown where it is.
        if (wateredPercent > 0 && grownPercent < 1)
        {
            timer -= Time.deltaTime;
        }
    }

    public void AddGrowMedium()
    {
        hasGrowMedium = true;
        growingMedium_GO.SetActive(true);
    }
    public void AddLightStand()
    {
        hasLightStand = true;
        LightStand_GO.SetActive(true);
    }
    public void AddGrowLight()
    {
        // The grow light mounts on the stand, so AddLightStand must come first.
        if (!hasLightStand)
        {
            Debug.LogWarning("Can't add grow light, no light stand (" + this.name + ")");
            return;
        }
        hasLight = true;
        growLight_GO.SetActive(true);
    }
    public void AddSeed()
    {
        // A seed needs medium, and adding it is what enables growth through canGrow.
        if (!hasGrowMedium)
        {
            Debug.LogWarning("Can't add seed, no grow medium (" + this.name + ")");
            return;
        }
        hasSeed = true;
        canGrow = true;
        plantSeed_GO.SetActive(true);
    }
    public void HarvistPlant()
    {
        // Only a grown plant can be harvested, and harvesting empties the pot for the next seed.
        if (!isGrown)
        {
            Debug.LogWarning("Cant harvest, not fully grown (" + this.name + ")");
            return;
        }
        Debug.Log("Plant harvested, added to inventory (" + this.name + ")");
        ResetPlantPot();
    }
	
    [Rpc(SendTo.Server)]
    public void CheckReSyncRPC(ulong clientId, float _wateredPercent, float _grownPercent, float _growTime, float _growTimeMultiplyer, float _timer, bool _hasGrowMedium, bool _hasSeed, bool _hasLightStand, bool _hasLight, bool _canGrow, bool _isWatered, bool _isGrown) //Ran only on Server, sends RPC only if could be classed as out of sync
    {
        if (NetworkManager == null || !NetworkManager.IsListening) //Checks to see if client is connect to server/valid NetObjects
        {
            return;
        }

        if (CheckIfReSync(_wateredPercent, _grownPercent, _growTime, _growTimeMultiplyer, _timer, _hasGrowMedium, _hasSeed, _hasLightStand, _hasLight, _canGrow, _isWatered, _isGrown))
        {
            // Addresses the reply only to the client that sent its values, not to every client.
            ClientRpcParams clientRpcParams = new ClientRpcParams
            {
                Send = new ClientRpcSendParams
                {
                    TargetClientIds = new ulong[] { clientId }
                }
            };


            // Sends the server's own fields, not the received ones, so the client takes on the
            // server's state.
            ReSyncWithServerClientRPC(wateredPercent, grownPercent, growTime, growTimeMultiplyer, timer, hasGrowMedium, hasSeed, hasLightStand, hasLight, canGrow, isWatered, isGrown, clientRpcParams);
        }
    }

    /// <summary>
    /// Returns true at the first field that differs. Floats are compared exactly, so any difference
    /// at all in a compared value triggers a resync.
    /// </summary>
    private bool CheckIfReSync(float _wateredPercent, float _grownPercent, float _growTime, float _growTimeMultiplyer, float _timer, bool _hasGrowMedium, bool _hasSeed, bool _hasLightStand, bool _hasLight, bool _canGrow, bool _isWatered, bool _isGrown)
    {
        if (_wateredPercent != wateredPercent)
        {
            return true;
        }
        if (_grownPercent != grownPercent)
        {
            return true;
        }
        if (_growTime != growTime)
        {
            return true;
        }
        if (_growTimeMultiplyer != growTimeMultiplyer)
        {
            return true;
        }
        if (_isWatered != isWatered)
        {
            return true;
        }
        if (_isGrown != isGrown)
        {
            return true;
        }
        if (_hasGrowMedium != hasGrowMedium)
        {
            return true;
        }
        if (_hasSeed != hasSeed)
        {
            return true;
        }
        if (_hasLightStand != hasLightStand)
        {
            return true;
        }
        if (_hasLight != hasLight)
        {
            return true;
        }
        if (_canGrow != canGrow)
        {
            return true;
        }
        return false;
    }

    [ClientRpc]
    public void ReSyncWithServerClientRPC(float _wateredPercent, float _grownPercent, float _growTime, float _growTimeMultiplyer, float _timer, bool _hasGrowMedium, bool _hasSeed, bool _hasLightStand, bool _hasLight, bool _canGrow, bool _isWatered, bool _isGrown, ClientRpcParams clientRpcParams = default)
    {
        if (NetworkManager == null || !NetworkManager.IsListening) //Checks to see if client is connect to server/valid NetObjects
        {
            return;
        }

        if (!NetworkManager.IsClient && !NetworkManager.IsHost) //Only ran on client and host
        {
            return;
        }

        // Cleared first, so that a flag, object or wet material that the server no longer has does
        // not stay, and WaterPlant below is not refused for the client's own stale water or growth.
        ResetPlantPot();
        // ResetPlantPot leaves the stand and light untouched, so they are cleared here and only
        // come back if the server has them.
        hasLightStand = false;
        hasLight = false;
        LightStand_GO.SetActive(false);
        growLight_GO.SetActive(false);
        grownPercent = _grownPercent;
        // Scale is set straight from growth, matching the scale GrowPlant builds up from zero.
        plant_GO.transform.localScale = new Vector3(_grownPercent, _grownPercent, _grownPercent);
        growTime = _growTime;
        growTimeMultiplyer = _growTimeMultiplyer;
        timer = _timer;
        // The Add calls follow their dependencies, medium before seed and stand before light,
        // because AddSeed and AddGrowLight refuse without them.
        if (_hasGrowMedium)
        {
            AddGrowMedium();
        }
        if (_hasSeed)
        {
            AddSeed();
        }
        if (_hasLightStand)
        {
            AddLightStand();
        }
        if (_hasLight)
        {
            AddGrowLight();
        }
        // Copied after AddSeed, which always sets canGrow true, so a server pot that has stopped
        // growing stays stopped here.
        canGrow = _canGrow;
        if (_isWatered)
        {
            // WaterPlant applies the wet material and sets isWatered; the moisture level is then
            // overwritten with the server's exact value.
            WaterPlant();
        }
        wateredPercent = _wateredPercent;

        isGrown = _isGrown;
        if (isGrown)
        {
            // A grown plant is shown at full scale of 1 regardless of the growth value applied
            // above.
            plant_GO.transform.localScale = new Vector3(1, 1, 1);
        }
        Debug.Log("ReSyncWithServer was called (" + this.name + ")");
    }
}
