/*
 * Drives the player's hose. It spawns the equipped hose prefab, reads the click button each frame,
 * fires pooled water projectiles at the hose's fire rate, drains and refills ammo, and keeps the
 * hose sounds in step with a four-value firing state. Update works in a fixed order: it sets the
 * firing state from last frame's values, then sets the firing flag, then plays sounds by comparing
 * old and new values. Signals start and end play, toggle infinite ammo and hide the hose. Running
 * dry while spraying forces a stop with a delayed, faster refill.
 */
using EvbeDex;
using BelvaNia;
using UnityEngine;

public class PlayerShoot : MonoBehaviour
{
    /// <summary>
    /// SpawnHose takes the first entry whose itemID matches the equipped hose, so that hose must be
    /// in this array for Instantiate to get a prefab.
    /// </summary>
    [SerializeField] private HoseInformation[] hosePrefabs;
    [SerializeField] private Transform hoseHolder;
    public GameObject WaterParent;
    private GameObject hoseVisuals;

    private ParticleSystem.EmissionModule particleSprayEmission;
    private ParticleSystem.EmissionModule particleStreamEmission;

    private BelvaNia.ListenerList listenerList;
    
    private bool isGameActive;

    private float lastParticleSpawnTime;
    private FiringState currentFiringState;

    private bool isFiringWater;
    private float ammo;
    private bool ammoAtCriticalLevel;
    /// <summary>
    /// Counts down only while idle and not yet refilling. It starts at 0, so after an ordinary stop
    /// refilling begins at once; only a forced stop sets it to replenishDelay.
    /// </summary>
    private float replenishDelayLeft = 0f;
    private bool isReplenishing;

    private SoundManager soundManager;
    private bool hasInfiniteAmmo;
    /// <summary>
    /// True from a forced stop until the forced refill period ends; while it is set, the state
    /// stays ForcedStop and the refill rate stays multiplied.
    /// </summary>
    private bool forcedReplenishActive;

    /// <summary>
    /// Latched while paused so that a click still held after unpausing does not fire; it is cleared
    /// on the first unpaused frame with the button up.
    /// </summary>
    private bool waitForClickRelease = false;

    private HoseInformation hoseInformation;

    private enum FiringState
    {
        NormalFire, CriticalAmmo, ForcedStop, InfiniteAmmo
    }
    private void Awake()
    {
        // Registered before SpawnHose runs in Start; the quit and final-wave handlers use
        // hoseVisuals, which is only set by SpawnHose.
        listenerList = new ListenerList();
        listenerList.Add(TinderTownSignals.IntroductionStart, OnIntroductionStart);
        listenerList.Add(TinderTownSignals.GameStart, OnGameStart);
        listenerList.Add(TinderTownSignals.OnInfiniteAmmoStarted, OnInfiniteAmmoStarted);
        listenerList.Add(TinderTownSignals.OnInfiniteAmmoEnded, OnInfiniteAmmoEnded);
        listenerList.Add(TinderTownSignals.OnFinalWaveCompleted, OnFinalWaveComplete);
        listenerList.Add(Signals.OnConfirmQuitShowing, OnConfirmQuitShowing);
        listenerList.Add(Signals.OnConfirmQuitHidden, OnConfirmQuitHidden);
    }

    private void OnInfiniteAmmoStarted()
    {
        hasInfiniteAmmo = true;
    }
    private void OnInfiniteAmmoEnded()
    {
        hasInfiniteAmmo = false;
    }

    private void OnConfirmQuitShowing()
    {
        hoseVisuals.SetActive(false);
    }
    private void OnConfirmQuitHidden()
    {
        hoseVisuals.SetActive(true);
    }

    private void SpawnHose()
    {
        HoseInformation prefabToSpawn = null;
        InventoryCatalogue.ItemID equippedHoseID = Inventory.Instance.GetEquippedItem(ItemCategory.TinderTownHose);
        foreach (HoseInformation hosePrefab in hosePrefabs)
        {
            if (hosePrefab.itemID == equippedHoseID)
            {
                prefabToSpawn = hosePrefab;
                break;
            }
        }
        hoseInformation = Instantiate(prefabToSpawn);

        Transform hoseTransform = hoseInformation.transform;
        hoseTransform.parent = hoseHolder;
        hoseTransform.localPosition = Vector3.zero;

        hoseVisuals = hoseInformation.hose;

        var waterImpactEffect = Instantiate(hoseInformation.waterImpactEffectPrefab);
        ObjectPool.instance.AddNewObjectToBePooled(hoseInformation.waterObject, "Water", 60);
        waterImpactEffect.transform.parent = hoseHolder;
        waterImpactEffect.transform.parent = null;
    }

