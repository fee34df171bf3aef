using DarkTonic.MasterAudio;
using EvbeDex;
using UnityEngine;

public class GolfTutorialBoard : MonoBehaviour
{
	private bool tutorialBoardShowedOnce;
	private Animator showAnimator;
	private const string showParameter = "ShowBoard";

	// In seconds
	private float transitionDelay = 1.2f;

	private void Awake()
	{
		showAnimator = Find.ComponentOnGameObject<Animator>(this);
		CourseSet.StartCourseSetSignal.Dispatched += OnStartCourseSet;
		GolfatchuPutterHead.HitSignal.Dispatched += OnBallHit;
	}

	private void Start()
	{
		UpdateForHandedness();
		Signals.handednessSettingsUpdated.Dispatched += UpdateForHandedness;
	}

	private void UpdateForHandedness()
	{
		// To switch the tutorial board around, actually move the board.  We can't just mirror the
		// board, since we're using textmeshpro text, which uses vertex colors and switching it
		// would cause OpenGL errors.
		Transform boardContainer = transform.parent;
		Vector3 offsetPosition = boardContainer.position;
		switch (SingleInstanceBehavior<GarteTro>.Instance.GetHandedness())
		{
			case GarteTro.Handedness.Left:
				if (offsetPosition.x > 0)
				{
					boardContainer.position = SwitchXPosSign(offsetPosition);
					boardContainer.localRotation = Quaternion.Euler(0, -90, 0);
				}
				break;
			case GarteTro.Handedness.Right:
			default:
				if (offsetPosition.x < 0)
				{
					boardContainer.position = SwitchXPosSign(offsetPosition);
					boardContainer.localRotation = Quaternion.Euler(0, 90, 0);
				}
				break;
		}
	}

	private Vector3 SwitchXPosSign(Vector3 offsetPosition)
	{
		return new Vector3(offsetPosition.x * -1, offsetPosition.y, offsetPosition.z);
	}

	// When the minigame loads, show the tutorial board that needs to fall
	private void OnStartCourseSet()
	{
		LeanTween.delayedCall(gameObject, transitionDelay, () => { showAnimator.SetBool(showParameter, true); });
		MasterAudio.PlaySound3DAtTransformAndForget( "AirWhoosh", transform, 1f, null, 1.2f, null);
	}

	// Once they user have hit their first shot, hide the board do not show it again.
	private void OnBallHit(GameObject ball)
	{
		if (!tutorialBoardShowedOnce)
		{
			tutorialBoardShowedOnce = true;
			// Wait a bit so they have a chance to read the status text for the shot
			LeanTween.delayedCall(gameObject, transitionDelay, () => { showAnimator.SetBool(showParameter, false); });
			MasterAudio.PlaySound3DAtTransformAndForget( "AirWhoosh", transform, 1f, null, 0f, null );
		}
	}

	// On destroy, we want to clean up any dangling references, since Unity integrates MonoBehaviours with signals...
	private void OnDestroy()
	{
		CourseSet.StartCourseSetSignal.Dispatched -= OnStartCourseSet;
		GolfatchuPutterHead.HitSignal.Dispatched -= OnBallHit;
		Signals.handednessSettingsUpdated.Dispatched -= UpdateForHandedness;
		LeanTween.cancel(gameObject);
	}
}
