using BelvaNia;
using EvbeDex;
using UnityEngine;

/// <summary>
/// Runs a golf course set (issue "Golf minigame" completes it).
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
}
