/*
 * Runs the wave-based minigame round. The GameStart signal starts a countdown of gameTime, raises
 * the first bonus targets and, after initialWaveDelay, starts wave 0. Each wave raises up to
 * numberOfFires random unraised targets and listens for hits on them; when the last one is hit,
 * OnWaveEnded tops up bonus objects, queues extra time, pauses the countdown and lets Update start
 * the next wave after pauseTimeBetweenWaves. Running out of waves or time, or holding Q, switches
 * to the final wave, after which Update does no further wave work. The class also listens to its
 * own wave signals to report starts, completions and the final score to tracking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using BelvaNia;
using EvbeDex;

public class WaveManager : SingleInstanceBehavior<WaveManager>
{
    [Serializable]
    public class Wave
    {
        public GameObject fireHolder;
        public WaveComponent[] waveComponents;
        public int numberOfFires;

        public RandomizableList<BaseTarget> GetAllTargets()
        {
            // Inactive children are included, since targets are usually hidden until popped up.
            // With null or empty waveComponents, only the main holder's targets are returned.
            RandomizableList<BaseTarget> allTargets = new RandomizableList<BaseTarget>();
            // Add basic objects
            allTargets.Setup(fireHolder.GetComponentsInChildren<BaseTarget>(true));
            // Add additional objects if any
            if (waveComponents != null && waveComponents.Length > 0)
            {
                for (int i = 0; i < waveComponents.Length; i++)
                {
                    allTargets.Append(waveComponents[i].fireHolder.GetComponentsInChildren<BaseTarget>(true));
                }
            }
            return allTargets;
        }
    }

    [Serializable]
    public struct WaveComponent
    {
        public GameObject fireHolder;
    }

    public RotatingTimer rotatingTimer;
    public GameObject bonusObjectsHolder;

    public GameObject waveTextBoard;
    private EvbeDex.LocalizedText waveText;
    private Animator waveTextBoardAnim;

    public Transform ticketObjectHolder;

    /// <summary>
    /// Indexed by currentWaveIndex; there must be at least one entry, since the first StartNewWave
    /// reads waves[0].
    /// </summary>
    public Wave[] waves;

    [Tooltip("How long the Wave Complete Sign will show itself")]
    public float waveCompleteSignLifeTime = 5;
    [Tooltip("Delay between wave is finished and when the timer increases")]
    public float pauseTimeBetweenWaves = 5;
    /// <summary>
    /// Lets values serialized under the name "GameTime" load into this field.
    /// </summary>
    [FormerlySerializedAs("GameTime")]
    public float gameTime;
    public float initialWaveDelay;
    [Tooltip("Delay between wave is finished and when the timer increases")]
    public float bonusTimeDelay = 3;
    public float bonusTimeForCompletedWave = 5;
    public int initialNumberOfBonusObjects = 10;
    public int minimumNumberOfBonusObjects = 5;
    public int maximumNumberOfBonusObjects = 15;

    /// <summary>
    /// Shuffled pool of every bonus target; activeBonusObjects holds those raised and not yet hit.
    /// </summary>
    private RandomizableList<BaseTarget> allBonusObjects;
    private List<BaseTarget> activeWaveTargets;
    private List<BaseTarget> activeBonusObjects;
    private int currentWaveIndex;
    private TicketSpawner ticketSpawner;
    private CountdownTime gameTimer;
    private bool isFinalWave;
    private bool gameIsRunning;
    /// <summary>
    /// Set true 2 seconds after each wave starts and false when it ends, so the countdown only runs
    /// while fires are up.
    /// </summary>
    private bool timerShouldCountdown;
    private bool isBetweenFires;
    private float pauseBetweenFiresTimer;

    private HingeJoint hinge;
    private GameObject hingeObject;
    private Transform hingeTrans;
    /// <summary>
    /// Captured once so each label show can put the swinging board back in place.
    /// </summary>
    private Vector3 hingeStartPos;
    private Rigidbody hingeRigidbody;

    public int CurrentWave { get { return currentWaveIndex; } }
    public bool IsFinalWave { get { return isFinalWave; } }

    public override void Awake()
    {
        base.Awake();
        TinderTownSignals.GameStart.Dispatched += OnStartMinigame;
        TinderTownSignals.OnWaveCompleted.Dispatched += OnWaveCompleted;
        TinderTownSignals.OnFinalWaveCompleted.Dispatched += OnFinalWaveCompleted;
        TinderTownSignals.OnFinalWaveStarted.Dispatched += OnFinalWaveStarted;
        TinderTownSignals.OnWaveStarted.Dispatched += OnWaveStarted;
        TinderTownSignals.GameFinished.Dispatched += OnGameFinished;
        isFinalWave = false;
        activeWaveTargets = new List<BaseTarget>();
        activeBonusObjects = new List<BaseTarget>();
        allBonusObjects = new RandomizableList<BaseTarget>();
        // The pool is built from WaveTarget components, inactive ones included, under
        // bonusObjectsHolder.
        allBonusObjects.Setup(bonusObjectsHolder.GetComponentsInChildren<WaveTarget>(true));
        allBonusObjects.ShuffleAndResetPosition();
        waveTextBoardAnim = waveTextBoard.GetComponent<Animator>();
        waveText = waveTextBoard.GetComponentInChildren<EvbeDex.LocalizedText>();
        // The hinge may sit on the board or any ancestor, but one must exist or the next lines
        // fail.
        hinge = waveTextBoard.GetComponentInParent<HingeJoint>();
        hingeObject = hinge.gameObject;
        hingeTrans = hingeObject.transform;
        hingeStartPos = hingeTrans.position;
        hingeRigidbody = hingeObject.GetComponent<Rigidbody>();
    }

    void OnWaveStarted(int waveIndex)
    {
        MinigameTracking.Instance.LevelStarted(Minigame.Name.TinderTown, 1, waveIndex);
    }

    void OnFinalWaveStarted()
    {
        // Some fake index for final wave
        OnWaveStarted(999);
    }

    void OnFinalWaveCompleted()
    {
        // Final-wave completion is reported under the same 999 index used for its start.
        OnWaveCompleted(999);
    }

    void OnWaveCompleted(int waveIndex)
    {
        MinigameTracking.Instance.LevelCompleted(Minigame.Name.TinderTown, 1, waveIndex);
    }

    void OnGameFinished(FinalScore score)
    {
        Scoring.CalculateAndShowFinalScore(score, Minigame.Name.TinderTown, 1);
        // currentWaveIndex equals waves.Length here if every normal wave was finished.
        MinigameTracking.Instance.GameCompleted(Minigame.Name.TinderTown, 1, currentWaveIndex, score);
    }

    void OnStartMinigame()
    {
        gameIsRunning = true;
        gameTimer = new CountdownTime(gameTime);
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget("ScoreCounter02");
        // Delayed calls are tied to gameObject so LeanTween.cancel(gameObject) in StartFinalWave
        // and OnDestroy drops any still pending.
        LeanTween.delayedCall(gameObject, initialWaveDelay, () => { StartNewWave(); });
        MinigameTracking.Instance.GameStarted(Minigame.Name.TinderTown, 1);
        allBonusObjects.ShuffleAndResetPosition();
        // If the pool runs out, later calls add nothing, so fewer than initialNumberOfBonusObjects
        // may rise.
        for (int i = 0; i < initialNumberOfBonusObjects; i++)
        {
            ActivateNewBonusObject(initialWaveDelay);
        }
        ticketSpawner = new TicketSpawner(ticketObjectHolder);
    }

    private void ActivateNewBonusObject(float delay)
    {
        BaseTarget bonusObject = GetRandomInactiveBonusObject();
        if (bonusObject != null)
        {
            // Subscribed before popping up so a hit removes it from activeBonusObjects. A delay of
            // exactly 0 raises it at once.
            bonusObject.OnTargetHitEvent += RemoveBonusObject;
            activeBonusObjects.Add(bonusObject);
            if (delay == 0)
                bonusObject.PopUpTarget();
            else
                bonusObject.PopUpTargetWithDelay(delay);
        }
    }

    private void RemoveBonusObject(BaseTarget bonusObject)
    {
        bonusObject.OnTargetHitEvent -= RemoveBonusObject;
        activeBonusObjects.Remove(bonusObject);
    }

    private BaseTarget GetRandomInactiveBonusObject()
    {
        // Walks the shuffled list from its current position and skips raised targets. When the
        // list is used up, it reshuffles and returns null for this call, even if unraised targets
        // were passed earlier; the next call starts from the new order.
        while (allBonusObjects.HasNext())
        {
            BaseTarget tempObject = allBonusObjects.Next();
            if (!tempObject.TargetIsRaised)
            {
                return tempObject;
            }
        }
        allBonusObjects.ShuffleAndResetPosition();
        return null;
    }

    private void StartNewWave()
    {
        Wave wave = waves[currentWaveIndex];
        SoundManager.Instance.OnWaveStarted(currentWaveIndex);
        TinderTownSignals.OnWaveStarted.Dispatch(currentWaveIndex);
        RandomizableList<BaseTarget> availableTargets = wave.GetAllTargets();
        int maxNumOfFires = availableTargets.Count;
        // Caps the request by what exists; for example, 8 targets and numberOfFires 10 gives 8.
        int numOfFires = Mathf.Min(maxNumOfFires, wave.numberOfFires);
        if (currentWaveIndex == 0)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("StartRoundCounter");
        }
        ShowNormalWaveLabel(currentWaveIndex);
        availableTargets.ShuffleAndResetPosition();
        // Each pass advances the shared cursor to the next unraised target. Once the list is used
        // up, remaining passes add nothing. Pop-ups are staggered: the target for i = 3 rises
        // after 2 + 3 × 0.35 = 3.05 seconds.
        for (int i = 0; i < numOfFires; i++)
        {
            while (availableTargets.HasNext())
            {
                BaseTarget tempTarget = availableTargets.Next();
                if (!tempTarget.TargetIsRaised)
                {
                    activeWaveTargets.Add(tempTarget);
                    tempTarget.OnTargetHitEvent += OnTargetHit;
                    tempTarget.PopUpTargetWithDelay(2f + i * 0.35f);
                    break;
                }
            }
        }
        // Resumes the countdown at the same 2 seconds as the first pop-up delay.
        LeanTween.delayedCall(gameObject, 2f, () => { timerShouldCountdown = true; });
    }

    private void OnTargetHit(BaseTarget sender)
    {
        sender.OnTargetHitEvent -= OnTargetHit;
        activeWaveTargets.Remove(sender);
        // The wave ends only when every raised wave target has been hit.
        if (activeWaveTargets.Count == 0)
        {
            OnWaveEnded();
        }
    }

    private void ShowNormalWaveLabel(int index)
    {
        // Waves are shown one-based, so index 0 reads as wave 1.
        waveText.SetTemplateArgument(0, index + 1);
        ShowWaveLabelTemporary();
    }

    private void ShowFinalWaveLabel()
    {
        waveText.ShowString("Tindertown/Wavetext/FinalWave");
        ShowWaveLabelTemporary();
    }

    private void ShowWaveLabelTemporary()
    {
        // Resets the hinged board's rotation and position and makes it non-kinematic so it swings.
        // After 2 seconds the animator hides it; after 3 seconds it is frozen and deactivated.
        // StartFinalWave cancels pending calls before showing its label, so only the final label's
        // calls survive that cancel.
        waveTextBoard.gameObject.SetActive(true);
        waveTextBoardAnim.SetBool("UIBoardShow", true);
        hingeTrans.eulerAngles = new Vector3(0, 0, 0);
        hingeTrans.position = hingeStartPos;
        hingeRigidbody.isKinematic = false;
        LeanTween.delayedCall(gameObject, 2f, () => {
            waveTextBoardAnim.SetBool("UIBoardShow", false);
        });
        LeanTween.delayedCall(gameObject, 3f, () => {
            hingeRigidbody.isKinematic = true;
            waveTextBoard.gameObject.SetActive(false);
        });
    }

    private void OnWaveEnded()
    {
        TinderTownSignals.OnWaveCompleted.Dispatch(currentWaveIndex);
        SoundManager.Instance.OnWaveCompleted(currentWaveIndex);
        // The finished wave's main holder must carry a WaveTargetHolder, whose coroutine shows the
        // completion sign for waveCompleteSignLifeTime.
        StartCoroutine(Find.ComponentOnGameObject<WaveTargetHolder>(this, waves[currentWaveIndex].fireHolder).ShowWaveCompleted(waveCompleteSignLifeTime));
        if (activeBonusObjects.Count < maximumNumberOfBonusObjects)
        {
            // Below the minimum, the gap is filled; otherwise one is added while under the
            // maximum. With min 5 and max 15: 3 active gives 2 more, 9 active gives 1, and 15
            // gives none. Delays are i × 0.2, so the first rises at once.
            int numberOfBonusObjectsToAdd = activeBonusObjects.Count < minimumNumberOfBonusObjects
            ? minimumNumberOfBonusObjects - activeBonusObjects.Count : 1;
            for (int i = 0; i < numberOfBonusObjectsToAdd; i++)
            {
                ActivateNewBonusObject(i * 0.2f);
            }
        }

        // Cancelled, like other pending calls, if the final wave starts first.
        LeanTween.delayedCall(gameObject, bonusTimeDelay, () =>
        {
            gameTimer.AddTime(bonusTimeForCompletedWave);
        });
        isBetweenFires = true;
        timerShouldCountdown = false;
        pauseBetweenFiresTimer = pauseTimeBetweenWaves;
    }

    private void PrepareStartNewWave()
    {
        // Passing the last index switches to the final wave instead of reading past the array.
        currentWaveIndex++;
        if (currentWaveIndex < waves.Length)
        {
            StartNewWave();
        }
        else
        {
            StartFinalWave();
        }
    }

    void Update()
    {
        if (!gameIsRunning) return;
        if (!isFinalWave)
        {
            if (timerShouldCountdown)
            {
                gameTimer.Countdown(Time.deltaTime);
            }
            // Shows the remaining time as a fraction of the starting gameTime.
            rotatingTimer.Set(gameTimer.TimeLeft()/gameTime);
            ticketSpawner.UpdateTickerSpawner(Time.deltaTime);
            // Holding Q forces the final wave immediately.
            if (Input.GetKey(KeyCode.Q))
            {
                StartFinalWave();
                return;
            }
            // Checked before the pause so that time running out during a pause still leads to the
            // final wave.
            if (gameTimer.HasEnded)
            {
                rotatingTimer.Set(0f);
                StartFinalWave();
            }
            else if (isBetweenFires)
            {
                pauseBetweenFiresTimer -= Time.deltaTime;
                if (pauseBetweenFiresTimer <= 0)
                {
                    isBetweenFires = false;
                    PrepareStartNewWave();
                }
            }
        }
    }

    private void StartFinalWave()
    {
        // The guard makes repeated triggers from timeout, the last wave or Q run this only once.
        // The OnWaveCompleted dispatch also reaches this class's own tracking listener.
        if (!isFinalWave)
        {
            TinderTownSignals.OnWaveCompleted.Dispatch(currentWaveIndex);
            // Drops the pending next-wave start, timer resume, bonus time and label hides.
            LeanTween.cancel(gameObject);
            ShowFinalWaveLabel();
            isFinalWave = true;
            if (activeWaveTargets.Count > 0)
            {
                ClearAllTargets(true);
            }
            DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("FinalwavePlaylist", this.transform.position);
            Debug.Log("Final Wave started.");
            TinderTownSignals.OnFinalWaveStarted.Dispatch();
        }
    }

    private void ClearAllTargets(bool withAnimation)
    {
        // Unsubscribing means later hits on cleared targets no longer reach OnTargetHit and cannot
        // end a wave.
        for(int i = 0; i < activeWaveTargets.Count; i++)
        {
            activeWaveTargets[i].OnTargetHitEvent -= OnTargetHit;
            if (withAnimation)
            {
                activeWaveTargets[i].PopDownTarget();
            }
        }
        activeWaveTargets.Clear();
    }
    
    public override void OnDestroy()
    {
        base.OnDestroy();
        TinderTownSignals.GameStart.Dispatched -= OnStartMinigame;
        TinderTownSignals.OnWaveCompleted.Dispatched -= OnWaveCompleted;
        TinderTownSignals.OnFinalWaveCompleted.Dispatched -= OnFinalWaveCompleted;
        TinderTownSignals.OnFinalWaveStarted.Dispatched -= OnFinalWaveStarted;
        TinderTownSignals.OnWaveStarted.Dispatched -= OnWaveStarted;
        TinderTownSignals.GameFinished.Dispatched -= OnGameFinished;
        // Targets are released without animation because the manager is being destroyed.
        ClearAllTargets(false);
        LeanTween.cancel(gameObject);
    }
}
