/*
 * Runs the set as a small state machine driven by signals. Start hides every course, waits one
 * frame, then starts course 0. Each score screen removal closes the current course and either
 * starts the next or finishes the set. Finishing updates the tracker's set record and builds a
 * FinalScore from all course scores. Listeners hear, in order, start of set, each course start and
 * finish, last course finished, and set finished with its final score.
 */
using System.Collections;
using System.Linq;
using BelvaNia;
using EvbeDex;
using UnityEngine;

/// <summary>
/// Runs a golf course set: starts each course in turn, moves on once the hole's score screen is
/// removed, and after the last course saves the set record and shows the scoreboard.
/// </summary>
public class CourseSet : SingletonBehavior<CourseSet>
{
	public static Signal StartCourseSetSignal = new Signal(6010, Signals.localQueue);
	public static Signal<Course> StartCourseSignal = new Signal<Course>(6011, Signals.localQueue);
	public static Signal<Course> FinishedCourseSignal = new Signal<Course>(6012, Signals.localQueue);
	public static Signal FinishedLastCourseSignal = new Signal(6013, Signals.localQueue);
	public static Signal<FinalScore> FinishedCourseSetSignal = new Signal<FinalScore>(6014, Signals.localQueue);

	public int id;
	public int currentCourseNumber;
	public Course currentCourse;
	public Course[] courses;
	public Vector3 lookTarget
	{
		get { return currentCourse.LookTarget; }
	}

	private IEnumerator Start()
	{
		// Removed again in OnDestroy, so a destroyed set no longer reacts to score screens.
		GolfCourseScoreScreen.remove.Dispatched += OnScoreScreenRemoved;
		for (int i = 0; i < courses.Length; i++)
		{
			// Every course begins hidden, and StartCourse turns on only the current one.
			courses[i].SetState(false);
		}
		// Let the set's other parts subscribe in their Start first.
		yield return null;
		StartCourseSetSignal.DispatchImmediately();
		StartCourse(0);
	}

	private void StartCourse(int number)
	{
		currentCourseNumber = number;
		currentCourse = courses[number];
		currentCourse.SetState(true);
		StartCourseSignal.DispatchImmediately(currentCourse);
	}

	private void OnScoreScreenRemoved()
	{
		currentCourse.SetState(false);
		FinishedCourseSignal.DispatchImmediately(currentCourse);
		// Example: with three courses, the removals after courses 0 and 1 start courses 1 and 2,
		// and the removal after course 2 finishes the set.
		if (currentCourseNumber + 1 < courses.Length)
		{
			StartCourse(currentCourseNumber + 1);
		}
		else
		{
			FinishCourseSet();
		}
	}

	private void FinishCourseSet()
	{
		FinishedLastCourseSignal.DispatchImmediately();
		var scoreTracker = SingletonBehavior<GolfatchuScoreTracker>.Instance;
		scoreTracker.UpdateCourseSetRecord();

		var finalScore = new FinalScore();
		// The tiers go upward from a zero limit that gives no bonus. The other thresholds and
		// ticket bonuses come from TweakData.
		finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = 0, bonusTickets = 0 });
		finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = TweakData.Instance.MiniGolfScoreboardTier1Treshold, bonusTickets = TweakData.Instance.MiniGolfScoreboardTier1TicketBonus });
		finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = TweakData.Instance.MiniGolfScoreboardTier2Treshold, bonusTickets = TweakData.Instance.MiniGolfScoreboardTier2TicketBonus });
		finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = TweakData.Instance.MiniGolfScoreboardTier3Treshold, bonusTickets = TweakData.Instance.MiniGolfScoreboardTier3TicketBonus });
		// Both totals are sums over every course score the tracker holds.
		finalScore.TicketsCollected = scoreTracker.AllCourseScores.Sum(s => s.numGeneratedTickets);
		finalScore.TotalScore = scoreTracker.AllCourseScores.Sum(s => s.GetTotalScore());
		Scoring.CalculateAndShowFinalScore(finalScore, Minigame.Name.Golfatchu, id);

		// Dispatched after the final score has been handed to Scoring, so listeners get the
		// filled-in object.
		FinishedCourseSetSignal.DispatchImmediately(finalScore);
	}

	public override void OnDestroy()
	{
		GolfCourseScoreScreen.remove.Dispatched -= OnScoreScreenRemoved;
		base.OnDestroy();
	}
}
