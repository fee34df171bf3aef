/*
 * Drives the lever-started setup as a small state machine. Pulling the lever has the avatar run
 * its pull routine against the lever targets, then shows the player-count board. Picking a count
 * starts the session on PassAndPlay and shows the attraction board, from which the App button
 * opens a quit confirmation. Click and App presses arrive through GarteTro listeners and are routed
 * by currentState, while Update refreshes highlightedButton only in the states whose boards take
 * clicks. Each board that needs pointing locks avatar movement and puts the pointer in UI mode,
 * and closing it restores both after a delay; DisplayEndOfSessionScore fills and shows a
 * scoreboard and leaves a copy standing afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class PassAndPlayWorldController : EvbeDex.SingletonBehavior<PassAndPlayWorldController>
{
    /// <summary>
    /// Idle means no board is open and neither controller button is consumed here.
    /// </summary>
    enum State { Idle, PickPlayerNumber, PickAttraction, ConfirmQuit, DisplayEndOfSessionScore }

    public GameObject menuHolder;
    /// <summary>
    /// Handed to the avatar's lever-pull coroutine.
    /// </summary>
    [SerializeField] Transform[] pullLeverTargetTransform;

    Animator leverAnim;
    PlayerAvatar playerAvatar;

    UIBoard confirmQuit;
    UIBoard pickPlayerNumber;
    UIBoard pickAttraction;
    UIBoard scoreboard;

    /// <summary>
    /// Refreshed each frame only in states that read clicks, and it keeps its last value otherwise;
    /// click handlers treat null as nothing pointed at.
    /// </summary>
    UIButton highlightedButton;
    ControllerPointer controllerPointer;

    /// <summary>
    /// Matched against UIButton.functionality to tell the board buttons apart.
    /// </summary>
    const string confirmQuitButtonString = "ConfirmQuit";
    const string refuseQuitButtonString = "RefuseQuit";
    const string cancelUIButtonString = "Cancel";

    const string doneShowingEndScoreString = "Done";

    Transform oldScoreboardOffset;
    /// <summary>
    /// Copy left standing after an end score, hidden again on the next lever pull.
    /// </summary>
    UIBoard oldScoreboard;

    UIBoard smallScoreboard;
    UIBoard mediumScoreboard;
    UIBoard largeScoreboard;

    PassAndPlay passAndPlay;

    UnlockButton unlockButton;
    GameObject availableRoot;
    GameObject unavailableRoot;

    State currentState;
    /// <summary>
    /// The delayed unlock still pending from the last closed board, cancelled when a board locks again.
    /// </summary>
    LTDescr pendingUnlock;

    /// <summary>
    /// Boards are found by child path under menuHolder, so renaming those children breaks setup;
    /// the input and progression subscriptions made here are removed in OnDestroy.
    /// </summary>
    void Start()
    {
        controllerPointer = EvbeDex.SingleInstanceBehavior<ControllerPointer>.Instance;
        
        var playerAvatarObject = GameObject.Find("PlayerAvatar");
        playerAvatar = EvbeDex.Find.ComponentOnGameObject<PlayerAvatar>(this, playerAvatarObject);

        leverAnim = EvbeDex.Find.ComponentOnChild<Animator>(this, "AvailableRoot/Lever/LeverPivot");
        confirmQuit = EvbeDex.Find.ComponentOnChild<UIBoard>(this, menuHolder, "PassAndPlayConfirmQuit");
        pickPlayerNumber = EvbeDex.Find.ComponentOnChild<UIBoard>(this, menuHolder, "PlayerNumberPick");
        pickAttraction = EvbeDex.Find.ComponentOnChild<UIBoard>(this, menuHolder, "SelectAttractionOffset/SelectAttraction");
        oldScoreboardOffset = EvbeDex.Find.ComponentOnChild<Transform>(this, menuHolder, "PassAndPlayOldScoreboardOffset");

        smallScoreboard = EvbeDex.Find.ComponentOnChild<UIBoard>(this, menuHolder, "PassAndPlayScoreboards/PassAndPlayScoreBoardSmall");
        mediumScoreboard = EvbeDex.Find.ComponentOnChild<UIBoard>(this, menuHolder, "PassAndPlayScoreboards/PassAndPlayScoreBoardMedium");
        largeScoreboard = EvbeDex.Find.ComponentOnChild<UIBoard>(this, menuHolder, "PassAndPlayScoreboards/PassAndPlayScoreBoardLarge");

        unlockButton = EvbeDex.Find.ComponentOnChild<UnlockButton>(this, "UnavailableRoot/UnlockButton");

        passAndPlay = EvbeDex.SingletonBehavior<PassAndPlay>.Instance;

        EvbeDex.SingleInstanceBehavior<GarteTro>.Instance.AddInputEventListener(GarteTro.Button.App, InputPriorities.worldPassAndPlayBack, OnAppButtonPressed);
        EvbeDex.SingleInstanceBehavior<GarteTro>.Instance.AddInputEventListener(GarteTro.Button.Click, InputPriorities.worldPassAndPlay, OnClickButtonPressed);

        availableRoot = EvbeDex.Find.ChildByName(this, "AvailableRoot");
        unavailableRoot = EvbeDex.Find.ChildByName(this, "UnavailableRoot");

        currentState = State.Idle;

        Signals.PlayerProgressStateUpdated.Dispatched += OnPlayerProgressUpdate;
        UpdateLockStatus();
    }

    void Update()
    {
        switch (currentState)
        {
            case State.Idle:
                return;
            case State.PickPlayerNumber:
                UpdateHighlightedButton();
                return;
            // No highlight refresh here, because clicks are not handled in PickAttraction.
            case State.PickAttraction:
                return;
            case State.ConfirmQuit:
                UpdateHighlightedButton();
                return;
            case State.DisplayEndOfSessionScore:
                UpdateHighlightedButton();
                return;
        }
    }

    void OnPlayerProgressUpdate(int state)
    {
        UpdateLockStatus();
    }

    /// <summary>
    /// False while any pointer-locked board is open, and true in Idle and PickAttraction.
    /// </summary>
    public bool IsAvatarTutorialAllowed()
    {
        switch (currentState)
        {
            case State.PickPlayerNumber:
            case State.ConfirmQuit:
            case State.DisplayEndOfSessionScore:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Exactly one root is active: AvailableRoot, which holds the lever, when progression allows
    /// the mode, and UnavailableRoot with its unlock button otherwise.
    /// </summary>
    void UpdateLockStatus()
    {
        var progression = EvbeDex.SingletonBehavior<Progression>.Instance;

        var unlockButtonAvailable = progression.IsPassAndPlayUnlockButtonAvailable();
        unlockButton.RefreshVisuals(unlockButtonAvailable);

        var allowPassAndPlay = progression.IsPassAndPlayAllowed();

        availableRoot.SetActive(allowPassAndPlay);
        unavailableRoot.SetActive(!allowPassAndPlay);
    }

    void UpdateHighlightedButton()
    {
        highlightedButton = controllerPointer.UpdateAndGetHighlightedButton();
    }

    public void BeginPullingLever()
    {
        // StartLeverAnimation and OnLeverPulled go to the avatar's coroutine as callbacks, and
        // that coroutine decides when each runs.
        StartCoroutine(playerAvatar.PullLever(pullLeverTargetTransform, StartLeverAnimation, OnLeverPulled));

        if (oldScoreboard != null)
        {
            oldScoreboard.Hide();
        }
    }

	public void StartLeverAnimation()
	{
        ZangiefTracking.SendPassAndPlayEvents("rg_passandplay_initiate");
        leverAnim.SetTrigger("PassPlayOn");
        MasterAudio.PlaySound3DAtTransform("Lever", transform);
        MasterAudio.PlaySound3DAtTransformAndForget("Chimes", transform, 1.0f, null, 0.5f);
	}

    public void OnLeverPulled()
    {
        pickPlayerNumber.Show();
        ShowControllerLockAvatar();

        // From here Update tracks the highlighted button and clicks are consumed.
        currentState = State.PickPlayerNumber;
    }

    public void ResetLeverToPullable()
    {
        leverAnim.SetTrigger("PassPlayOff");
    }

    /// <summary>
    /// Idle and PickAttraction return NotConsumed without acting.
    /// </summary>
    public GarteTro.CallbackResult OnClickButtonPressed()
    {
        switch (currentState)
        {
            case State.PickPlayerNumber:
                OnPickPlayerClick();
                return GarteTro.CallbackResult.Consumed;
            case State.ConfirmQuit:
                OnConfirmQuitClick();
                return GarteTro.CallbackResult.Consumed;
            case State.DisplayEndOfSessionScore:
                OnDisplayEndScoreClick();
                return GarteTro.CallbackResult.Consumed;
            default:
                break;
        }

        return GarteTro.CallbackResult.NotConsumed;
    }

    /// <summary>
    /// Confirm runs the full quit. Refuse returns to PickAttraction, whose board stays visible
    /// because it was never hidden. In both cases the confirm board closes and movement returns
    /// after a delay; a click on any other button leaves the board open.
    /// </summary>
    void OnConfirmQuitClick()
    {
        if (highlightedButton != null)
        {
            if (highlightedButton.functionality == confirmQuitButtonString)
            {
                OnConfirmQuit();
            }
            else if (highlightedButton.functionality == refuseQuitButtonString)
            {
                currentState = State.PickAttraction;
                MasterAudio.PlaySound3DAtTransformAndForget("UiSoundHoover", transform);
            }
            else
            {
                return;
            }

            HideControllerUnlockAvatar();
            confirmQuit.Hide();
        }
    }

    void OnPickPlayerClick()
    {
        if (highlightedButton != null)
        {
            if (highlightedButton.functionality == cancelUIButtonString)
            {
                OnPickPlayerAppPressed();
            }
            else
            {
                // Every button on this board other than Cancel must hold a whole number as
                // functionality, since int.Parse throws on anything else; a button holding "3"
                // starts a three-player session.
                var amountOfPlayers = int.Parse(highlightedButton.functionality);
                passAndPlay.StartPassAndPlayMode(amountOfPlayers);

                currentState = State.PickAttraction;
                WorldSignals.PassAndPlayPickAttraction.Dispatch();
                pickAttraction.Show();
                MasterAudio.PlaySound3DAtTransformAndForget("UiSoundHoover", transform);
            }

            HideControllerUnlockAvatar();
            pickPlayerNumber.Hide();
        }
    }

    void OnDisplayEndScoreClick()
    {
        if (highlightedButton != null && highlightedButton.functionality == doneShowingEndScoreString)
        {
            OnExitEndScore();
        }
    }

    void OnExitEndScore()
    {
        scoreboard.Hide();
        // The copy is made 0.3 s after Hide on the live board, and oldScoreboard is set only when
        // that delayed call runs.
        LeanTween.delayedCall(gameObject, 0.3f, ShowCopyOfScoreboard);

        currentState = State.Idle;
        HideControllerUnlockAvatar();
        MasterAudio.PlaySound3DAtTransformAndForget("UiSoundHoover", transform);
    }

    /// <summary>
    /// Clones the board the last end score used and parents it under oldScoreboardOffset. Its
    /// UIButtonCheck child is deactivated, so the copy offers no button.
    /// </summary>
    void ShowCopyOfScoreboard()
    {
        var scoreboardObject = Instantiate(scoreboard.gameObject);
        scoreboardObject.transform.parent = oldScoreboardOffset;
        scoreboardObject.transform.localPosition = Vector3.zero;
        scoreboardObject.transform.localScale = Vector3.one;

        var board = EvbeDex.Find.ComponentOnGameObject<UIBoard>(this, scoreboardObject);

        var buttonToDisable = EvbeDex.Find.ChildByName(this, scoreboardObject, "UIButtonCheck");
        buttonToDisable.SetActive(false);

        board.Show();

        oldScoreboard = board;
    }

    /// <summary>
    /// Returns Consumed in every menu state, but only PickAttraction acts on the press, by opening
    /// the quit confirmation.
    /// </summary>
    public GarteTro.CallbackResult OnAppButtonPressed()
    {
        switch (currentState)
        {
            case State.PickPlayerNumber:
                return GarteTro.CallbackResult.Consumed;
            case State.PickAttraction:
                OnPickAttractionAppPressed();
                return GarteTro.CallbackResult.Consumed;
            case State.ConfirmQuit:
                return GarteTro.CallbackResult.Consumed;
            case State.DisplayEndOfSessionScore:
                return GarteTro.CallbackResult.Consumed;
            default:
                break;
        }

        return GarteTro.CallbackResult.NotConsumed;
    }

    /// <summary>
    /// Reached only from the Cancel button on the player-count board. No session has started yet,
    /// so only the lever and the state are reset.
    /// </summary>
    void OnPickPlayerAppPressed()
    {
        ResetLeverToPullable();
        currentState = State.Idle;
        MasterAudio.PlaySound3DAtTransformAndForget("ButtonClick", transform);
        ZangiefTracking.SendPassAndPlayEvents("rg_passandplay_quit", "select_no_players");
	}

    void OnPickAttractionAppPressed()
    {
        currentState = State.ConfirmQuit;
        confirmQuit.Show();
        ShowControllerLockAvatar();
    }

    /// <summary>
    /// Cancels the session that was started when a player count was picked.
    /// </summary>
    void OnConfirmQuit()
    {
        ResetLeverToPullable();
        passAndPlay.CancelPassAndPlay();
        ZangiefTracking.SendPassAndPlayEvents("rg_passandplay_quit", "pick_attraction", passAndPlay.GetAmountOfPlayers());
        
        WorldSignals.PassAndPlayCancelPickAttraction.Dispatch();
        pickAttraction.Hide();
        currentState = State.Idle;
        MasterAudio.PlaySound3DAtTransformAndForget("ButtonClick", transform);
    }

    /// <summary>
    /// Pairs with HideControllerUnlockAvatar: the pointer enters UI mode and the avatar stops
    /// moving while a board needs pointing.
    /// </summary>
    void ShowControllerLockAvatar()
    {
        if (pendingUnlock != null)
        {
            LeanTween.cancel(pendingUnlock.id);
        }
        EvbeDex.SingleInstanceBehavior<ControllerPointer>.Instance.ChangeState(ControllerPointer.ControllerState.UI);
        playerAvatar.DisablePlayerAvatarMovement();
    }

    void HideControllerUnlockAvatar()
    {
        // Runs 0.5 s later on a LeanTween tied to this gameObject, so the cancel in OnDestroy
        // drops it if the object is destroyed first.
        pendingUnlock = LeanTween.delayedCall(gameObject, 0.5f, ()=>
            {
                playerAvatar.EnablePlayerAvatarMovement();
                EvbeDex.SingleInstanceBehavior<ControllerPointer>.Instance.ChangeState(ControllerPointer.ControllerState.World);
            });
    }

    public override void OnDestroy()
    {
        GarteTro.RemoveInputEventListener(GarteTro.Button.App, InputPriorities.worldPassAndPlayBack, OnAppButtonPressed);
        GarteTro.RemoveInputEventListener(GarteTro.Button.Click, InputPriorities.worldPassAndPlay, OnClickButtonPressed);
        Signals.PlayerProgressStateUpdated.Dispatched -= OnPlayerProgressUpdate;
        LeanTween.cancel(gameObject);
        base.OnDestroy();
    }

    /// <summary>
    /// Scores arrive in player order, so index 0 is player 1.
    /// </summary>
    public void DisplayEndOfSessionScore(FinalScore[] playerScores)
    {
        currentState = State.DisplayEndOfSessionScore;
        ShowControllerLockAvatar();

        // Two players use the small board and 3 or 4 use the medium one. Any other count,
        // including 0, 1 or more than 6, uses the large board.
        switch (playerScores.Length)
        {
            case 2:
                scoreboard = smallScoreboard;
                break;
            case 3:
            case 4:
                scoreboard = mediumScoreboard;
                break;
            case 5:
            case 6:
            default:
                scoreboard = largeScoreboard;
                break;
        }

        // Dictionary.Add throws if two scores compare equal as keys. The value stored is the
        // player's seat number.
        Dictionary<FinalScore, int> listOfPositions = new Dictionary<FinalScore, int>();
        for (int i = 0; i < playerScores.Length; i++)
        {
            listOfPositions.Add(playerScores[i], i + 1);
        }

        List<FinalScore> sorted = new List<FinalScore>(listOfPositions.Keys);
        // Orders by FinalScore's own comparison.
        sorted.Sort();

        // Row i+1 gets the seat number and total of the i-th sorted score. For example, if [A, B,
        // C] sorts to [C, A, B], Row1 shows 3, Row2 shows 1 and Row3 shows 2, each beside that
        // player's total. The board needs Canvas/RowN and Canvas/PlayerNScore children for every N
        // up to the count.
        for (int i = 0; i < sorted.Count; i++)
        {
            var positionText = EvbeDex.Find.ComponentOnChild<Text>(this, scoreboard.gameObject, "Canvas/Row" + (i + 1));
            var scoreText = EvbeDex.Find.ComponentOnChild<Text>(this, scoreboard.gameObject, "Canvas/Player" + (i + 1) + "Score");

            positionText.text = listOfPositions[sorted[i]].ToString();
            scoreText.text = sorted[i].TotalScore.ToString();
        }

        scoreboard.Show();
    }
}
