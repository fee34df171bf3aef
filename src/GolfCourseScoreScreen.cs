/*
 * Shows a score board each time BallMovement.InHoleSignal reports a ball in a hole. Show brings
 * the board back from where it is parked and places it in front of the camera. It then fills the
 * labels from the tracker's current course score and starts three LeanTween value tweens that
 * count the par, pickup and total figures up from zero. Update runs only while isShowing. A click
 * after 0.25 s skips the counting, and a click after unremovableTime hides the board, dispatches
 * remove and parks it again two seconds later. Start resolves the labels that Show writes to, so
 * it must run before any ball lands.
 */
using UnityEngine;

using System.Collections.Generic;

using DarkTonic.MasterAudio;

using EvbeDex;
using BelvaNia;

using System.Collections;
using UnityEngine.UI;

public class GolfCourseScoreScreen : MonoBehaviour {

	public Animator boardAnim;

	/// <summary>
	/// Dispatched immediately when the player dismisses the board.
	/// </summary>
	public static Signal remove = new Signal(RemoveEventId.GOLF_COURSE_SCORE_SCREEN, Signals.localQueue);

	/// <summary>
	/// Polled every frame for a released Click while the board is showing.
	/// </summary>
	protected GarteTro input;
	/// <summary>
	/// Seconds since the last Show; both click actions in Update are gated on it.
	/// </summary>
	protected float showTime;
	/// <summary>
	/// Stops a second dismissal within one showing; Show clears it.
	/// </summary>
	private bool removeButtonClicked;
	/// <summary>
	/// Set only by the total tween's completion handler; while false, a click skips the counting
	/// instead of dismissing.
	/// </summary>
	private bool scoreAnimationDone;
	/// <summary>
	/// Distance from the camera, along the flattened camera-to-hole direction, at which the board
	/// is placed.
	/// </summary>
	public float distanceFactor = 1.0f;
	/// <summary>
	/// Clicks before this much show time cannot dismiss the board.
	/// </summary>
	public float unremovableTime = 3.0f; // seconds

	protected LocalizedText headerText;
	protected GameObject clickToContinueObject;
	protected Text strokesCount;
	protected LocalizedText parText;
	protected Text parScore;
	protected Text ticketCount;
	protected Text smallPickupScore;
	protected Text smallPickupCount;
	protected Text totalScore;
	protected Text recordScore;

	/// <summary>
	/// Final values the tweens count towards; the completion handlers write them exactly, so the
	/// labels end on whole targets.
	/// </summary>
	protected int parScoreTarget;
	protected int smallPickupScoreTarget;
	protected int totalScoreTarget;
	protected int recordScoreTarget;

	private GolfatchuScoreTracker scoreTracker;

	/// <summary>
	/// Tweens started by the latest Show, kept so Update can cancel them when the player skips.
	/// </summary>
	private List<LTDescr> scoreAnimations;

	private bool isShowing;
	/// <summary>
	/// Captured in Start before the board is parked; Show restores it before
	/// MoveAndTurnTowardsCamera repositions the board.
	/// </summary>
	private Vector3 startPosition;

	// Use this for initialization
	private void Start()
	{
		Signals.handednessSettingsUpdated.Dispatched += OnHandednessUpdated;
		headerText = Find.ComponentOnChild<LocalizedText>(this, "BoardAnim/HeaderText");
		clickToContinueObject = Find.ChildByName(this, "BoardAnim/ClickToContinueText");
		strokesCount = Find.ComponentOnChild<Text>(this, "BoardAnim/StrokesContainer/StrokesCount");
		parText = Find.ComponentOnChild<LocalizedText>(this, "BoardAnim/ParScoreContainer/ParText");
		parScore = Find.ComponentOnChild<Text>(this, "BoardAnim/ParScoreContainer/ParScore");
		ticketCount = Find.ComponentOnChild<Text>(this, "BoardAnim/TicketsContainer/TicketsImage/TicketsCount");
		smallPickupScore = Find.ComponentOnChild<Text>(this, "BoardAnim/SmallPickupsContainer/SmallPickupsScore");
		smallPickupCount = Find.ComponentOnChild<Text>(this, "BoardAnim/SmallPickupsContainer/SmallPickupsImage/SmallPickupsCount");
		totalScore = Find.ComponentOnChild<Text>(this, "BoardAnim/TotalContainer/TotalScore");
		recordScore = Find.ComponentOnChild<Text>(this, "BoardAnim/RecordContainer/RecordScore");
		scoreAnimations = new List<LTDescr>(5);
		scoreTracker = SingletonBehavior<GolfatchuScoreTracker>.Instance;
		BallMovement.InHoleSignal.Dispatched += OnBallInHole;
		input = SingleInstanceBehavior<GarteTro>.Instance;
		showTime = 0.0f;
		removeButtonClicked = false;
		scoreAnimationDone = false;
		// Position must be saved before MoveOutOfView overwrites it, or Show would restore the
		// parked position.
		startPosition = transform.position;
		MoveOutOfView();
	}

