/*
 * Simulates one plant pot. The public Add methods show its parts and set state flags, WaterPlant
 * soaks the growing medium, and FixedUpdate drives everything else each physics step. A countdown
 * timer runs only while the medium is wet and the plant is unfinished. When the countdown expires
 * and canGrow is set, GrowPlant enlarges the plant and uses some water, and FixedUpdate later
 * switches to the dry material at zero water and marks the plant grown once grownPercent reaches
 * 1. HarvistPlant clears the pot through ResetPlantPot but keeps the light stand and the light.
 */
using UnityEngine;

public class BasicPot : MonoBehaviour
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
    [SerializeField] private float wateredPercent;
    [SerializeField] private float grownPercent;

    [Header("Plant Grow Settings")]
    [SerializeField] private float growTime;
    [Tooltip("Used to increas rate or slow rate of growth")][SerializeField] private float growTimeMultiplyer;
    [Range(0, 1)]
    public float growAmmount;
    [Range(0, 1)]
    public float dryingAmmount;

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
        // The countdown starts at growTime plus growTimeMultiplyer plus one frame, so 5 + 1 + 0.02
        // gives 6.02.
        timer = Time.deltaTime + growTime + growTimeMultiplyer;
    }

    public void WaterPlant()
    {
        bool passedChecks = true;

        // Anything over half is refused, so 0.75 is blocked and 0.5 is allowed. Every check runs
        // before the return, so each failing reason gets logged.
        if (wateredPercent > 0.5)
        {
            Debug.LogWarning("Cant water, growing medium is saturated (" + name + ")");
            passedChecks = false;
        }
        if (!hasGrowMedium)
        {
            Debug.LogWarning("Cant water, plant pot has no grow medium (" +  name + ")");
            passedChecks = false;
        }
        if (isGrown)
        {
            Debug.LogWarning("Cant water, plant is fully grown (" +  name + ")");
            passedChecks = false;
        }

        if (!passedChecks) return;

        isWatered = true;
        // A watering always refills to 1, whatever was left.
        wateredPercent = 1;
        growingMedium_GO.GetComponent<Renderer>().material = growingMediumWet_M;
    }

    private void DryPlant()
    {
        Debug.LogWarning("Growing medium is to dry (" + name + ")");
        wateredPercent = 0;

        growingMedium_GO.GetComponent<Renderer>().material = growingMediumDry_M;
    }

    private void GrowPlant(float ammount)
    {
        if (!hasLight)
        {
            // Without a light, growth is halved: a growAmmount of 0.1 adds 0.05 to grownPercent
            // and to each scale axis.
            grownPercent += ammount / 2;
            Debug.Log("Growing plant by " + ammount / 2 + " !No Grow Light (" + name + ")");
            plant_GO.transform.localScale = new Vector3(plant_GO.transform.localScale.x + (ammount / 2), plant_GO.transform.localScale.y + (ammount / 2), plant_GO.transform.localScale.z + (ammount / 2));
        }
        else
        {
            grownPercent += ammount;
            Debug.Log("Growing plant by " + ammount + " (" + name + ")");
            plant_GO.transform.localScale = new Vector3(plant_GO.transform.localScale.x + ammount, plant_GO.transform.localScale.y + ammount, plant_GO.transform.localScale.z + ammount);
        }
        // Water is used on every growth, with or without light, and the value can drop below zero;
        // FixedUpdate treats anything at or under 0 as dry.
        wateredPercent -= dryingAmmount;
    }

    private void FixedUpdate()
    {
        // Clearing isWatered here makes this run once per drying, until WaterPlant sets it again.
        if(wateredPercent <= 0f && isWatered)
        {
            DryPlant();
            isWatered = false;
        }

        if(grownPercent >= 1f && !isGrown)
        {
            // Clamps any overshoot, so 0.95 + 0.1 becomes 1, and clearing canGrow stops further
            // GrowPlant calls.
            grownPercent = 1;
            isGrown = true;
            canGrow = false;
            Debug.Log("Plant is fully grown (" + name + ")");

            growingMedium_GO.GetComponent<Renderer>().material = growingMediumDry_M;
        }

        // Inside FixedUpdate, Time.deltaTime is the fixed step, so a 6.02 timer with a 0.02 step
        // fires after 300 wet steps. The countdown pauses while the medium is dry or the plant is
        // grown, and it restarts after each growth.
        if (timer <= Time.deltaTime && canGrow)
        {
            GrowPlant(growAmmount);
            timer = Time.deltaTime + growTime + growTimeMultiplyer;
        }else if(wateredPercent > 0 && grownPercent < 1)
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
        // The stand is required, so AddLightStand has to come before this.
        if (!hasLightStand)
        {
            Debug.LogWarning("Can't add grow light, no light stand (" + name + ")");
            return;
        }
        hasLight = true;
        growLight_GO.SetActive(true);
    }

    public void AddSeed()
    {
        // Seeding needs medium and is the only place that sets canGrow, which lets the timer
        // trigger growth.
        if(!hasGrowMedium)
        {
            Debug.LogWarning("Can't add seed, no grow medium (" + name + ")");
            return;
        }
        hasSeed = true;
        canGrow = true;
        plantSeed_GO.SetActive(true);
    }

    public void HarvistPlant()
    {
        if (!isGrown)
        {
            Debug.LogWarning("Cant harvest, not fully grown (" + name + ")");
            return;
        }

        Debug.Log("Plant harvested, added to inventory (" + name + ")");
        ResetPlantPot();
    }

    private void ResetPlantPot()
    {
        // The light stand and light flags and the timer are left as they are, so they carry over
        // to the next planting.
        isWatered = false;
        isGrown = false;
        hasGrowMedium = false;
        hasSeed = false;
        canGrow = false;

        growingMedium_GO.SetActive(false);
        plantSeed_GO.SetActive(false);
        // A zero scale hides the plant until GrowPlant adds to it again.
        plant_GO.transform.localScale = new Vector3(0, 0, 0);
        wateredPercent = 0;
        grownPercent = 0;
        growingMedium_GO.GetComponent<Renderer>().material = growingMediumDry_M;
    }
}
