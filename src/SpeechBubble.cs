using UnityEngine;

/// <summary>
/// The bubble over the player avatar that tells what a click would do (or what the tutorial
/// asks for). Each tutorial id has a child view named after it; Show turns that one on and keeps
/// the bubble on its anchor, Hide turns them all off.
/// </summary>
public class SpeechBubble : MonoBehaviour
{
	public enum TutorialID
	{
		Hidden,
		SwipeToMove,
		ClickToEnter,
		ClickToUnlock,
		ClickToBuy,
		ClickToPullLever,
		NeedMoreTickets,
	}

	public TutorialID shownID = TutorialID.Hidden;
	Transform anchor;

	public void Show(TutorialID id, Transform target)
	{
		shownID = id;
		anchor = target;
		foreach (Transform view in transform)
		{
			view.gameObject.SetActive(view.name == id.ToString());
		}
	}

	public void Hide()
	{
		Show(TutorialID.Hidden, null);
	}

	void LateUpdate()
	{
		if (anchor != null)
		{
			transform.position = anchor.position;
		}
	}
}
