/*
 * Base for objects the player can click. CanInteract returns the speech-bubble tutorial ID to
 * show, and NOINTERACTION (Hidden) means none. Interact performs the action for the given avatar.
 */
using UnityEngine;

public abstract class ClickInteraction : MonoBehaviour
{
    public const SpeechBubble.TutorialID NOINTERACTION = SpeechBubble.TutorialID.Hidden;

    public SpeechBubble.TutorialID tutorialID;
    public Transform interactionTargetTransform;

    public abstract SpeechBubble.TutorialID CanInteract();
    public abstract void Interact(PlayerAvatar avatar);

    private void OnDrawGizmos()
    {
	    Color oldColor = Gizmos.color;

       	if(interactionTargetTransform != null)
       	{
    		Gizmos.color = Color.red;
            Gizmos.DrawSphere(interactionTargetTransform.position, 0.1f);
        }

		Gizmos.color = oldColor;
    }
};
