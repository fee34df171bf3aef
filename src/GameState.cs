/*
 * Drives one race session as a state machine: additively load an empty scene, let a track be
 * selected, load that track's scene, spin the old and new tilt roots past each other, show
 * instructions, run the countdown and race, then build and show the scoreboard. Update polls the
 * pending async scene load in the Setup and LoadTrack states; other transitions happen through
 * SelectTrack and through input, tween, countdown and lap-limit callbacks. currentTiltRoot and
 * lastTiltRoot hold the newest and previous track roots so the spin can animate both, and the
 * previous scene is unloaded once the spin ends. In pass-and-play mode the track comes from
 * PassAndPlay, challenge preparation is skipped and the challenge index is fixed.
 */
using UnityEngine;
using System.Collections;
using EvbeDex;
using DarkTonic.MasterAudio;
using UnityEngine.SceneManagement;
using System;

public class GameState : SingleInstanceBehavior<GameState>
{
    [SerializeField]
    private TiltCarAssembler carPrefab;
    [SerializeField]
    private GameObject carShadowPrefab;
    [SerializeField]
    private float delayOnTrackDone = 1.4f;
    [SerializeField]
    private Sprite scoreboardBannerWin;
    [SerializeField]
    private string winSoundGroup;
    [SerializeField]
    private Sprite scoreboardBannerLose;
    [SerializeField]
    private string loseSoundGroup;

    const string sceneNameOfEmptyTrack = "PidgeyEmpty";
    private GameObject menu;

    private PassAndPlay passAndPlay;
    private RaceTrackInfo raceTrackInfo;
    private GameStateVisualiser gameStateVisualiser;
    private Laplimit lapLimit;
    private CarBall carBall;
    private TiltCarAssembler carRoot;
    private GameObject carShadow;
    private TiltWorld currentTiltRoot;
    private TiltWorld lastTiltRoot;
    private UIBoard instructions;
    private PickupSpawner pickupSpawner;
    private ParticlePool racingParticlePool;
    private TiltEdgeBetweenTracks edgeBetweenTracks;

    private State currentState;
    private float lastRaceTime = 0.0f;
    private float totalTimeForTrack = 0.0f;

    private AsyncOperation loadSceneOperation;
    private string loadedTrackName;
    private string previousLoadedTrackName;
    private int trackIndex;
    private int challengeIndex;
    private int lapCount;
    /// <summary>
    /// Challenge index that SelectTrack writes over whatever was passed in whenever pass-and-play
    /// is active.
    /// </summary>
    private const int challengeIndexOnPassAndPlay = 2000;
    private const int challengeIndexOnboarding = 1000;
    /// <summary>
    /// Read from the replay controller at game end. A negative value counts as a win, and zero or
    /// above counts as a loss.
    /// </summary>
    private int checkpointWinDelta;
    private bool playerWonChallenge;
    private FinalScore finalScore;
    /// <summary>
    /// Holds the physics timestep found at Awake so OnDestroy can put it back.
    /// </summary>
    private float previousFixedDeltaTime;
    private Transform startingTransform;

    private const float transitionDuration = 2.0f;

    public int currentTrackIndex { get { return trackIndex; } }

    public enum State
    {
        Setup,
        TrackSelection,
        LoadTrack,
        SpinUpTrack,
        Instructions,
        Countdown,
        Running,
        TrackDone,
        GameOver,
    }

    public override void Awake()
    {
        base.Awake();

        // Sets the global fixed timestep to 0.01 s (100 physics steps per second) for as long as
        // this object lives.
        previousFixedDeltaTime = Time.fixedDeltaTime;
        Time.fixedDeltaTime   = 0.01f;
    }

    public override void OnDestroy()
    {
        // Unhooks the delegates added in Start, so MinigameUI and GarteTro no longer call into
        // this destroyed object.
        MinigameUI minigameUI = MinigameUI.GetInstance();
        if (minigameUI != null)
        {
            minigameUI.isBackButtonEnabled -= IsBackButtonEnabled;
        }

        GarteTro.RemoveInputEventListener(GarteTro.Button.Click, InputPriorities.minigameInstructions, OnClickButtonPressed);

        Time.fixedDeltaTime = previousFixedDeltaTime;
        // Cancels pending tweens and delayed calls tied to this object, such as the EndGame delay
        // and the pass-and-play load delay, so they can't run after destruction.
        LeanTween.cancel(gameObject);

        base.OnDestroy();
    }