    private void Start()
    {
        SpawnHose();
        soundManager = SoundManager.Instance;
        currentFiringState = FiringState.NormalFire;
        ammo = hoseInformation.maxAmmo;
        isGameActive = false;
        hoseInformation.hose.SetActive(false);
        // EmissionModule is a struct that refers to the live particle system, so setting
        // rateOverTime on these copies in Update still changes the hose's spray.
        particleSprayEmission = hoseInformation.particleSpray.emission;
        particleStreamEmission = hoseInformation.particleStream.emission;

        Crosshair crosshair = EvbeDex.Find.ComponentInChildren<Crosshair>(this);
        crosshair.aimTransform = hoseInformation.aimTransform;
    }

    private void OnIntroductionStart()
    {
        hoseInformation.hose.SetActive(true);
        isGameActive = true;
    }

    private void OnGameStart()
    {
        
    }

    public void SetGameOver()
    {
        isGameActive = false;
    }

    private void Update()
    {
        // While paused, nothing else runs, so ammo neither drains nor refills.
        if (MinigameUI.Instance.GameShouldBePaused())
        {
            waitForClickRelease = true;
            return;
        }
        var clickButtonState = GarteTro.Instance.GetButtonState(GarteTro.Button.Click);
        if (waitForClickRelease && clickButtonState.isDown)
        {
            return;
        }
        if (waitForClickRelease)
        {
            waitForClickRelease = false;
        }

        // These are snapshots from before this frame's changes, e.g. wasFiringWater true with
        // isFiringWater false later plays the stop sound.
        bool hasAmmo = ammo > 0f;
        bool ammoReachedCriticalLevel = ammo < hoseInformation.criticalAmmoAmount;
        bool wasFiringWater = isFiringWater;
        FiringState lastFiringState = currentFiringState;

        SetNewFiringState(hasAmmo, ammoReachedCriticalLevel, wasFiringWater, lastFiringState);
        SetNewIsFiringWaterStatus(clickButtonState.isDown);

        UpdateWaterShootingSounds(lastFiringState, wasFiringWater, clickButtonState);
        
        // Shots are spaced in real seconds regardless of timeScale, with at most one per frame,
        // e.g. fireRate 0.05 gives at most about 20 shots per second.
        if (isFiringWater && Time.realtimeSinceStartup - lastParticleSpawnTime > hoseInformation.fireRate)
        {
            FireSingle();
        }

        if (isFiringWater)
        {
            // The spray particles are visual only; hits come from the pooled projectiles fired by
            // FireSingle.
            particleSprayEmission.rateOverTime = new ParticleSystem.MinMaxCurve(1000);
            particleStreamEmission.rateOverTime = new ParticleSystem.MinMaxCurve(1000);
        }
        else
        {
            particleSprayEmission.rateOverTime = new ParticleSystem.MinMaxCurve(0);
            particleStreamEmission.rateOverTime = new ParticleSystem.MinMaxCurve(0);
        }

        // Refilling needs the hose idle, no InfiniteAmmo state and an active game. Any frame that
        // fails this cancels a refill in progress. After a forced stop, the replenishDelay
        // countdown must run out first.
        if (!isFiringWater && currentFiringState != FiringState.InfiniteAmmo && isGameActive)
        {
            if (!isReplenishing)
            {
                replenishDelayLeft -= Time.deltaTime;
                if (replenishDelayLeft <= 0f)
                {
                    isReplenishing = true;
                }
            }
            if (isReplenishing)
            {
                isReplenishing = ReplenishWater();
            }
        }
        else if (isReplenishing)
        {
            isReplenishing = false;
        }
    }

