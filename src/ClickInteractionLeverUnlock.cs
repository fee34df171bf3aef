/*
 * Click target for the pass-and-play unlock button. It is offered while a controller is assigned
 * and Progression reports the unlock button available. Interacting walks the avatar to the
 * button's position.
 */
using UnityEngine;
using EvbeDex;

public class ClickInteractionLeverUnlock : ClickInteraction
{
    public PassAndPlayWorldController passAndPlay;
    public Transform button;

    public override SpeechBubble.TutorialID CanInteract()
    {
        if (!passAndPlay)
        {
            return NOINTERACTION;
        }
        else
        {
            bool available = SingletonBehavior<Progression>.Instance.IsPassAndPlayUnlockButtonAvailable();
            return available ? tutorialID : NOINTERACTION;
        }
    }

    public override void Interact(PlayerAvatar avatar)
    {
        if (avatar != null)
        {
            avatar.NavigateTo(button.position);
        }
    }
}