    private void Start()
    {
        passAndPlay = PassAndPlay.Instance;
        menu = Find.ChildByName(this, "Menu");

        // When pass-and-play already carries a level, the track menu is hidden because LeaveSetup
        // will pick that track itself.
        if (passAndPlay.PassAndPlayModeActive && passAndPlay.CurrentGameLevel !=null)
        {
			menu.SetActive (false);
            ControllerPointer.Instance.Hide();
        }

        MinigameUI.Instance.isBackButtonEnabled += IsBackButtonEnabled;
        GarteTro.Instance.AddInputEventListener(GarteTro.Button.Click, InputPriorities.minigameInstructions, OnClickButtonPressed);
        gameStateVisualiser = null;
        GameObject instructionsGameObject = GameObject.Find("Instructions");
        instructions = Find.ComponentOnGameObject<UIBoard>(this, instructionsGameObject);
        pickupSpawner = Find.ComponentOnGameObject<PickupSpawner>(this);
        edgeBetweenTracks = Find.ComponentOnChild<TiltEdgeBetweenTracks>(this, "EdgeBetweenTracks");
        lapLimit = Find.ComponentOnChild<Laplimit>(this, "Laps");
        loadSceneOperation = null;
        loadedTrackName = null;
        previousLoadedTrackName = null;
        finalScore = new FinalScore();

        PidgeySignals.GameStart.Dispatch();

        // currentState still holds its default, Setup, so Update polls this load and calls
        // LeaveSetup when it finishes.
        GotoSetup();
    }

    private void Update()
    {
        switch (currentState)
        {
            case State.Setup:
                if (loadSceneOperation !=null && loadSceneOperation.isDone)
                {
                    LeaveSetup();
                }
                break;

            case State.LoadTrack:
                // loadSceneOperation is null between GotoLoadTrack and LoadTrack, for example
                // while waiting for pass-and-play readiness, so polling stays idle until the load
                // actually starts.
                if (loadSceneOperation != null && loadSceneOperation.isDone)
                {
                    LevelTrackLoaded();
                }
                break;

            case State.GameOver:
            default:
                break;
        }
    }

    #region states

    private bool IsBackButtonEnabled()
    {
        return true;
    }

    private void GotoSetup()
    {
        // The empty scene is recorded as the loaded track. LeaveSetup then finds its Tiltroot, and
        // the first track load treats it as the previous scene to unload.
        loadedTrackName = sceneNameOfEmptyTrack;
        loadSceneOperation = SceneManager.LoadSceneAsync(loadedTrackName, LoadSceneMode.Additive);
    }

    private void LeaveSetup()
    {
        SetLoadedTrackAsCurrentTiltRoot();
        
        currentState = State.TrackSelection;

        // Pass-and-play with a stored level jumps straight to that track. Otherwise the state
        // waits in TrackSelection for an outside SelectTrack call, with quit confirmation off.
        if (passAndPlay.PassAndPlayModeActive && passAndPlay.CurrentGameLevel!=null)
        {
            SelectTrack((int)passAndPlay.CurrentGameLevel, challengeIndexOnPassAndPlay);
        }
        else
        {
            MinigameUI.Instance.useConfirmQuit = false;
        }
    }

    private void SetLoadedTrackAsCurrentTiltRoot()
    {
        // Searches the just-loaded scene for an active root object named exactly Tiltroot. The
        // root that was current moves into lastTiltRoot so the spin transition can animate both.
        Scene currentLoadedScene = SceneManager.GetSceneByName(loadedTrackName);
        GameObject[] rootObjects = currentLoadedScene.GetRootGameObjects();

        foreach (GameObject obj in rootObjects)
        {
            if (obj.activeSelf && obj.name == "Tiltroot")
            {
                lastTiltRoot = currentTiltRoot;
                currentTiltRoot = Find.ComponentOnGameObject<TiltWorld>(this, obj);
            }
        }
    }

