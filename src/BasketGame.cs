/*
 * Runs one round of the basketball minigame as a small state machine. Start wires up the scene,
 * registers the equipped ball prefab with the pool and shows the instructions. A click on the
 * start button schedules StartGame, and Update then counts the timer down. When time runs out,
 * throwing and hoop spawning stop, and the round waits until BallDespawned has matched every
 * AddBall, with a 2 s fallback that destroys leftover balls. EndGame then hides the hoops, reports
 * the final score and tier data, and dispatches GameFinished.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BasketGame : EvbeDex.SingleInstanceBehavior<BasketGame> {
    /// <summary>
    /// Pool key under which SetupBasketBalls registers the equipped ball prefab.
    /// </summary>
    public static readonly string basketBallPrefabName = "BasketBall";
    #region Constants
    private const string hamsterPlayerScoredTrigger = "PlayerScored";
    #endregion

    #region Inspector
    /// <summary>
    /// Round length passed to CountdownTime; Update counts it down by Time.deltaTime, so it is in
    /// seconds.
    /// </summary>
    [SerializeField] private int gameTime = 10;
    #endregion

    #region vars
    private ThrowBallController throwBallController;
    private Animator[] hamsterAnimators;
    // throwing hand object changes position based on handedness
    private Transform throwingArc;
    /// <summary>
    /// Authored x of the arc, kept so left-handed play can mirror it and right-handed play can
    /// restore it.
    /// </summary>
    private float originalThrowingArcXPos;
    // final buzzer and crowd reaction
    private bool hasTriggeredFinalBuzzer = false;
    private enum State {Setup, Instructions, GameOn, WaitForBallsToStop, GameOver};
    /// <summary>
    /// Update acts only in Instructions and GameOn, and BallDespawned ends the round only in
    /// WaitForBallsToStop.
    /// </summary>
    private State currentState = State.Setup;
    
    // instructions UI and controls
    private UIBoard instructions;
    private ControllerPointer controllerPointer;
    private UIButton highlightedButton;

    private BasketScoreDisplay basketScoreDisplay;
    private HamsterAnnouncer hamsterAnnouncer;
    private BasketWaveManager waveManager;
    
    private int ballsThrown = 0;
    /// <summary>
    /// Compared with ballsThrown to tell when every thrown ball has left play.
    /// </summary>
    private int ballsDespawned = 0;
    private int totalScore = 0;
    private int numberOfCollectedTickets = 0;
    #endregion

    #region Timer

    // countdown time object
    private CountdownTime gameTimer;

    //expose time left for UI classes

    public float timeLeft {
        // Only valid after Start has created gameTimer.
        get { return gameTimer.TimeLeft(); }
    }
    #endregion

    #region Methods
    private void Start() {
        EvbeDex.SingletonBehavior<MinigameTracking>.Instance.GameStarted(Minigame.Name.Basket, 1);

        currentState = State.Setup;

        // Runs early in Start so the pool holds the equipped ball under basketBallPrefabName.
        SetupBasketBalls();

        // set up timer
        this.gameTimer = new CountdownTime(gameTime);        
        this.throwBallController = EvbeDex.Find.ComponentOnGameObject<ThrowBallController>(this);

        this.instructions = EvbeDex.Find.ComponentOnChild<UIBoard>(this, "/BasketUIBoardOffset/Instructions");
        this.basketScoreDisplay = EvbeDex.SingleInstanceBehavior<BasketScoreDisplay>.Instance;
        this.waveManager = EvbeDex.SingleInstanceBehavior<BasketWaveManager>.Instance;
        this.controllerPointer = EvbeDex.SingleInstanceBehavior<ControllerPointer>.Instance;
        this.hamsterAnnouncer = EvbeDex.SingletonBehavior<HamsterAnnouncer>.Instance;

        this.throwingArc = EvbeDex.Find.ChildTransformByName (this, "/ThrowingArcPivot/ThrowingArc");
        // Captured before the first UpdateThrowingHandedness call, which overwrites this x.
        this.originalThrowingArcXPos = this.throwingArc.localPosition.x;
        this.UpdateThrowingHandedness ();
        // Re-applied whenever handedness settings change; OnDestroy unsubscribes.
        Signals.handednessSettingsUpdated.Dispatched += UpdateThrowingHandedness;

        // Registered at the instructions input priority; OnClickButtonPressed consumes clicks only
        // while in Instructions.
        EvbeDex.SingleInstanceBehavior<GarteTro>.Instance.AddInputEventListener(GarteTro.Button.Click, InputPriorities.minigameInstructions, OnClickButtonPressed);

        var hamstersContainer = EvbeDex.Find.ChildTransformByName (this, "/Hamsters");
        this.hamsterAnimators = new Animator[hamstersContainer.childCount];
        int i = 0;
        foreach (Transform hamsterTf in hamstersContainer) {
            // Child i is searched for a model whose name ends in (i), so the third child must hold
            // BasketHamsterSpaceSuit (2), and the children must stay in that order.
            this.hamsterAnimators[i] = EvbeDex.Find.ComponentOnChild<Animator>(this, hamsterTf.gameObject, "Position/Rotation/BasketHamsterSpaceSuit (" + i + ")");
            ++i;
        }        
        
        // ready to show instructions (and wait for client if in pass and play mode)
        var passAndPlay = EvbeDex.SingletonBehavior<PassAndPlay>.Instance;
        // In pass-and-play mode the pointer is hidden and the instructions wait until the next
        // player reports ready.
        if (passAndPlay.PassAndPlayModeActive) {
            controllerPointer.Hide();
            passAndPlay.AwaitPlayerReady (ShowInstructions);
        } else {
            this.ShowInstructions ();
        }
    }

    private void SetupBasketBalls() {
        InventoryCatalogue.ItemID equippedBasketBalId = Inventory.Instance.GetEquippedItem(ItemCategory.BasketBall);
        // The prefab path is BasketBalls/ followed by the equipped item ID's string form.
        GameObject ball = Resources.Load<GameObject>("BasketBalls/" + equippedBasketBalId);
        ObjectPool.instance.AddNewObjectToBePooled(ball, basketBallPrefabName);        
    }
        
    private void UpdateThrowingHandedness() {
        GarteTro.Handedness handedness = EvbeDex.SingleInstanceBehavior<GarteTro>.Instance.GetHandedness ();
        Vector3 arcPos = this.throwingArc.localPosition;
        switch (handedness) {
            case GarteTro.Handedness.Left:
                // Left mirrors the authored x, so 0.3 becomes -0.3; Right and any other value
                // restore 0.3.
                arcPos.x = -this.originalThrowingArcXPos;
                break;
            case GarteTro.Handedness.Right:
            default:
                arcPos.x = this.originalThrowingArcXPos;
                break;
        }
        throwingArc.localPosition = arcPos;
    }

    public override void OnDestroy() {     
        GarteTro.RemoveInputEventListener(GarteTro.Button.Click, InputPriorities.minigameInstructions, OnClickButtonPressed);
        Signals.handednessSettingsUpdated.Dispatched -= UpdateThrowingHandedness;
        // Cancels pending delayed calls on this object, such as StartGame or ForceEndGame, so they
        // do not run after destruction.
        LeanTween.cancel(gameObject);
        base.OnDestroy();
    }

    public bool IsGameActive() {
        return this.currentState == State.GameOn;
    }

    #region ClickButton (Instructions)
    private GarteTro.CallbackResult OnClickButtonPressed() {
        switch (this.currentState) {
            case State.Instructions:
                // highlightedButton is refreshed by Update each frame in this state, so it
                // reflects what the pointer is over now.
                if (instructions.IsShowing() && highlightedButton != null) {
                    if (highlightedButton.functionality == "ClickToStart") {
                        instructions.Hide();
                        controllerPointer.Hide();
                        LeanTween.delayedCall(this.gameObject, 1.0f, this.StartGame);
                    }
                }
                // Every click in this state is reported as Consumed, even one that hits no button;
                // in every other state it is reported as NotConsumed.
                return GarteTro.CallbackResult.Consumed;
            default:
                return GarteTro.CallbackResult.NotConsumed;
        }
    }
    #endregion

    private void Update() {
        switch (this.currentState) {
            case State.Instructions:
                highlightedButton = controllerPointer.UpdateAndGetHighlightedButton();
                break;

            case State.GameOn:
                // count down the timer
                gameTimer.Countdown(Time.deltaTime);
                // The display shows the time left after this frame's countdown.
                basketScoreDisplay.SetTime(gameTimer.TimeLeft());

                // immediate end to basket ball minigame
                if (Input.GetKey(KeyCode.Q)) {
                    // Q ends the round at once, skipping the wait for balls still in flight.
                    EndGame();
                    // Returning skips the buzzer check once the round has ended.
                    return;
                } else if (gameTimer.HasEnded) {
                    // the game has not ended completely yet
                    // where balls might still be in motion and hence still be scored
                    basketScoreDisplay.SetTime(0f);
                    // wait for balls to stop (looks better)
                    WaitForAllBallsToStop();
                }

                // final timer buzzer 
                if (!hasTriggeredFinalBuzzer && gameTimer.TimeLeft() < 4f) {
                    // The flag makes the buzzer and crowd sounds play once, on the first GameOn
                    // frame with under 4 s left; with a gameTime below 4 that is the very first
                    // frame.
                    hasTriggeredFinalBuzzer = true;
                    MasterAudio.PlaySound("BuzzeCountDown");
                    MasterAudio.PlaySound("CrowdCountDown");
                }
                break;
        }
    }
    
    private void ShowInstructions () {
        // The state is set first so Update starts tracking the highlighted button and clicks are
        // consumed.
        this.currentState = State.Instructions;
        this.instructions.Show();
        this.controllerPointer.Show();
    }

    // called by tween time or by clicking click button
    private void StartGame () {
        EvbeDex.SingletonBehavior<MinigameTracking>.Instance.LevelStarted(Minigame.Name.Basket, 0, waveManager.GetWaveNumber());
        this.currentState = State.GameOn;
        // Throwing is enabled only here and is disabled again in WaitForAllBallsToStop.
        this.throwBallController.EnableThrowing();
        MasterAudio.FireCustomEvent("playmusic", transform.position);
        hamsterAnnouncer.GameStart();
        waveManager.StartGame();
    }

    public void AddBall() {
        // Each call must be matched by one later BallDespawned, or the round waits for the 2 s
        // fallback.
        ++ballsThrown;
    }

    public void AddScore(int amount, BasketHoop.HoopType hoopType) {
        totalScore += amount;
        basketScoreDisplay.SetScore(totalScore);
        MasterAudio.PlaySound3DAtTransformAndForget("Net", transform);
        MasterAudio.PlaySound3DAtTransformAndForget("CrowdReactionsWinning", transform);
        MasterAudio.FireCustomEvent("score", transform.position);
        MasterAudio.FireCustomEvent("Hamsters", transform.position);

        // Only golden single hoops trigger the gold announcement and the PlayerScored trigger on
        // all hamster animators.
        if (hoopType == BasketHoop.HoopType.GoldenSingle) {
            hamsterAnnouncer.OnPlayerScoredGold ();
            for (int i = 0; i < this.hamsterAnimators.Length; ++i) {
                hamsterAnimators[i].SetTrigger(hamsterPlayerScoredTrigger);
            }
        }
    }

    public void AddCollectedTicket() {
        ++numberOfCollectedTickets;
    }

    public void BallDespawned() {
        ++ballsDespawned;
        // in case the player threw the last ball
        if (ballsDespawned >= ballsThrown && currentState == State.WaitForBallsToStop) {
            EndGame();
        }
    }

    private void WaitForAllBallsToStop() {
        // Setting the state first stops the GameOn branch of Update and lets BallDespawned end the
        // round.
        currentState = State.WaitForBallsToStop;
        // just to be sure that throwing is definitely disabled and that no new hoops will appear
        throwBallController.DisableThrowing();
        waveManager.DisableHoopSpawning();
        // for when the last ball was scored already
        if (ballsThrown == ballsDespawned) {
            EndGame();
        } else {
            // set up fail safe in case any ball gets stuck
            LeanTween.delayedCall(this.gameObject, 2f, ForceEndGame);
        }
    }

    private void ForceEndGame() {
        // childIndex is fixed at the start, and Destroy takes effect at the end of the frame, so
        // indices stay valid while balls are destroyed.
        for (int childIndex = transform.childCount - 1, i = 0; i <= childIndex; i++) {
            if (transform.GetChild(i).GetComponent<BasketBall>() != null) {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
        EndGame();
    }

    private void EndGame() {
        // Cancels any pending ForceEndGame so EndGame does not run a second time.
        LeanTween.cancel(gameObject);
        waveManager.HideAllHoops();
        // GameOver keeps Update idle and stops BallDespawned from ending the round again.
        currentState = State.GameOver;
        DisplayScoreboard();
        // dispatch signal so all UI can deactivate
        BasketSignals.GameFinished.Dispatch();
        // event for only FX related things
        MasterAudio.FireCustomEvent("playend", transform.position);

    }

    private void DisplayScoreboard() {
        FinalScore finalScoreData = new FinalScore();
        // The score tiers are a zero tier plus three whose thresholds and ticket bonuses come from
        // TweakData.
        finalScoreData.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = 0, bonusTickets = 0 });
        finalScoreData.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = EvbeDex.SingletonBehavior<TweakData>.Instance.BasketScoreboardTier1Treshold, bonusTickets = EvbeDex.SingletonBehavior<TweakData>.Instance.BasketScoreboardTier1TicketBonus });
        finalScoreData.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = EvbeDex.SingletonBehavior<TweakData>.Instance.BasketScoreboardTier2Treshold, bonusTickets = EvbeDex.SingletonBehavior<TweakData>.Instance.BasketScoreboardTier2TicketBonus });
        finalScoreData.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = EvbeDex.SingletonBehavior<TweakData>.Instance.BasketScoreboardTier3Treshold, bonusTickets = EvbeDex.SingletonBehavior<TweakData>.Instance.BasketScoreboardTier3TicketBonus });
        finalScoreData.TicketsCollected = numberOfCollectedTickets;
        finalScoreData.TotalScore = totalScore;
        Scoring.CalculateAndShowFinalScore(finalScoreData, Minigame.Name.Basket, 1);

        var waveNumber = waveManager.GetWaveNumber();
        var minigameTracker = EvbeDex.SingletonBehavior<MinigameTracking>.Instance;
        minigameTracker.LevelCompleted(Minigame.Name.Basket, 0, waveManager.GetWaveNumber());
        minigameTracker.GameCompleted(Minigame.Name.Basket, 0, waveNumber, finalScoreData);
    }
    #endregion
}
