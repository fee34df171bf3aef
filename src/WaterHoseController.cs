/*
 * Keeps the hose's gauge, needle and warning lamps in step with water signals. Awake subscribes to
 * the water-level, infinite-ammo, out-of-water and forced-refill signals. It also gives the hose
 * renderer's second material its own copy, so gauge progress and mirroring can change without
 * touching the shared asset. OnAmmoChange stores each new fraction and redraws the meter unless
 * infinite-ammo mode is on. During that mode Update draws a rising fake value instead, and leaving
 * the mode redraws the stored real fraction. OnDestroy removes every listener and destroys the
 * copied material.
 */
using UnityEngine;
using EvbeDex;
using BelvaNia;

public class WaterHoseController : MonoBehaviour {

    public Transform aimingPoint; 
    private Camera mainCam;

    /// <summary>
    /// Needle angles, in degrees about the local up axis, for fractions 0 and 1. With the defaults
    /// 0 and 90, a fraction of 0.5 gives 45 degrees.
    /// </summary>
    [SerializeField]
    private float needleRotationEmpty;
    [SerializeField]
    private float needleRotationFull = 90;

    [SerializeField]
    private float gaugeEmpty;

    [SerializeField]
    private float gaugeFull = 1;

    [SerializeField]
    private GameObject[] lampObjects;
    private Transform needleTransform;
    private Transform needlePivot;
    private Material gaugeMaterial;
    private int gaugePropertyID;
    private int mirrorPropertyID;
    private float currentWaterAmount;
    private bool isInfiniteAmmoMode; 
    private float fakeWaterAmount;
    private float fakeWaterIncrease;
    /// <summary>
    /// Starts true so the HideLowPressureWarning call in Awake passes its early-return guard and
    /// really switches the lamps off.
    /// </summary>
    private bool lowPressureShowing = true;
    private GameObject visualRoot;

    void Awake()
    {
        mainCam = Camera.main;
        TinderTownSignals.waterLevelFractionChanged.Dispatched += OnAmmoChange;
        TinderTownSignals.OnInfiniteAmmoStarted.Dispatched += OnInfiniteAmmoStarted;
        TinderTownSignals.OnInfiniteAmmoEnded.Dispatched += OnInfiniteAmmoEnded;
        TinderTownSignals.outOfWater.Dispatched += OnOutOfWater; 
        TinderTownSignals.forcedWaterReplenishStarted.Dispatched += OnForcedWaterReplenishStarted;
 
        needlePivot = Find.ChildByName(this, "HoseGeo/NeedlePivot").transform;
        needleTransform = Find.ChildByName(this, "HoseGeo/NeedlePivot/HoseNeedleGeo").transform;

        // Copies the material so the gauge has its own instance
        MeshRenderer hoseRenderer = Find.ComponentOnChild<MeshRenderer>(this, "HoseGeo");
        Material[] newMaterials = hoseRenderer.sharedMaterials;
        // Needs the renderer to have at least two materials; slot 1 is the one carrying the gauge
        // shader.
        Material goodMat = newMaterials[1];
        gaugeMaterial = new Material(goodMat);
        newMaterials[1] = gaugeMaterial;
        // The edited array is assigned back because the change only reaches the renderer through
        // this setter.
        hoseRenderer.sharedMaterials = newMaterials;

        // Set IDs
        gaugePropertyID = Shader.PropertyToID("_Progress");
        mirrorPropertyID = Shader.PropertyToID("_MirrorCoeff");
 
        HideLowPressureWarning();
    }

    void Start() {
        // Runs after Awake, so needlePivot, gaugeMaterial and mirrorPropertyID are already set.
        // The listener added next reapplies the settings whenever they change.
        UpdateHoseHandedness();
        Signals.handednessSettingsUpdated.Dispatched += UpdateHoseHandedness;
    }

