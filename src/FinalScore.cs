/*
 * Holds an end-of-game result: total score, collected tickets, display data and an ordered list of
 * bonus tiers. The compareScores delegate decides which direction counts as better, both for tier
 * lookups and for CompareTo. Bonus tickets come from the highest tier whose limit the score
 * reaches. TotalTickets adds that bonus to the collected tickets and then applies the multiplier.
 * GetProgress and GetScoreForTier convert between scores and fractional tier positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FinalScore : IComparable
{
	public List<ScoreEntry> Scores
	{
		get
		{
			return scoreEntries;
		}
	}

	public List<ImageListEntry> ImageList
	{
		get
		{
			return imageListEntries;
		}
	}

	[Serializable]
	public class ImageListEntry
	{
		public Sprite image;
	}

	[Serializable]
	public struct BonusTier
	{
		public int scoreLimit;
		public int bonusTickets;
	}

	public delegate float CompareScores(float a, float b);

	[Serializable]
	public struct ScoreEntry
	{
		public string heading;
		public string score;
	}

	public string imageListAudio = null;
	public string bannerTextStringID = string.Empty;
	public string bannerSoundGroup = string.Empty;
	public Sprite banner = null;
	private List<ScoreEntry> scoreEntries = new List<ScoreEntry>();
	private List<ImageListEntry> imageListEntries = new List<ImageListEntry>();
	private List<BonusTier> bonusTiers = new List<BonusTier>();

	private int ticketRewardMultiplier = 1;
	bool skipBonusBarAnimation = false;

	public List<BonusTier> BonusTiers
	{
		get { return bonusTiers; }
	}

	public float TotalScore
	{
		get; set;
	}

	public int TicketsCollected
	{
		get; set;
	}

	public int BonusTickets
	{
		get
		{
			return CalculateBonus();
		}
	}

	public bool SkipBonusBarAnimation
	{
		get
		{
			return this.skipBonusBarAnimation;
		}
		set
		{
			this.skipBonusBarAnimation = value;
		}
	}

	public int TicketRewardMultiplier
	{
		get { return ticketRewardMultiplier; }
		set { ticketRewardMultiplier = value; }
	}

	public int TotalTickets
	{
		get
		{
			// Example: 30 collected tickets, a tier bonus of 10 and a multiplier of 2 give (30 +
			// 10) * 2 = 80.
			return (TicketsCollected + BonusTickets) * TicketRewardMultiplier;
		}
	}

	int CalculateBonus()
	{
		var tier = GetBonusTier();
		if (tier != null)
		{
			return this.bonusTiers[tier.Value].bonusTickets;
		}
		return 0;
	}

	public int? GetBonusTier()
	{
		return GetBonusTierForScore(TotalScore);
	}

	/// <summary>
	/// Walks the tiers in list order and returns the previous index at the first limit the score
	/// falls short of. Tiers must therefore be ordered from easiest to hardest. Returns null for an
	/// empty list or a score below the first limit. Example with limits 100 and 200: 50 gives null,
	/// 150 gives 0 and 250 gives 1.
	/// </summary>
	public int? GetBonusTierForScore(float score)
	{
		int? tier = null;
		for (int t = 0; t < bonusTiers.Count; ++t)
		{
			if (compareScores(score, bonusTiers[t].scoreLimit) < 0)
			{
				return tier;
			}
			tier = t;
		}

		return tier;
	}

	public float GetProgress(int fromTier, float score)
	{
		var count = this.bonusTiers.Count;
		if (count < 2)
		{
			return 0;
		}
		// The last tier has no next limit, so progress extrapolates along the last two limits and
		// subtracts 1. It is then 0 at the last limit. Example with limits 100 and 200 and a score
		// of 250: 1.5 - 1 = 0.5.
		if (fromTier == this.bonusTiers.Count - 1)
		{
			return InverseLerpUnclamped(this.bonusTiers[count - 2].scoreLimit, this.bonusTiers[count - 1].scoreLimit, score) - 1;
		}
		return InverseLerpUnclamped(this.bonusTiers[fromTier].scoreLimit, this.bonusTiers[fromTier + 1].scoreLimit, score);
	}

	public float GetScoreForTier(float tier)
	{
		if (tier < 0)
		{
			return 0;
		}

		var lastIndex = bonusTiers.Count - 1;
		// If there is only one tier we don't know how to calculate the score for the tier
		if (lastIndex == 0)
		{
			return bonusTiers[0].scoreLimit;
		}
		var tierInt = (int)tier;
		if (tierInt < lastIndex)
		{
			var tierLerp = tier - tierInt;
			return Mathf.LerpUnclamped(bonusTiers[tierInt].scoreLimit, bonusTiers[tierInt + 1].scoreLimit, tierLerp);
		}

		// Positions at or past the last index extrapolate along the final segment. Example with
		// limits 100, 200 and 300 and tier 2.5: the factor is 1.5, so Lerp(200, 300, 1.5) = 350.
		var tierLerp2 = tier - (lastIndex - 1);
		return Mathf.LerpUnclamped(bonusTiers[lastIndex - 1].scoreLimit, bonusTiers[lastIndex].scoreLimit, tierLerp2);
	}

	private static float InverseLerpUnclamped(float from, float to, float value)
	{
		return (value - from) / (to - from);
	}

	public CompareScores compareScores = CompareLargerIsBetter;

	public static float CompareLargerIsBetter(float a, float b)
	{
		return a - b;
	}

	public static float CompareSmallerIsBetter(float a, float b)
	{
		return b - a;
	}

	public int CompareTo(object obj)
	{
		if (obj == null)
		{
			return 1;
		}
		FinalScore otherFinalScore = obj as FinalScore;
		if (otherFinalScore != null)
		{
			float result = compareScores(this.TotalScore, otherFinalScore.TotalScore);
			// A better score returns -1, so an ascending sort puts the best result first.
			if (result < 0)
			{
				return 1;
			}
			if (result > 0)
			{
				return -1;
			}
			return 0;
		}
		else
			throw new ArgumentException("Object is not a FinalScore");
	}
}