    /// <summary>
    /// InfiniteAmmo overrides everything else; otherwise the first matching rule wins and, if none
    /// matches, the state is kept. Running dry while spraying forces a stop. Leaving a forced stop
    /// needs the forced refill to be over and returns to NormalFire, with CriticalAmmo following
    /// next frame if ammo is still low. Dropping below criticalAmmoAmount enters CriticalAmmo, and
    /// rising back out leaves it. E.g. ammo reaches 0 mid-spray: next frame hasAmmo is false and
    /// wasFiringWater is true, so the state becomes ForcedStop.
    /// </summary>
    private void SetNewFiringState(bool hasAmmo, bool ammoReachedCriticalLevel, bool wasFiringWater, FiringState lastFiringState)
    {
        if (hasInfiniteAmmo)
        {
            currentFiringState = FiringState.InfiniteAmmo;
            return;
        }
        
        if (wasFiringWater && !hasAmmo && lastFiringState != FiringState.InfiniteAmmo && !forcedReplenishActive)
        {
            currentFiringState = FiringState.ForcedStop;
            ForceFireToStopTemporary();
            return;
        }
        else if (lastFiringState == FiringState.ForcedStop && !forcedReplenishActive)
        {
            currentFiringState = FiringState.NormalFire;
            return;
        }
        else if (ammoReachedCriticalLevel && lastFiringState != FiringState.InfiniteAmmo && lastFiringState != FiringState.ForcedStop)
        {
            currentFiringState = FiringState.CriticalAmmo;
            return;
        }
        else if (!ammoReachedCriticalLevel && lastFiringState == FiringState.CriticalAmmo)
        {
            currentFiringState = FiringState.NormalFire;
            return;
        }
    }

    /// <summary>
    /// Dispatches outOfWater, arms Update's countdown and multiplies ammoIncreaseRate. Two delayed
    /// calls on this object follow: after replenishDelay, the refill sound and signal start; after
    /// replenishDelay plus forcedReplenishDuration, the rate is divided back and firing is allowed
    /// again. E.g. delay 1, duration 3, factor 2: refilling at double rate begins about 1 s in, and
    /// the stop lifts at about 4 s.
    /// </summary>
    private void ForceFireToStopTemporary()
    {
        TinderTownSignals.outOfWater.Dispatch();

        forcedReplenishActive = true;
        replenishDelayLeft = hoseInformation.replenishDelay;
        
        hoseInformation.ammoIncreaseRate *= hoseInformation.ammoIncreaseFactorOnForcedReplenish;

        LeanTween.delayedCall(gameObject, hoseInformation.replenishDelay, () =>
        {
            soundManager.AmmoRefillStarted(this.transform);
            TinderTownSignals.forcedWaterReplenishStarted.Dispatch();
        });

        LeanTween.delayedCall(gameObject, hoseInformation.replenishDelay + hoseInformation.forcedReplenishDuration, () =>
        {
            hoseInformation.ammoIncreaseRate /= hoseInformation.ammoIncreaseFactorOnForcedReplenish;
            forcedReplenishActive = false;
            soundManager.AmmoRefillStopped();
            TinderTownSignals.forcedWaterReplenishStopped.Dispatch();
        });
    }

    /// <summary>
    /// ForcedStop overrides the button; otherwise firing needs the click held and the game active.
    /// </summary>
    private void SetNewIsFiringWaterStatus(bool clickButtonDown)
    {
        if (currentFiringState == FiringState.ForcedStop)
        {
            isFiringWater = false;
        }
        else if (clickButtonDown && isGameActive)
        {
            isFiringWater = true;
        }
        else
        {
            isFiringWater = false;
        }
    }

    /// <summary>
    /// Checks transitions in priority order and returns after the first match, so at most one set
    /// of sounds plays per frame. Entering CriticalAmmo while spraying restarts the hose with the
    /// critical sound. Entering ForcedStop plays the empty sounds. While stopped, presses and
    /// releases start and stop the empty sound. Leaving ForcedStop with the button held swaps back
    /// to the hose sound. Entering InfiniteAmmo restarts the normal hose sound. Otherwise, plain
    /// starts and stops of firing are handled.
    /// </summary>
    private void UpdateWaterShootingSounds(FiringState lastFiringState, bool wasFiringWater, GarteTro.ButtonState buttonState)
    {
        if (lastFiringState != FiringState.CriticalAmmo && currentFiringState == FiringState.CriticalAmmo && isFiringWater && buttonState.isDown)
        {
            soundManager.HoseStoppedShooting();
            soundManager.HoseStartShooting(true);
            return;  
        }
        
        // wasFiringWater is checked because isFiringWater is already false once ForcedStop is set.
        if (lastFiringState != FiringState.ForcedStop && currentFiringState == FiringState.ForcedStop
                && wasFiringWater && buttonState.isDown)
        {
            soundManager.HoseStoppedShooting();
            soundManager.OnHoseEnteringEmptyState();
            soundManager.HoseEmptyStart();
            return;
        }
        else if (lastFiringState == FiringState.ForcedStop && currentFiringState == FiringState.ForcedStop && buttonState.wasPressed)
        {
            soundManager.HoseEmptyStart();
            return;
        }
        else if (lastFiringState == FiringState.ForcedStop && currentFiringState == FiringState.ForcedStop && buttonState.wasReleased)
        {
            soundManager.HoseEmptyStopped();
            return;
        }

        else if (lastFiringState == FiringState.ForcedStop && currentFiringState != FiringState.ForcedStop && buttonState.isDown)
        {
            soundManager.HoseEmptyStopped();
            StartHoseSoundBasedOncriticalStatus();
            return;
        }

        if (lastFiringState != FiringState.InfiniteAmmo && currentFiringState == FiringState.InfiniteAmmo && buttonState.isDown)
        {
            soundManager.HoseEmptyStopped();
            soundManager.HoseStoppedShooting();
            soundManager.HoseStartShooting(false);
            return;
        }
        if (!wasFiringWater && isFiringWater)
        {
            StartHoseSoundBasedOncriticalStatus();
            return;
        }
        if (wasFiringWater && !isFiringWater)
        {
            soundManager.HoseStoppedShooting();
            return;
        }
        
    }