    private void UpdateHoseHandedness () {
        GarteTro.Handedness handedness = GarteTro.Instance.GetHandedness();

        switch (handedness) {
            case GarteTro.Handedness.Left:
                // Left mirrors the hose and the needle pivot on x and passes -1 to the gauge
                // shader's mirror coefficient. Right and any other value restore scale 1 and
                // coefficient 1.
                transform.localScale = new Vector3(-1, 1, 1);
                needlePivot.localScale = new Vector3(-1, 1, 1);
                gaugeMaterial.SetFloat(mirrorPropertyID, -1);
            break;
            case GarteTro.Handedness.Right:
            default:
                transform.localScale = Vector3.one;
                needlePivot.localScale = Vector3.one;
                gaugeMaterial.SetFloat(mirrorPropertyID, 1);
            break;
        }
    }

    void OnInfiniteAmmoStarted()
    {
        // Always hide:
        HideLowPressureWarning();
        Debug.Log("WaterHoseController.OnInfiniteAmmoStarted!");
        // The fake meter starts from the last real fraction so the gauge does not jump. Its step
        // is reset to 0 and then grows each frame in Update.
        fakeWaterAmount = currentWaterAmount;
        isInfiniteAmmoMode = true;
        fakeWaterIncrease = 0;
    }

    void OnInfiniteAmmoEnded()
    {
        Debug.Log("WaterHoseController.OnInfiniteAmmoEnded!");
        isInfiniteAmmoMode = false;
        // OnAmmoChange kept currentWaterAmount current during the mode without drawing it, so this
        // shows the real level again.
        UpdateWaterMeter(currentWaterAmount);
    }

    private void OnOutOfWater () {
        ShowLowpressureWarning();
    }

    void OnForcedWaterReplenishStarted() {
        HideLowPressureWarning();
    }

    private void ShowLowpressureWarning () {
        // The flag makes repeated show calls no-ops, so the lamps are only toggled on a real state
        // change.
        if (lowPressureShowing) return;
        lowPressureShowing = true;
        foreach (GameObject obj in lampObjects) obj.SetActive(true);
    }

    private void HideLowPressureWarning () {
        if (!lowPressureShowing) return;
        lowPressureShowing = false;
        foreach (GameObject obj in lampObjects) obj.SetActive(false);
    }

    void OnDestroy()
    {
        // remove signal listeners
        TinderTownSignals.waterLevelFractionChanged.Dispatched -= OnAmmoChange;
        TinderTownSignals.OnInfiniteAmmoStarted.Dispatched -= OnInfiniteAmmoStarted;
        TinderTownSignals.OnInfiniteAmmoEnded.Dispatched -= OnInfiniteAmmoEnded;
        TinderTownSignals.outOfWater.Dispatched -= OnOutOfWater;
        TinderTownSignals.forcedWaterReplenishStarted.Dispatched -= OnForcedWaterReplenishStarted;        
        Signals.handednessSettingsUpdated.Dispatched -= UpdateHoseHandedness;
        // The material was made with new Material in Awake, so it is destroyed here along with the
        // component.
        Destroy(gaugeMaterial);
    }

    void OnAmmoChange(float newFraction)
    {
        currentWaterAmount = newFraction;
        if (!isInfiniteAmmoMode)
        {
            UpdateWaterMeter(currentWaterAmount);
        }
    }

    void UpdateWaterMeter(float fraction)
    {
        // The gauge uses clamped Lerp, so its fill stays between gaugeEmpty and gaugeFull. The
        // needle uses LerpUnclamped, so a fraction above 1 turns it past needleRotationFull.
        gaugeMaterial.SetFloat(gaugePropertyID, Mathf.Lerp(gaugeEmpty, gaugeFull, fraction));
        needleTransform.localRotation = Quaternion.AngleAxis(Mathf.LerpUnclamped(needleRotationEmpty, needleRotationFull, fraction), Vector3.up);
    }

    void Update ()
    {
        transform.rotation = GarteTro.Instance.GetOrientation();
 
        if (isInfiniteAmmoMode)
        {
            // The per-frame step grows by 0.08 per second and is capped at 0.27. Because the step
            // is added every frame, the fake amount keeps rising; after one second each frame adds
            // about 0.08. The gauge fill stops at full while the needle keeps turning.
            fakeWaterIncrease += Time.deltaTime * 0.08f;
            if (fakeWaterIncrease > 0.27f)
            {
                fakeWaterIncrease = 0.27f;
            }
            fakeWaterAmount += fakeWaterIncrease;
            UpdateWaterMeter(fakeWaterAmount);
        }
    }
 
}
