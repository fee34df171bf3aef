/*
 * Click target for an Attraction: NOINTERACTION when it is unassigned or locked, tutorialID when
 * the player can enter, and IDOnCantInteract when it is unlocked but PlayerCanEnter refuses.
 */
using UnityEngine;

public class ClickInteractionAttraction : ClickInteraction
{
    public SpeechBubble.TutorialID IDOnCantInteract;
    public Attraction attraction;

    public override SpeechBubble.TutorialID CanInteract()
    {
        if(!attraction || attraction.IsLocked())
        {
            return NOINTERACTION;
        } 
        else
        {
            return attraction.PlayerCanEnter() ? tutorialID : IDOnCantInteract;
        }
    }

    public override void Interact(PlayerAvatar avatar)
    {
        if (avatar != null)
        {
            // The coroutine runs on this component, so disabling or destroying this object stops
            // it.
            StartCoroutine(avatar.EnterAttraction(attraction));
        }
    }

}