    private void StartHoseSoundBasedOncriticalStatus()
    {
        if (currentFiringState == FiringState.CriticalAmmo)
        {
            soundManager.HoseStartShooting(true);
        }
        else
        {
            soundManager.HoseStartShooting(false);
        }
    }

    /// <summary>
    /// Adds ammoIncreaseRate per second and clamps to maxAmmo, e.g. rate 50, max 100, ammo 98 and a
    /// 0.1 s frame give 103, which is clamped to 100; the next call then returns false and ends the
    /// refill.
    /// </summary>
    private bool ReplenishWater()
    {
        
        // Fill up ammo, stop if we reached full capacity
        if (ammo >= hoseInformation.maxAmmo) {
            return false;
        }
        ammo += hoseInformation.ammoIncreaseRate * Time.deltaTime;
        if (ammo > hoseInformation.maxAmmo) {
            ammo = hoseInformation.maxAmmo;
        }

        AmmoBarUpdate();
        
        return true;
    }

    /// <summary>
    /// Reuses a pooled "Water" object, places it at projectilePosition with the hose's rotation,
    /// and pushes it with baseForce along the hose plus upForce upward.
    /// </summary>
    private void FireSingle()
    {
        var direction = hoseInformation.hose.transform.forward;
        GameObject cannonBall = ObjectPool.instance.GetObjectForType("Water", false);
        cannonBall.transform.parent = WaterParent.transform;
        cannonBall.transform.position = new Vector3(hoseInformation.projectilePosition.position.x, hoseInformation.projectilePosition.position.y,
            hoseInformation.projectilePosition.position.z);
        cannonBall.transform.rotation = hoseInformation.hose.transform.rotation;
        var rigidBody = cannonBall.GetComponent<Rigidbody>();

        // A pooled body keeps its motion from its previous use, so both velocities are zeroed
        // before the new force.
        rigidBody.velocity = Vector3.zero;
        rigidBody.angularVelocity = Vector3.zero;

        rigidBody.AddForce(direction * hoseInformation.baseForce + (Vector3.up * hoseInformation.upForce));

        // Don't reduce ammo when on infinite ammo
        if (currentFiringState != FiringState.InfiniteAmmo)
        {
            // Each shot removes ammoDecreaseRate times the current frame's deltaTime.
            AmmoDecrease(hoseInformation.ammoDecreaseRate * Time.deltaTime);
        }

        lastParticleSpawnTime = Time.realtimeSinceStartup;
    }

    // Decrease ammo
    private void AmmoDecrease(float amount)
    {
        // Clamping at 0 makes hasAmmo false exactly at empty; if spraying continues, that triggers
        // ForcedStop on the next frame.
        ammo = Mathf.Max(0f, ammo - amount);

        AmmoBarUpdate();
    }

    // Setting the ammo indicator bar
    private void AmmoBarUpdate()
    {
        // Sends a 0 to 1 fraction, e.g. 30 of 120 sends 0.25.
        float ammoBarFraction = ammo / hoseInformation.maxAmmo;
        TinderTownSignals.waterLevelFractionChanged.Dispatch(ammoBarFraction);
    }

    private void OnFinalWaveComplete()
    {
        isGameActive = false;
        hoseVisuals.SetActive(false);
    }

    private void OnDestroy()
    {
        // Drops every signal subscription and cancels any pending forced-refill delayed calls on
        // this object.
        listenerList.Clear();
        LeanTween.cancel(gameObject);
    }
}