	public void Update()
	{
		if (!isShowing)
		{
			return;
		}
		showTime += Time.deltaTime;

		bool clicked = input.ButtonWasReleased(GarteTro.Button.Click);
		// The 0.25 s grace keeps a click that was already in progress when the board appeared from
		// skipping the counting.
		if (clicked && !scoreAnimationDone && (showTime > 0.25f))
		{
			for (int animI = 0; animI < scoreAnimations.Count; animI++)
			{
				if (null != scoreAnimations[animI])
				{
					// Cancelling with true runs each tween's completion handler, so every label
					// jumps to its target, and the total's handler sets scoreAnimationDone.
					LeanTween.cancel(scoreAnimations[animI].id, true);
				}
			}
		}
		else if (clicked && (showTime > unremovableTime) && !removeButtonClicked)
		{
			removeButtonClicked = true;
			// A click reaches here once scoreAnimationDone is true; with the default 3 s, a click
			// at 2 s does nothing even if counting has ended.
			RemoveScoreScreen();
			remove.DispatchImmediately();
			MasterAudio.PlaySound3DAtTransform("AirWhoosh", transform);
		}
	}

	private void RemoveScoreScreen()
	{
		clickToContinueObject.SetActive(false);
		boardAnim.SetBool("UIBoardShow", false);
		// The delay is tied to gameObject, so the LeanTween.cancel(gameObject) in Show aborts this
		// parking if a new hole is reached within the two seconds.
		LeanTween.delayedCall(gameObject, 2.0f, () =>
		{
			MoveOutOfView();
		});
		scoreAnimationDone = false;
	}

	private void OnBallInHole(GameObject hole)
	{
		Show();
	}

	private void MoveOutOfView()
	{
		isShowing = false;
		// Parking the board far away, rather than deactivating it, keeps the component running;
		// clearing isShowing makes Update return early.
		transform.position = new Vector3(1e9f, 1e9f, 1e9f);
	}

	private void OnHandednessUpdated()
	{
		if (isShowing)
		{
			StartCoroutine(DelayedLookAtCamera());
		}
	}

	private IEnumerator DelayedLookAtCamera()
	{
		// Ideally, this could just be stuck on the end of the OnHandednessUpdated
		// code, but our Signal system doesn't currently go out of its way to ensure
		// that the event handlers are called in the order that they're installed.
		yield return null;
		MoveAndTurnTowardsCamera();
	}

	protected void Show()
	{
		// Cancel a pending move out of view from the last removal.
		LeanTween.cancel(gameObject);
		// Moving the board back into view.
		transform.position = startPosition;
		isShowing = true;

		// Board Hide functions
		clickToContinueObject.SetActive(false);

		// Board Show functions
		MoveAndTurnTowardsCamera();
		showTime = 0.0f;
		removeButtonClicked = false;

		// retrieve the totals, for the current holes	

		CourseScore courseScore = scoreTracker.CurrentCourseScore;
		// The course number is stored zero-based and shown one-based.
		headerText.SetTemplateArgument(0, SingletonBehavior<CourseSet>.Instance.currentCourseNumber + 1);
		headerText.SetTemplateArgument(1, SingletonBehavior<CourseSet>.Instance.currentCourse.par);
		strokesCount.text = string.Format("x {0}", courseScore.numShots);
		parText.ShowString(courseScore.GetParHeaderStringId());
		parText.SetTemplateArgument(0, courseScore.numShots);
		// The label is reset to 0 so the previous hole's figure is not seen before the delayed
		// tween starts.
		updateParScoreTarget(0);
		parScoreTarget = courseScore.GetParHeaderScore() + courseScore.GetHoleInOneScore();
		ticketCount.text = string.Format("x {0}", courseScore.numGeneratedTickets);
		smallPickupScoreTarget = courseScore.GetSmallPickupScore();
		updateSmallPickupScoreTarget(0);
		smallPickupCount.text = string.Format("x {0}", courseScore.numPickUpSmall);
		updateTotalScoreTarget(0);
		scoreAnimationDone = false;
		totalScoreTarget = courseScore.GetTotalScore();
		recordScore.text = scoreTracker.CourseSetRecord.courseRecords[SingletonBehavior<CourseSet>.Instance.currentCourseNumber].ToString();

		MasterAudio.PlaySound3DAtTransform("ScoreBoardStar", transform);
		MasterAudio.PlaySound3DAtTransform("test_board_event_new_high_score", transform);
		// The last argument delays the counter sounds by 3 s and 1 s; setTotalScoreTarget fades
		// them out.
		MasterAudio.PlaySound3DAtTransform("ScoreCounter03", transform, 1f, null, 3f);
		MasterAudio.PlaySound3DAtTransform("ScoreCounter02", transform, 1f, null, 1f);

		MasterAudio.PlaySound3DAtTransform("AirWhoosh", transform);

		boardAnim.SetBool("UIBoardShow", true);

		scoreAnimations.Clear();
		// Each tween lasts 1.5 s: par counts from 1.5 to 3.0 s, pickups from 3.0 to 4.5 s and the
		// total from 3.5 to 5.0 s, and the total's completion ends the counting.
		scoreAnimations.Add(createValueAnimation(updateParScoreTarget, setParScoreTarget, 0, parScoreTarget, 1.5f, 1.5f, LeanTweenType.easeOutCirc));
		scoreAnimations.Add(createValueAnimation(updateSmallPickupScoreTarget, setSmallPickupScoreTarget, 0, smallPickupScoreTarget, 1.5f, 3.0f, LeanTweenType.easeOutCirc));
		scoreAnimations.Add(createValueAnimation(updateTotalScoreTarget, setTotalScoreTarget, 0, totalScoreTarget, 1.5f, 3.5f, LeanTweenType.easeOutCirc));
	}

