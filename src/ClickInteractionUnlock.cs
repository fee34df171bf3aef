/*
 * Click target for an attraction's unlock button. It is offered when Progression reports that
 * button available for the attraction's sceneToLoad, and interacting sends the avatar to the
 * button transform's position with NavigateTo.
 */
using UnityEngine;
using EvbeDex;

public class ClickInteractionUnlock : ClickInteraction {

    public Attraction attraction;
    public Transform button;

    public override SpeechBubble.TutorialID CanInteract()
    {
        if(!attraction)
        {
            return NOINTERACTION;
        }
        else
        {
            bool available = SingletonBehavior<Progression>.Instance.IsAttractionUnlockButtonAvailable(attraction.sceneToLoad);
            return available ? tutorialID : NOINTERACTION;
        }
    }

    public override void Interact(PlayerAvatar avatar)
    {
        if (avatar != null)
        {
            // A null avatar does nothing.
            avatar.NavigateTo(button.position);
        }
    }
}
