/*
 * Click target for a lever. It is available when Progression allows pass-and-play and that mode is
 * not already active, and interacting calls PassAndPlayWorldController.BeginPullingLever.
 */
using UnityEngine;
using EvbeDex;

public class ClickInteractionLever : ClickInteraction
{
    PassAndPlay passAndPlay;
    PassAndPlayWorldController passAndPlayWorldController;

    private void Start()
    {
        // Both singletons are cached here, so CanInteract and Interact rely on Start having run.
        passAndPlayWorldController = SingletonBehavior<PassAndPlayWorldController>.Instance;
        passAndPlay = SingletonBehavior<PassAndPlay>.Instance;
    }

    public override SpeechBubble.TutorialID CanInteract()
    {
        bool available = SingletonBehavior<Progression>.Instance.IsPassAndPlayAllowed() && !passAndPlay.PassAndPlayModeActive;
        return available ? tutorialID : NOINTERACTION;
    }

    public override void Interact(PlayerAvatar avatar)
    {
        passAndPlayWorldController.BeginPullingLever();
    }

}
