/*
 * Singleton credits panel whose own enabled flag acts as its shown state. Display enables it,
 * starts the Show animation and stores a cancel callback; CreditsHide clears the animation flag
 * and disables it. While enabled, Update highlights the pointed-at button, falling back to the
 * close button. It calls the callback on the App button, or on a click while a button with
 * functionality "Close" is highlighted. The minigame back button reports itself disabled while the
 * credits are showing.
 */
using UnityEngine;

using EvbeDex;

public class CreditsDisplay : SingleInstanceBehavior<CreditsDisplay>
{
    private Animator creditsAnimator;

    private UIButton currentHighlightButton;

    private UIButton closeButton;

    private System.Action onCancel;

    public override void Awake()
    {
        base.Awake();
        creditsAnimator = Find.ComponentOnGameObject<Animator>(this);
        closeButton = Find.ComponentOnChild<UIButton>(this, "Visuals/CloseButton");
        currentHighlightButton = null;
        // Starts disabled, so Update polls no input until Display is called.
        enabled = false;
        MinigameUI.Instance.isBackButtonEnabled += IsMinigameUIBackButtonEnabled;
    }

    public void CreditsShow()
    {
        Debug.Log("Show() in CreditsDisplay has been called");
        creditsAnimator.SetBool("Show", true);
    }

    public void CreditsHide()
    {
        Debug.Log("Hide() in CreditDisplay has been called");
        creditsAnimator.SetBool("Show", false);
        enabled = false;
    }

    public void Display(System.Action OnCreditsDisplayCancel)
    {
        this.enabled = true;
        CreditsShow();
        this.onCancel = OnCreditsDisplayCancel;
    }

    private void Update()
    {
        ControllerPointer cp = ControllerPointer.Instance;

        UIButton buttonHit = cp.GetPointedAtButton();
        if (buttonHit == null)
        {
            buttonHit = closeButton;
        }

        currentHighlightButton = cp.UpdateAndSetHighlightedButton(buttonHit);

        if (GarteTro.Instance.ButtonWasPressed(GarteTro.Button.App) && onCancel != null)
        {
            onCancel();
        }

        if (GarteTro.Instance.ButtonWasPressed(GarteTro.Button.Click))
        {
            if(currentHighlightButton != null && currentHighlightButton.functionality == "Close" && onCancel != null)
            {
                onCancel();
            }
        }
    }

    private bool IsMinigameUIBackButtonEnabled()
    {
        return !enabled;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribes only if the minigame UI still exists, since it may be destroyed first.
        if (MinigameUI.GetInstance())
        {
            MinigameUI.Instance.isBackButtonEnabled -= IsMinigameUIBackButtonEnabled;
        }
    }

    public bool IsCreditsDisplaying()
    {
        return enabled;
    }
}
