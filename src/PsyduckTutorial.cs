/*
 * Shows the instruction board and waits for the player to click its start button. Show stores a
 * callback, plays the board animation and enables the collider. While the collider is enabled,
 * Update polls which UI button the pointer highlights. The click listener registered in Start
 * fires the callback only when that button's functionality is "ClickToStart". Hide animates the
 * board away and deactivates the object after hideDelay.
 */
using UnityEngine;

using EvbeDex;
using System;

public class PsyduckTutorial : SingleInstanceBehavior<PsyduckTutorial>
{
    private ControllerPointer controllerPointer;

    private Animator boardAnimator;
    private Animator tutorialBubbleAnimator;
    private Collider myCollider;

    private UIButton highlightedButton;

    private const float hideDelay = 1.6f;

    private Action onTutorialClicked;

    #region Initialize

    public override void Awake()
    {
        base.Awake();
        boardAnimator = Find.ComponentOnGameObject<Animator>(this);
        tutorialBubbleAnimator = Find.ComponentOnChild<Animator>(this, "VisualRoot/TutBubblePrefab");
        myCollider = Find.ComponentOnGameObject<Collider>(this);
        // The collider doubles as the shown flag: it gates both Update's polling and the click
        // handler.
        myCollider.enabled = false;
    }

    void Start()
    {
        controllerPointer = SingleInstanceBehavior<ControllerPointer>.Instance;

        SingleInstanceBehavior<GarteTro>.Instance.AddInputEventListener(GarteTro.Button.Click, InputPriorities.minigameInstructions, OnClickButtonPressed);
    }

    #endregion

    #region Input handling

    private GarteTro.CallbackResult OnClickButtonPressed()
    {
        if (myCollider.enabled
            && highlightedButton != null
            && highlightedButton.functionality == "ClickToStart")
        {
            // The collider is disabled right after, so a second click cannot fire the callback
            // again.
            onTutorialClicked();
            myCollider.enabled = false;
            return GarteTro.CallbackResult.Consumed;
        }

        return GarteTro.CallbackResult.NotConsumed;
    }

    void Update()
    {
        if (!myCollider.enabled)
        {
            return;
        }

        highlightedButton = controllerPointer.UpdateAndGetHighlightedButton();
    }

    #endregion

    #region Show/hide management

    public void Show(Action onTutorialClicked)
    {
        this.onTutorialClicked = onTutorialClicked;

        DarkTonic.MasterAudio.MasterAudio.PlaySound("AirWhoosh");
        gameObject.SetActive(true);
        myCollider.enabled = true;
        boardAnimator.SetBool("UIBoardShow", true);
        tutorialBubbleAnimator.SetInteger("TutorialID", 5);
    }

    internal void Hide()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("AirWhoosh");
        boardAnimator.SetBool("UIBoardShow", false);

        // Deactivation waits 1.6 s so the hide animation can play out.
        LeanTween.delayedCall(gameObject, hideDelay, delegate()
        {
            gameObject.SetActive(false);
        });
    }

    #endregion

    #region Clean-up

    public override void OnDestroy()
    {
        // Cancels any pending delayed deactivation, then removes the listener with the same
        // button, priority and method used in Start.
        LeanTween.cancel(gameObject);
        GarteTro.RemoveInputEventListener(GarteTro.Button.Click, InputPriorities.minigameInstructions, OnClickButtonPressed);

        base.OnDestroy();
    }

    #endregion
} // class PsyduckTutorial
