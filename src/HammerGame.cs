/*
 * Runs the hammer minigame as a singleton: it finds its scene parts in Awake, shows instructions
 * in Start and moves through Setup, Instructions, GameOn and GameOver. A click on the start button
 * activates the hammer and creates the countdown, but the countdown only runs once the first bell
 * hit switches to GameOn. OnHit reads the controller's force to dispatch table hits, stick
 * requests and particles. Bell hits clear and respawn the table, and signals keep the item count.
 * When time runs out, the hammer is disabled and the final score with ticket tiers is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvbeDex;
using DarkTonic.MasterAudio;

public class HammerGame : SingleInstanceBehavior<HammerGame>
{
    public AnimationCurve bouncingObject;
    public AnimationCurve slowdownCurve;
    public AnimationCurve hammerFreezeOnHit;

    public RotatingTimer rotatingTimer;

    private int score = 0;
    private int numTickets = 0;

    private HammerWaveManager waveManager;
    private HammerController hammerController;
    private HammerHitObjectRegistry hitObjectRegistry;

    private bool isSpawningNewTable;
    private bool isTimeSlowdownRunning;

    private ParticleSystem hammerParticleSystem;
    private ChefController chefController;
    private AnimationCurveReader timeSlowdownReader;
    private Text scoreText;
    private ParticleSystem gongShockWave;

    private int itemCount;

    public float trapTime = 5f;

    public float trapVelocityToShakeOff = 20000f;

    /// <summary>
    /// Objects on this layer are ignored by OnHit.
    /// </summary>
    public int debrisLayer = 24;

    /// <summary>
    /// Round length in seconds; also the divisor for the timer dial's fraction.
    /// </summary>
    [SerializeField]
    private int gameTime = 10;

    private State currentState;

    public float bellDelayTime = 1f;
    public float bellPostDelayTime = 1f;
    public float wobbleVelocity = 2.5f;

    /// <summary>
    /// Yaw limits that HammerController applies after wrapping angles to (-180, 180].
    /// </summary>
    public float maxRightAngle = 72f;
    public float minRightAngle = -72f;
    /// <summary>
    /// Upper pitch limit: HammerController sets any wrapped pitch below this value to it.
    /// </summary>
    public float minSwingRotation = -50;

    public float spawnedItemsHittableDelay = 0.3f;

    /// <summary>
    /// Hover settings read by HammerController: a hammer resting below this pitch is lifted back to
    /// it when it is not moving down.
    /// </summary>
    public float hooverAngle = -20f;
    public float hooverRecoverFactor = 6f;
    public bool useHooverAngle = true;

    ControllerPointer controllerPointer;
    UIBoard instructions;
    UIButton highlightedButton;

    private CountdownTime gameTimer;

    private enum State
    {
        Setup,
        Instructions,
        GameOn,
        GameOver,
    }

    public override void Awake()
    {
        base.Awake();
        GameObject gameContainer = Find.ChildByName(this, "/GameContainer");
        hammerController = Find.ComponentOnChild<HammerController>(this, gameContainer, "HammerHolder");
        instructions = Find.ComponentOnChild<UIBoard>(this, "/HammerInstructionBoardOffset/Instructions");
        waveManager = Find.ComponentOnGameObject<HammerWaveManager>(this);
        scoreText = Find.ComponentOnChild<Text>(this, "/UICanvas/ScoreText");
        GameObject gongHolder = Find.ChildByName(this, "/GongHolder/Gong");
        gongShockWave = Find.ComponentInChildren<ParticleSystem>(this, gongHolder);
    }

    /// <summary>
    /// Subscriptions made here are removed in OnDestroy. In pass-and-play mode the instructions
    /// wait for AwaitPlayerReady, and the hammer stays inactive until StartGame.
    /// </summary>
    void Start()
    {
        Signals.OnConfirmQuitShowing.Dispatched += OnGamePaused;
        HammerSignals.OnNewTableSpawned.Dispatched += OnNewTableSpawned;
        HammerSignals.OnItemRemovedFromTable.Dispatched += OnItemRemovedFromTable;

        LoadAndParseHammerResources();

        controllerPointer = ControllerPointer.Instance;
        chefController = ChefController.Instance;
        currentState = State.Setup;

        // OnClickButtonPressed consumes clicks only in the Instructions state and passes them on
        // otherwise.
        GarteTro.Instance.AddInputEventListener(GarteTro.Button.Click, InputPriorities.minigameInstructions, OnClickButtonPressed);

        hammerController.gameObject.SetActive(false);

        timeSlowdownReader = new AnimationCurveReader(slowdownCurve, 1f);

        var passAndPlay = PassAndPlay.Instance;
        if (passAndPlay.PassAndPlayModeActive)
        {
            controllerPointer.Hide();
            passAndPlay.AwaitPlayerReady(ShowInstructions);
        } else
        {
            ShowInstructions();
        }

        chefController.StartWhistleAnim();
    }

    void OnGamePaused()
    {
        AbortSlowDownTime();
    }

    public Transform GetTrapAttachPosition()
    {
        return hammerController.GetHammerHitPos();
    }

    void ShowInstructions()
    {
        currentState = State.Instructions;
        instructions.Show();
        controllerPointer.Show();
    }

    /// <summary>
    /// Loads hammer data
    /// </summary>
    void LoadAndParseHammerResources()
    {
        GameObject[] hammerHitGameObjects = Resources.LoadAll<GameObject>("HammerItems");
        hitObjectRegistry = new HammerHitObjectRegistry();
        hitObjectRegistry.RegisterGameObjects(hammerHitGameObjects);
    }

    public HammerHitObjectRegistry.Data DataFromName(string itemName)
    {
        return hitObjectRegistry.GetDataFromName(itemName);
    }

    public HammerHitObjectRegistry.Data DataFromFullName(string fullName)
    {
        return hitObjectRegistry.GetDataFromFullName(fullName);
    }

    public HammerHitObjectRegistry.Data DataFromGameObject(GameObject go)
    {
        return hitObjectRegistry.GetDataFromGameObject(go);
    }

    /// <summary>
    /// Reuses a direct child named after the item's particle system and pulls one from ObjectPool
    /// only when none exists. It then moves the system to the item and plays it.
    /// </summary>
    public void StartParticlesForItem(GameObject item)
    {
        string particleSystemName = DataFromGameObject(item).particleSystemName;
        Transform particleObjTransform = this.transform.Find(particleSystemName);

        if (particleObjTransform == null)
        {
            GameObject obj = ObjectPool.instance.GetObjectForType(particleSystemName, true);
            obj.transform.parent = this.transform;
            particleObjTransform = obj.transform;
        }

        particleObjTransform.gameObject.SetActive(true);

        particleObjTransform.position = item.transform.position;

        Find.ComponentOnGameObject<ParticleSystem>(this, particleObjTransform.gameObject).Play();
    }

    public void SetHammerHitParticles(ParticleSystem pSys)
    {
        hammerParticleSystem = pSys;
    }

    public void ShowHammerHitParticles(Vector3 atPos)
    {
        hammerParticleSystem.transform.position = atPos;
        hammerParticleSystem.Play();
    }

    /// <summary>
    /// Uses the MasterAudio api to play sound for specific hit object
    /// </summary>
    /// <param name="item"></param>
    public void PlayHitSound(GameObject item)
    {
        // Plays the item's own hit sound plus the shared "Hit" sound at the item.
        string sound = hitObjectRegistry.GetDataFromGameObject(item).hitSound;

        MasterAudio.PlaySound3DAtTransformAndForget(sound, item.transform);
        MasterAudio.PlaySound3DAtTransformAndForget("Hit", item.transform);
    }

    /// <summary>
    /// Destroys gameobjects and removes registered data
    /// </summary>
    void DestroyLoadedHammerResources()
    {
        hitObjectRegistry.Destroy();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Counts the bonus object toward itemCount, so the table is reported empty only after it is
    /// removed too.
    /// </summary>
    public void SpawnBonusObject(HammerHitObject hitObject)
    {
        itemCount++;
        waveManager.SpawnBonusObject(hitObject);
    }

    public void AddScore(int score)
    {
        this.score += score;
        // Pads to six digits: 1234 shows as "001234".
        scoreText.text = string.Format("{0:000000}", this.score);
    }

    public void AddTimeBonus(float timeBonus)
    {
        // Bonus time is dropped unless the countdown is running.
        if(gameTimer.IsRunning)
        {
            gameTimer.AddTime(timeBonus);
        }
    }

    public void AddTicket()
    {
        numTickets++;
    }

    private void OnNewTableSpawned(int numItems)
    {
        itemCount = numItems;
        DebugText.Print("New table! NumItems: " + itemCount);
    }

    /// <summary>
    /// Dispatches OnCurrentTableEmpty when the count reaches exactly 0. The count comes from the
    /// last OnNewTableSpawned plus any bonus spawns.
    /// </summary>
    private void OnItemRemovedFromTable(int uid)
    {
        itemCount--;
        DebugText.Print("Remove item " + uid + ", items on table: "+itemCount);

        if(itemCount == 0)
        {
            HammerSignals.OnCurrentTableEmpty.Dispatch();
        }
    }
    

    /// <summary>
    /// Cancels pending LeanTween calls on this object, including the delayed untrap and game start,
    /// and stops coroutines before unloading the registry.
    /// </summary>
    public override void OnDestroy()
    {
        Signals.OnConfirmQuitShowing.Dispatched -= OnGamePaused;
        HammerSignals.OnNewTableSpawned.Dispatched -= OnNewTableSpawned;
        HammerSignals.OnItemRemovedFromTable.Dispatched -= OnItemRemovedFromTable;

        GarteTro.RemoveInputEventListener(GarteTro.Button.Click, InputPriorities.minigameInstructions, OnClickButtonPressed);

        LeanTween.cancel(this.gameObject);
        StopAllCoroutines();
        DestroyLoadedHammerResources();
        base.OnDestroy();
    }

    public float GetCurrentHammerForce()
    {
        return hammerController.GetCurrentHammerForce();
    }

    public void ResetBreakableVelocity()
    {
        hammerController.ResetBreakableForce();
    }

    /// <summary>
    /// Activates the hammer and creates the countdown, but the state stays Instructions until
    /// OnBellHit, so the countdown does not tick yet.
    /// </summary>
    void StartGame()
    {
        chefController.StopWhistleAnim();
        MasterAudio.FadeOutAllOfSound("ChefWhistle", 0.1f);
        MinigameTracking.Instance.GameStarted(Minigame.Name.Hammer, 1);
        hammerController.gameObject.SetActive(true);

        gameTimer = new CountdownTime(gameTime);
        MasterAudio.StartPlaylist("BeatMusic");
        gongShockWave.Play();
        chefController.StartRingerInstruction();
    }

    void Update()
    {
        switch (currentState)
        {
            case State.Instructions:
                highlightedButton = controllerPointer.UpdateAndGetHighlightedButton();
                break;
            case State.GameOn:
                // Counts down with scaled time, so a time slowdown also slows the round. Example:
                // gameTime 10 with 2.5 seconds left sets the dial to 0.25.
                gameTimer.Countdown(Time.deltaTime);
                rotatingTimer.Set(gameTimer.TimeLeft() / gameTime);
                if (gameTimer.HasEnded)
                {
                    rotatingTimer.Set(0);
                    EndGame();
                    chefController.PlayOutroAnim();
                }
                break;
        }
    }


    /// <summary>
    /// A force above 12 plays sounds and defers clearing the force, so one swing counts once. It
    /// dispatches a table hit for anything not named "Gong" and asks the hammer to stick when the
    /// object is "tableCollider". Separately, any force of at least wobbleVelocity shows particles
    /// at the crush point. Example: force 5 shows only particles, while force 20 does all of these.
    /// </summary>
    public void OnHit(GameObject obj)
    {
        // Ignore particles
        if(obj.layer == debrisLayer)
        {
            return;
        }
        float force = hammerController.GetCurrentHammerForce();

        if (force > 12f)
        {
            MasterAudio.PlaySound3DAtTransformAndForget("AirWhoosh", this.transform);
            MasterAudio.PlaySound3DAtTransformAndForget("Hit", this.transform);

            hammerController.ClearHammerForceNextFrame();


            bool isTable = obj.name != "Gong";

            // Hit table: spawn debris
            if ( isTable )
            {
                HammerSignals.OnHitTableWithVelocity.Dispatch(force);
            }
            
            if (obj.name == "tableCollider")
            {
                HammerSignals.RequestHammerStickToTableWithTimeScale.Dispatch(1.5f);
            }
        }

        if( force >= wobbleVelocity )
        {
            ShowHammerHitParticles(hammerController.GetHammerHitPos().position);
        }
    }

    public void OnBellHit()
    {
        // The first bell hit starts the round even if the coroutine below then returns early.
        if (currentState == State.Instructions)
        {
            chefController.StopRingerInstruction();
            currentState = State.GameOn;
            chefController.StartPlayRandomAnim();
        }

        StartCoroutine(OnBellHitCoroutine());
    }

    /// <summary>
    /// isSpawningNewTable stays set until after the post delay, so bell hits during the whole
    /// respawn sequence are ignored. WaitForSeconds uses scaled time, so a slowdown stretches both
    /// delays.
    /// </summary>
    IEnumerator OnBellHitCoroutine()
    {
        if (isSpawningNewTable)
        {
            yield break;
        }

        if( IsTrapped() || !hammerController.CanHitBellAfterTrapped() ) // needs to wait a little after untrapping
        {
            yield break;
        }

        isSpawningNewTable = true;

        MasterAudio.PlaySound3DAtTransformAndForget("ChimesBell", hammerController.GetHammerHitPos());
        MasterAudio.PlaySound3DAtTransformAndForget("Chimes", hammerController.GetHammerHitPos());

        chefController.StopRingerInstruction();
        chefController.ObjectSpawnChefAnim();

        waveManager.ClearCurrentTable();

        yield return new WaitForSeconds(bellDelayTime);

        waveManager.NewTable();

        yield return new WaitForSeconds(bellPostDelayTime);

        isSpawningNewTable = false;
    }

    private float ExtractHitSlerpTimeScale(GameObject obj)
    {
        HammerHitObjectController controller = obj.GetComponentInParent<HammerHitObjectController>();

        if(controller != null)
        {
            return DataFromGameObject(obj).hammerStickToTableFactor;
        } else
        {
            return 1f;
        }
    }

    /// <summary>
    /// Restarts rather than stacks the slowdown. Starting the coroutine by name lets
    /// AbortSlowDownTime stop it with StopCoroutine(string).
    /// </summary>
    public void SlowDownTime()
    {
        AbortSlowDownTime();
        StartCoroutine("ExecuteTimeSlowDown");
    }

    /// <summary>
    /// Stopping the coroutine skips its own reset at the end, so timeScale and the flag are
    /// restored here.
    /// </summary>
    void AbortSlowDownTime()
    {
        if (isTimeSlowdownRunning)
        {
            StopCoroutine("ExecuteTimeSlowDown");
            isTimeSlowdownRunning = false;
            Time.timeScale = 1f;
        }
    }

    /// <summary>
    /// The curve reader is driven by unscaled time, since timeScale is the value it changes; when
    /// the curve ends, timeScale returns to 1.
    /// </summary>
    IEnumerator ExecuteTimeSlowDown()
    {
        isTimeSlowdownRunning = true;

        timeSlowdownReader.Start(Time.unscaledTime);

        while (timeSlowdownReader.IsRunning())
        {
            Time.timeScale = timeSlowdownReader.GetValue();
            yield return null;
            timeSlowdownReader.SetCurrentTime(Time.unscaledTime);
        }

        Time.timeScale = 1f;
        isTimeSlowdownRunning = false;

    }

    public void TrapPlayer(Vector3 trapAtPosition)
    {
        hammerController.TrapPlayer(trapAtPosition);
        // Schedules UntrapPlayer after trapTime; LeanTween.cancel in OnDestroy drops the call if
        // this object is destroyed first.
        LeanTween.delayedCall(this.gameObject, trapTime, hammerController.UntrapPlayer);
    }

    public bool IsTrapped()
    {
        return hammerController.IsTrapped();
    }

    void EndGame()
    {
        currentState = State.GameOver;

        HammerSignals.OnGameEnd.Dispatch();

        chefController.StopPlayRandomAnim();

        hammerController.gameObject.SetActive(false);

        // Ensures timeScale is back at 1 before the scoreboard is shown.
        AbortSlowDownTime();
        DisplayScoreboard();
    }

    void DisplayScoreboard()
    {
        // Builds a tier at 0 score with 0 tickets, followed by three tiers whose thresholds and
        // ticket bonuses come from TweakData.
        FinalScore finalScore = new FinalScore();
        finalScore.BonusTiers.Add(
            new FinalScore.BonusTier { scoreLimit = 0, bonusTickets = 0 }
        );
        finalScore.BonusTiers.Add(
            new FinalScore.BonusTier { scoreLimit = TweakData.Instance.HammerScoreboardTier1Treshold, bonusTickets = TweakData.Instance.HammerScoreboardTier1TicketBonus }
        );
        finalScore.BonusTiers.Add(
            new FinalScore.BonusTier { scoreLimit = TweakData.Instance.HammerScoreboardTier2Treshold, bonusTickets = TweakData.Instance.HammerScoreboardTier2TicketBonus }
        );
        finalScore.BonusTiers.Add(
            new FinalScore.BonusTier { scoreLimit = TweakData.Instance.HammerScoreboardTier3Treshold, bonusTickets = TweakData.Instance.HammerScoreboardTier3TicketBonus }
        );
        finalScore.TicketsCollected = numTickets;
        finalScore.TotalScore = score;
        Scoring.CalculateAndShowFinalScore(
            finalScore, Minigame.Name.Hammer, 1
        );
        int ticketBonus = 0;
        MinigameTracking.Instance.GameCompleted(Minigame.Name.Hammer, 1,
            ticketBonus,
            finalScore);
    }

    /// <summary>
    /// Clicks are consumed throughout Instructions, even when no start button is highlighted. Only
    /// a highlighted "ClickToStart" button hides the board and starts the game after a one-second
    /// delay.
    /// </summary>
    GarteTro.CallbackResult OnClickButtonPressed()
    {

        switch (currentState)
        {
            case State.Instructions:
                if (instructions.IsShowing())
                {
                    if (highlightedButton != null && highlightedButton.functionality == "ClickToStart")
                    {
                        instructions.Hide();
                        controllerPointer.Hide();
                        LeanTween.delayedCall(this.gameObject, 1f, StartGame);
                    }

                }
                return GarteTro.CallbackResult.Consumed;
        }
        return GarteTro.CallbackResult.NotConsumed;
    }

    public void PlayBonusTimerHighlight()
    {
        rotatingTimer.PlayHighlight();
    }
}
