/*
 * Loads line definitions and groups from a "Dialog/LineDefinitions" resource table into
 * dictionaries once at wake-up, then plays lines by ID. PlayGroup picks a line from a group and
 * hands it to PlayLine. PlayLine shows subtitles, asks speech playback for one random numbered
 * audio take and starts the line's body animation at the configured speed. A per-group index
 * remembers the last pick so the same line is not chosen twice in a row.
 */
using System;
using System.Collections.Generic;
using EvbeDex;
using UnityEngine;

public class LinePlayback : MonoBehaviour
{
	[SerializeField]
	private Subtitles SubtitlesPrefab;
	private Dictionary<string, LineDefinition> lines;
	private Dictionary<string, List<string>> groups;
	private Dictionary<string, int> lastLineFromGroup;
	private SpeechPlayback speechPlayback;
	private PlayableBodyAnimator bodyAnimator;
	private Subtitles subtitlesInstance;

	[SerializeField]
	private float speed = 1f;

	private class LineDefinition
	{
		public int NumAudioVariations;
		public string BodyAnimationName;
	}

	private void Awake()
	{
		LoadLineDefinitions();
		speechPlayback = Find.ComponentOnGameObject<SpeechPlayback>(this);
		bodyAnimator = Find.ComponentOnGameObject<PlayableBodyAnimator>(this);
		lastLineFromGroup = new Dictionary<string, int>();
		// The subtitles copy is parented under the "SubtitlesRoot" child, and its local transform
		// is reset so it sits exactly at that child's origin.
		Transform subtitlesRoot = Find.ChildTransformByName(this, "SubtitlesRoot");
		subtitlesInstance = UnityEngine.Object.Instantiate<Subtitles>(SubtitlesPrefab);
		Transform subtitlesTransform = subtitlesInstance.transform;
		subtitlesTransform.parent = subtitlesRoot;
		subtitlesTransform.localPosition = Vector3.zero;
		subtitlesTransform.localScale = Vector3.one;
		subtitlesTransform.localRotation = Quaternion.identity;
	}

	private void LoadLineDefinitions()
	{
		lines = new Dictionary<string, LineDefinition>();
		groups = new Dictionary<string, List<string>>();
		CSVTable table = new CSVTable();
		// If loading throws, the exception is logged and the rows read before the failure stay
		// loaded.
		try
		{
			table.LoadFromResources("Dialog/LineDefinitions");
			for (int i = 0; i < table.NumRows; i++)
			{
				CSVTable.Row row = table.GetRow(i);
				string lineID = row.GetColumn("LineID");
				if (!string.IsNullOrEmpty(lineID))
				{
					LineDefinition lineDefinition = new LineDefinition();
					lineDefinition.BodyAnimationName = row.GetColumn("OverloadedBodyAnimationName");
					lineDefinition.NumAudioVariations = row.GetColumnInt("NumAudioVariations");
					string groupID = row.GetColumn("GroupID");
					if (!string.IsNullOrEmpty(groupID))
					{
						if (!groups.ContainsKey(groupID))
						{
							groups.Add(groupID, new List<string>());
						}
						groups[groupID].Add(lineID);
					}
					// A repeated LineID replaces the earlier definition.
					lines[lineID] = lineDefinition;
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	public void PlayLine(string lineID, Action newOnPlaybackStopped = null)
	{
		if (lines.ContainsKey(lineID))
		{
			LineDefinition lineDefinition = lines[lineID];
			if (speechPlayback)
			{
				subtitlesInstance.Show(lineID);
				speechPlayback.speed = speed;
				// Along with the caller's callback, Say gets a delegate that hides the subtitles
				// and returns the body to an idle animation.
				speechPlayback.Say(GetRandomIdentifier(lineID, lineDefinition.NumAudioVariations), newOnPlaybackStopped, delegate
				{
					subtitlesInstance.Hide();
					bodyAnimator.PlayLine("PennyIdle01", 1f);
				});
			}
			else if (newOnPlaybackStopped != null)
			{
				newOnPlaybackStopped();
			}
			bodyAnimator.PlayLine(lineDefinition.BodyAnimationName, speed);
		}
		else
		{
			Debug.LogWarning("Could not find a line definition for line ID " + lineID);
			if (newOnPlaybackStopped != null)
			{
				newOnPlaybackStopped();
			}
		}
	}

	public void PlayGroup(string groupID, Action newOnPlaybackStopped = null)
	{
		if (groups.ContainsKey(groupID))
		{
			string randomLineFromGroup = GetRandomLineFromGroup(groupID);
			PlayLine(randomLineFromGroup, newOnPlaybackStopped);
		}
		else
		{
			Debug.LogWarning("Could not find a group definition for group ID " + groupID);
			if (newOnPlaybackStopped != null)
			{
				newOnPlaybackStopped();
			}
		}
	}

	private string GetRandomIdentifier(string baseIdentifier, int numVariations)
	{
		// The upper bound of the integer Range is exclusive, so take numbers run from 1 to
		// numVariations, padded to two digits, e.g. "L1" with 3 takes and a roll of 1 gives
		// "L1_02".
		int takeNumber = UnityEngine.Random.Range(0, numVariations) + 1;
		return string.Format("{0}_{1:00}", baseIdentifier, takeNumber);
	}

	private string GetRandomLineFromGroup(string groupID)
	{
		List<string> groupLines = groups[groupID];
		int lineIndex = UnityEngine.Random.Range(0, groupLines.Count);
		if (lastLineFromGroup.ContainsKey(groupID) && lineIndex == lastLineFromGroup[groupID])
		{
			// This only avoids an immediate repeat. With 3 lines, last 2 and a roll of 2, the pick
			// becomes 0. A one-line group always returns 0.
			lineIndex = (lineIndex + 1) % groupLines.Count;
		}
		lastLineFromGroup[groupID] = lineIndex;
		return groupLines[lineIndex];
	}
}