	private void MoveAndTurnTowardsCamera()
	{
		Vector3 holeCenter = SingletonBehavior<CourseSet>.Instance.currentCourse.hole.position;
		Vector3 cameraPosition = Camera.main.transform.position;
		// Points from the camera to the hole, with the hole raised to camera height. For example,
		// camera (0,1.6,0) and hole (3,0,4) give (3,0,4); normalized, that is (0.6,0,0.8), so the
		// board lands at (0.6,1.6,0.8) with distanceFactor 1.
		Vector3 vectorToCameraFromHole = new Vector3(holeCenter.x, cameraPosition.y, holeCenter.z) - cameraPosition;
		transform.position = cameraPosition + vectorToCameraFromHole.normalized * distanceFactor;
		transform.LookAt(Camera.main.transform.position);
		// LookAt aims the board's forward axis at the camera; the 180° turn about Y makes its
		// local -Z side face the camera instead.
		transform.rotation *= Quaternion.Euler(0.0f, 180.0f, 0.0f);
	}

	private LTDescr createValueAnimation(System.Action<float> onUpdate, System.Action onComplete, float from, float to, float time, float delay, LeanTweenType tweenType)
	{
		// tween animation, that does an animation on a count between 0 and value, with a delay time
		LTDescr tween = LeanTween.value(gameObject, onUpdate, from, to, time);
		// The onUpdate callback receives the interpolated float each frame; onComplete writes the
		// exact target afterwards.
		tween.setOnComplete(onComplete);
		tween.tweenType = tweenType;
		tween.setDelay(delay);
		return tween;
	}

	private void updateParScoreTarget(float newValue)
	{
		// The cast truncates, so 12.9 shows as 12 until the completion handler writes the target.
		parScore.text = ((int)newValue).ToString();
	}

	private void updateSmallPickupScoreTarget(float newValue)
	{
		smallPickupScore.text = ((int)newValue).ToString();
	}

	private void updateTotalScoreTarget(float newValue)
	{
		totalScore.text = ((int)newValue).ToString();
	}

	private void setParScoreTarget()
	{
		parScore.text = parScoreTarget.ToString();
	}

	private void setSmallPickupScoreTarget()
	{
		smallPickupScore.text = smallPickupScoreTarget.ToString();
	}

	private void setTotalScoreTarget()
	{
		totalScore.text = totalScoreTarget.ToString();
		// Marks the counting finished so Update's dismissal branch can run, and shows the continue
		// prompt.
		scoreAnimationDone = true;
		clickToContinueObject.SetActive(true);
		MasterAudio.FadeOutAllOfSound("ScoreCounter03", 0.1f);
		MasterAudio.FadeOutAllOfSound("ScoreCounter02", 0.1f);
	}

	private void OnDestroy()
	{
		// Unsubscribes from the static signals so they stop calling into this destroyed component.
		Signals.handednessSettingsUpdated.Dispatched -= OnHandednessUpdated;
		BallMovement.InHoleSignal.Dispatched -= OnBallInHole;
	}
}