    public void SelectTrack(int trackIndex, int challengeIndex)
    {
        // Calls made outside TrackSelection are ignored, so a repeated selection during loading
        // does nothing.
        if (currentState == State.TrackSelection)
        {
            if (menu.activeSelf)
            {
				Find.ComponentOnGameObject<HierarchicalMenu>(this, menu).HideAndDeactivate();
                ControllerPointer.Instance.Hide();
            }

            MinigameUI.Instance.useConfirmQuit = true;
            this.trackIndex = trackIndex;
            this.challengeIndex = challengeIndex;
            MinigameTracking.Instance.GameStarted(Minigame.Name.Pidgey, trackIndex);

            // In pass-and-play the chosen track is stored back into PassAndPlay, and the given
            // challenge index is replaced with the fixed pass-and-play one.
            if (passAndPlay.PassAndPlayModeActive)
            {
                passAndPlay.CurrentGameLevel = trackIndex;
                this.challengeIndex = challengeIndexOnPassAndPlay;
            }

            GotoLoadTrack();
        }
    }

    private void GotoLoadTrack()
    {
        currentState = State.LoadTrack;
        loadSceneOperation = null;

        // The current name becomes the previous one so UnloadSceneCoroutine can drop it after the
        // spin. The new name pads the index to two digits, so trackIndex 3 gives
        // PidgeyRaceTrack03.
        previousLoadedTrackName = loadedTrackName;
        loadedTrackName = "PidgeyRaceTrack" + trackIndex.ToString("D2");

        Debug.LogFormat("Loading track {0}", loadedTrackName);

        // In pass-and-play the load starts 0.8 s later and only once the player is ready.
        // loadSceneOperation stays null meanwhile, so Update keeps waiting.
        if (passAndPlay.PassAndPlayModeActive)
        {
            LeanTween.delayedCall(gameObject, 0.8f, () =>
            {
                passAndPlay.AwaitPlayerReady(LoadTrack);
            });
        }
        else
        {
            LoadTrack();
        }
    }

    private void LoadTrack()
    {
        loadSceneOperation = SceneManager.LoadSceneAsync(loadedTrackName, LoadSceneMode.Additive);
    }

    private void LevelTrackLoaded()
    {
        // The spawn point is looked up as a child named PlayerSpawnPoint under the new track's
        // root.
        SetLoadedTrackAsCurrentTiltRoot();
        GameObject newTiltRoot = currentTiltRoot.gameObject;
        startingTransform       = Find.ChildTransformByName(this, newTiltRoot.transform, "PlayerSpawnPoint");

        GotoSpinUpTrack();
    }

    private void GotoSpinUpTrack()
    {
        currentState = State.SpinUpTrack;

        SpawnCar();

        MasterAudio.PlaySound3DAndForget("PidgeyTrackLoad");
        TCInput.Instance.SetWorldTiltActive(true);

        // The old and new roots animate together, and the flow continues in OnTrackSpinUpComplete
        // when the tween ends.
        SpinUpNextTrack(lastTiltRoot, currentTiltRoot).setOnComplete(OnTrackSpinUpComplete);
    }

    private void SpawnCar()
    {
        carRoot = Instantiate(carPrefab);
        InventoryCatalogue.ItemID equipedCar = Inventory.Instance.GetEquippedItem(ItemCategory.PidgeyCar);
        PidgeyCarDefinition pidgeyCarDef = SingleInstanceBehavior<PidgeyCarList>.Instance.GetCarDefinition(equipedCar);
        carRoot.SpawnFromDefinition(pidgeyCarDef, carShadowPrefab);
        carBall = Find.ComponentInChildren<CarBall>(this, carRoot.gameObject);

        // The traveller reports in-order checkpoints to OnPlayerCheckpoint, which forwards them to
        // the track's replay controller.
        CheckpointTraveller checkpointTraveller = carRoot.GetComponentInChildren<CheckpointTraveller>();
        checkpointTraveller.SetOnNextCheckpoint(OnPlayerCheckpoint);

        Transform carRootTransform = carRoot.transform;
        carRootTransform.position = startingTransform.position;
        carRootTransform.rotation = startingTransform.rotation;

        // Zeroing the local position puts the ball at its current parent's origin. Assigning
        // transform.parent keeps that world position, and moving the ball out from under carRoot
        // lets it outlive the Destroy below.
        carBall.transform.localPosition = Vector3.zero;
        carBall.transform.parent = startingTransform;

        //we're destroying carroot because it's easy to handle the different shadow from there, the ball is alreay spawned
        Destroy(carRoot.gameObject);
    }

