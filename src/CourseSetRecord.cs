using System;
using System.Collections.Generic;

/// <summary>
/// The saved records of one golf course set (JSON under "GolfatchuCourseSet&lt;id&gt;Record"): the
/// best score per course, the best total and the recent totals.
/// </summary>
[Serializable]
public class CourseSetRecord
{
	public const int maxRecentScores = 10;

	public List<int> courseRecords = new List<int>();
	public int courseSetRecord;
	public List<string> recentScoreTimes = new List<string>();
	public List<int> recentScores = new List<int>();

	public void AddRecentScore(string time, int score)
	{
		recentScoreTimes.Add(time);
		recentScores.Add(score);
		if (recentScores.Count > maxRecentScores)
		{
			recentScoreTimes.RemoveAt(0);
			recentScores.RemoveAt(0);
		}
	}
}
