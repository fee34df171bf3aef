/*
 * Click target offered while Progression allows buying the hammer game. Interacting activates
 * debugBuyPanel, shows the ControllerPointer, stops movement of the assigned playerAvatar and
 * hides the clicking avatar's speech bubble.
 */
using UnityEngine;
using EvbeDex;

public class ClickInteractionBuy : ClickInteraction
{
    public GameObject debugBuyPanel = null;
    public PlayerAvatar playerAvatar = null;

    public override SpeechBubble.TutorialID CanInteract()
    {
        bool available = SingletonBehavior<Progression>.Instance.IsBuyHammerGameAllowed();
        return available ? tutorialID : NOINTERACTION;
    }

    public override void Interact(PlayerAvatar avatar)
    {
        debugBuyPanel.SetActive(true);
        ShowControllerLockAvatar();
        avatar.HideSpeechBubble();
    }

    private void ShowControllerLockAvatar()
    {
        SingleInstanceBehavior<ControllerPointer>.Instance.Show();  
        playerAvatar.DisablePlayerAvatarMovement();
    }

    /// <summary>
    /// Undoes ShowControllerLockAvatar: it hides the pointer at once and gives movement back half a
    /// second later through a LeanTween delayed call.
    /// </summary>
    private void HideControllerUnlockAvatar()
    {
        SingleInstanceBehavior<ControllerPointer>.Instance.Hide();
        LeanTween.delayedCall(gameObject, 0.5f, () => {
            playerAvatar.EnablePlayerAvatarMovement();
        });
    }
}