    private void OnPlayerCheckpoint(Checkpoint cp)
    {
        // raceTrackInfo stays null until the first track's spin finishes. Without a replay
        // controller, checkpoints are simply dropped.
        if (raceTrackInfo != null && raceTrackInfo.replayController)
        {
            raceTrackInfo.replayController.PlayerCheckpoint(cp);
        }
    }

    private LTDescr SpinUpNextTrack(TiltWorld currentTiltRoot, TiltWorld loadedTiltRoot)
    {
        return LeanTween.value(gameObject, (t) =>
        {
            // At t=0 the new track sits at 180 degrees and the old one at 0; at t=1 they are at 0
            // and -180. Both turn half a revolution together, so t=0.5 gives 90 and -90.
            float newRot = Mathf.Lerp(180.0f, 0.0f, t);
            float oldRot = Mathf.Lerp(0.0f, -180.0f, t);
            currentTiltRoot.rotationOffset = oldRot;
            loadedTiltRoot.rotationOffset = newRot;

            // The edge between tracks follows the old root on even track indices and the new root
            // on odd ones.
            if(trackIndex%2 == 0)
            {
                edgeBetweenTracks.rotationOffset = oldRot;
            }
            else
            {
                edgeBetweenTracks.rotationOffset = newRot;
            }

        }, 0.0f, 1.0f, transitionDuration)
        .setEase(LeanTweenType.easeInOutQuad);
    }

    private void OnTrackSpinUpComplete()
    {
        raceTrackInfo = currentTiltRoot.gameObject.GetComponent<RaceTrackInfo>();

        // Single-player loads the selected challenge replay into the track's replay controller
        // now; pass-and-play skips this.
        if (!passAndPlay.PassAndPlayModeActive)
        {
            PrepareChallenge();
        }

        // The previous scene is unloaded a frame later. The ball is placed on the track at the
        // spawn point before the instructions show.
        StartCoroutine(UnloadSceneCoroutine());
        carBall.PlayOnTrack(startingTransform);
        GotoInstructions();
    }

    public void PrepareChallenge()
    {
        // A track without a replay controller gets no challenge set up.
        if (raceTrackInfo && raceTrackInfo.replayController)
        {
            TiltCarReplay challenge = raceTrackInfo.trackChallenges.GetChallenge(challengeIndex);
            PidgeyChallengeSettings challengeSettings = raceTrackInfo.trackChallenges.getChallengeSettings(challengeIndex);
            raceTrackInfo.replayController.SetReplay(challenge, challengeSettings);
            raceTrackInfo.replayController.ResetToBeginning();
        }
    }

    private void GotoInstructions()
    {
        currentState = State.Instructions;

        // Without an Instructions board the flow goes straight on to the countdown. Otherwise a
        // Click in the Instructions state leaves them through OnClickButtonPressed.
        if (instructions)
        {
            instructions.Show();
        }
        else 
        {
            this.LeaveInstructions();
        }
    }

    private GarteTro.CallbackResult OnClickButtonPressed()
    {
        // Click input is consumed only while instructions are showing, so other listeners still
        // receive it in other states.
        if (this.currentState == State.Instructions)
        {
            this.LeaveInstructions();
            return GarteTro.CallbackResult.Consumed;
        }
        return GarteTro.CallbackResult.NotConsumed;
    }

    private void LeaveInstructions()
    {
        if (instructions)
        {
            instructions.Hide();
        }

        // This signal makes CheckpointTraveller, Laplimit and PickupSpawner collect the track's
        // checkpoints and pickups, so it has to fire after the new scene is loaded.
        PidgeySignals.TrackSetupComplete.Dispatch();
        this.GotoCountdownState();
    }
    #endregion
    private IEnumerator UnloadSceneCoroutine()
    {
        // Nothing is unloaded when no previous name is recorded. Otherwise the coroutine waits one
        // frame and then starts an async unload of the previous scene.
        if (!string.IsNullOrEmpty(previousLoadedTrackName))
        {
            yield return null;
            SceneManager.UnloadSceneAsync(previousLoadedTrackName);
        }
    }

    #region states

    private void GotoCountdownState()
    {
        currentState = State.Countdown;

        if (gameStateVisualiser)
        {
            gameStateVisualiser.Hide();
        }

        MasterAudio.FireCustomEvent("Start", transform.position);

        // The countdown calls GotoRacingState when it ends.
        raceTrackInfo.countdownTrackStarter.StartCountdown(GotoRacingState);
    }

    private void GotoRacingState()
    {
        currentState = State.Running;

        // Laps are numbered from 1, so the first refresh hides indicator 0 and shows indicator 1.
        lapCount = 1;
        RefreshLapIndicator();
        // Laplimit calls GotoTrackDoneState after the final lap and OnLapDone after each earlier
        // one.
        lapLimit.StartLaplimit(GotoTrackDoneState, OnLapDone);

        if (raceTrackInfo && raceTrackInfo.replayController)
        {
            raceTrackInfo.replayController.Play(lapLimit.GetTotalNumberOfLaps());
        }

        // Track indices above 2 use the other playlist.
        bool isDLCTrack = trackIndex > 2;
        string playlist = isDLCTrack ? "RcCarDlc" : "RcCar";
        MasterAudio.StartPlaylist(playlist);

        MasterAudio.FireCustomEvent("StartRace", transform.position);
    }

    private void GotoTrackDoneState()
    {
        if (lapLimit)
        {
            lapLimit.Stop();
        }

        if (raceTrackInfo.winObject != null)
        {
            raceTrackInfo.winObject.SetActive(true);
        }

        carBall.SlowdownOnTrackFinished(null);

        currentState = State.TrackDone;

        PidgeySignals.RaceTrackFinished.Dispatch();

        if (gameStateVisualiser)
        {
            gameStateVisualiser.ShowRestart();
        }

        MasterAudio.PlaySound("WinningRace");
        MasterAudio.FireCustomEvent("Score", transform.position);

        // The total is rounded to hundredths before scoring, so 63.456 becomes 63.46.
        totalTimeForTrack = RoundTime(lapLimit.GetTotalTime());

        // EndGame runs after delayOnTrackDone seconds. The call is tied to this object, so
        // OnDestroy cancels it.
        LeanTween.delayedCall(gameObject, delayOnTrackDone, () =>
        {
            EndGame();
        });
    }

    private void EndGame()
    {
        if (passAndPlay.PassAndPlayModeActive)
        {
            EndGameMultiplayer();
        }
        else
        {
            EndGameSinglePlayer();
        }

        carBall.RestOnTrack();
        GotoGameOver();
    }

    private void EndGameSinglePlayer()
    {
        var replayController = raceTrackInfo.replayController;

        checkpointWinDelta = replayController.GetCheckpointWinDelta().Value;

        // A negative delta counts as beating the challenge, and only a win marks the challenge
        // complete in the tracker.
        if (checkpointWinDelta >= 0)
        {
            playerWonChallenge            = false;
            finalScore.banner             = scoreboardBannerLose;
            finalScore.bannerTextStringID = "TipNTilt/Score1";
            finalScore.bannerSoundGroup   = loseSoundGroup;

            // Only the losing path sets SkipBonusBarAnimation.
            finalScore.SkipBonusBarAnimation = true;
        }
        else
        {
            playerWonChallenge            = true;
            finalScore.banner             = scoreboardBannerWin;
            finalScore.bannerTextStringID = "TipNTilt/Score0";
            finalScore.bannerSoundGroup   = winSoundGroup;

            PidgeyChallengeTracker.Instance.SetChallengeComplete(trackIndex, challengeIndex);
        }
    }

    private void EndGameMultiplayer()
    {
        // Pass-and-play always shows the win banner with its own text ID and leaves
        // playerWonChallenge unchanged.
        finalScore.banner = scoreboardBannerWin;
        finalScore.bannerTextStringID = "TipNTilt/Score2";
        finalScore.bannerSoundGroup = winSoundGroup;
    }

    private void ShowScoreboard()
    {
        finalScore.TicketsCollected = pickupSpawner.GetNumberOfCollectedTickets();
        finalScore.TotalScore = totalTimeForTrack;
        // Race times are scored lower-is-better.
        finalScore.compareScores = FinalScore.CompareSmallerIsBetter;

        // Bonus tiers are added only for a win or in pass-and-play. Their thresholds come per
        // track from TweakData, indexed by trackIndex.
        if (playerWonChallenge || passAndPlay.PassAndPlayModeActive)
        {
            finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = 666, bonusTickets = 0 });
            finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = TweakData.Instance.pidgeyTracksBonusTiers[trackIndex].PidgeyScoreboardTier1Treshold, bonusTickets = TweakData.Instance.PidgeyScoreboardTier1TicketBonus });
            finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = TweakData.Instance.pidgeyTracksBonusTiers[trackIndex].PidgeyScoreboardTier2Treshold, bonusTickets = TweakData.Instance.PidgeyScoreboardTier2TicketBonus });
            finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = TweakData.Instance.pidgeyTracksBonusTiers[trackIndex].PidgeyScoreboardTier3Treshold, bonusTickets = TweakData.Instance.PidgeyScoreboardTier3TicketBonus });
        }

        Scoreboard scoreboard = Scoreboard.Instance;
        // The scoreboard shows the total through GetTimeAsString instead of as a raw number.
        scoreboard.formatTotalScore = GetTimeAsString;

        Scoring.CalculateAndShowFinalScore(finalScore, Minigame.Name.Pidgey, trackIndex);
    }

    private void QuitWithoutScoreboard()
    {
        Universe.ShowWorld();
    }

    private void GotoGameOver()
    {
        currentState = State.GameOver;
        ShowScoreboard();

        var challengeIndexOrDefault = challengeIndex;

        MinigameTracking.Instance.GameCompleted(Minigame.Name.Pidgey, trackIndex,
                                                sublevel: challengeIndexOrDefault,
                                                score: finalScore,
                                                playerWon: playerWonChallenge,
                                                winDelta: checkpointWinDelta);

        // Signal logic goes after metrics (we need to have the win condition before resetting flags)
        PidgeySignals.GameFinished.Dispatch();
    }
    #endregion

    private void OnLapDone()
    {
        lapCount++;
        RefreshLapIndicator();
    }

    private void RefreshLapIndicator()
    {
        // Hides the previous lap's indicator and shows the current one if the array reaches that
        // far. Moving to lap 3 hides index 2 and shows index 3, while a lap count equal to the
        // array length only hides.
        int newLapCount = lapCount;
        int prevIndex = newLapCount - 1;
        if (prevIndex >= 0)
        {
            raceTrackInfo.lapIndicator[prevIndex].SetActive(false);
        }

        if (newLapCount < raceTrackInfo.lapIndicator.Length)
        {
            raceTrackInfo.lapIndicator[newLapCount].SetActive(true);
        }
    }

    private static string GetTimeAsString(float seconds)
    {
        // Formats as minutes:seconds.hundredths, so 83.456 s gives 01:23.45 because 456
        // milliseconds become 45. Minutes wrap past 59 because TimeSpan.Minutes excludes hours.
        TimeSpan time = TimeSpan.FromSeconds(seconds);

        return String.Format("{0:00}:{1:00}.{2:00}", time.Minutes, time.Seconds, time.Milliseconds/10);
    }

    private static float RoundTime(float time)
    {
        // Rounds to two decimals, so 12.347 becomes 1234.7, rounds to 1235, and ends as 12.35.
        return Mathf.Round(time * 100.0f) / 100.0f;
    }

}
