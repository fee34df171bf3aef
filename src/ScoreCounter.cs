/*
 * Totals the score from OnScoreUpdated signals, keeps fire and bonus points separately, and
 * records each distinct hit object name in first-hit order. When the final wave completes, it
 * hides the score text and builds a FinalScore holding one icon entry per hit name, the tier table
 * from TweakData, the tickets and the total. It then dispatches GameFinished immediately and fades
 * out the water audio. Tickets are counted only through AddTicket.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class ScoreCounter : EvbeDex.SingleInstanceBehavior<ScoreCounter>
{
	public UnityEngine.UI.Text ScoreText;

	TextMesh debugText;

	int pointsForFire;
	int pointsForBonus;
	int totalScore;
	int ticketsCollected;

    [SerializeField] Sprite[] scoreboardUIIcons;
    Dictionary<string, Sprite> scoreboardUIIconsMap = null;
    List<string> itemsHit;

    public override void Awake()
    {
        base.Awake();

        debugText = EvbeDex.Find.ComponentOnChild<TextMesh>(this, "DebugText");
		Destroy(debugText);
		debugText = null;

        scoreboardUIIconsMap = new Dictionary<string, Sprite>();
        // Icons are keyed by sprite name, so two sprites with the same name make Dictionary.Add
        // throw here.
        for (int i = 0; i < scoreboardUIIcons.Length; i++)
        {
            Sprite curUIIconImage = scoreboardUIIcons[i];
            scoreboardUIIconsMap.Add(curUIIconImage.name, curUIIconImage);
        }

        itemsHit = new List<string>();

		TinderTownSignals.OnScoreUpdated.Dispatched += OnAddScoreSignal;
		TinderTownSignals.OnFinalWaveCompleted.Dispatched += OnFinalWaveFinished;

		totalScore = 0;

		UpdateScoreDisplay();
    }

	public void AddTicket()
	{
		ticketsCollected++;
		UpdateDebugText();
	}

    /// <summary>
    /// The linear Contains check keeps each name once and preserves first-hit order, which sets the
    /// order of icons on the final scoreboard.
    /// </summary>
    void AddHitItem(string itemName)
    {
        if (!itemsHit.Contains(itemName))
        {
            itemsHit.Add(itemName);
        }
    }

	void OnAddScoreSignal(TinderTownSignals.ScoreUpdatedParams parameters)
	{
        AddHitItem(parameters.objectName);

        totalScore += parameters.score;

		// Types other than Fire and Bonus still count toward totalScore, just not toward either of
		// the separate totals.
		switch (parameters.type)
		{
			default:
				break;
			case WaveTarget.Type.Fire:
				pointsForFire += parameters.score;
				break;
			case WaveTarget.Type.Bonus:
				pointsForBonus += parameters.score;
				break;
		}

		UpdateScoreDisplay();
	}

    void OnFinalWaveFinished()
    {
        ScoreText.gameObject.SetActive(false);

        //Create Final Score Sequence
        var finalScore = new FinalScore();

        var imageList = finalScore.ImageList;
        for (int i = 0, len = itemsHit.Count; i < len; ++i)
        {
            string curItem = itemsHit[i];

            Sprite image = null;

            // Example: a hit name "Barrel" looks up the sprite "ScoreboardUIIconBarrel". With no
            // such sprite the entry is still added with a null image, so the list has one entry
            // per distinct hit.
            string sprintIdToLookUp = "ScoreboardUIIcon" + curItem;
            if (scoreboardUIIconsMap.ContainsKey(sprintIdToLookUp))
            {
                image = scoreboardUIIconsMap[sprintIdToLookUp];
            }

            imageList.Add(new FinalScore.ImageListEntry { image = image });
            finalScore.imageListAudio =  "itemsping";
        }

        //Values below must be kept in order with unboxing in tweakdata field
        finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = 0, bonusTickets = 0 });
        // The tiers are added in a fixed order after a base tier of zero score and zero tickets,
        // with each threshold and bonus read from TweakData.
        finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = EvbeDex.SingletonBehavior<TweakData>.Instance.TindertownScoreboardTier1Treshold, bonusTickets = EvbeDex.SingletonBehavior<TweakData>.Instance.TindertownScoreboardTier1TicketBonus });
        finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = EvbeDex.SingletonBehavior<TweakData>.Instance.TindertownScoreboardTier2Treshold, bonusTickets = EvbeDex.SingletonBehavior<TweakData>.Instance.TindertownScoreboardTier2TicketBonus });
        finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = EvbeDex.SingletonBehavior<TweakData>.Instance.TindertownScoreboardTier3Treshold, bonusTickets = EvbeDex.SingletonBehavior<TweakData>.Instance.TindertownScoreboardTier3TicketBonus });

        finalScore.TicketsCollected = ticketsCollected;
        finalScore.TotalScore = totalScore;

		TinderTownSignals.GameFinished.DispatchImmediately(finalScore);

        MasterAudio.FireCustomEvent("EndMusic", transform.position, true);
		
		//Fade out water sounds
		MasterAudio.FadeOutAllOfSound("SprayLoop", 0.2f);
		MasterAudio.FadeOutAllOfSound("SprayStart", 0.01f);	//Reverse spray - aka instant off
		MasterAudio.FadeOutAllOfSound("FireHoseStart", 0.5f);
		MasterAudio.FadeOutAllOfSound("FireHoseloop", 0.8f);
		MasterAudio.FadeOutAllOfSound("Kettle", 0.5f);

        // Updates the text on the now hidden label so it still matches the final total.
        UpdateScoreDisplay();
    }

	void UpdateScoreDisplay()
	{
		ScoreText.text = totalScore.ToString();
		UpdateDebugText();
	}

	void UpdateDebugText()
	{
    }

	public override void OnDestroy()
	{
		base.OnDestroy();

		TinderTownSignals.OnScoreUpdated.Dispatched -= OnAddScoreSignal;
		TinderTownSignals.OnFinalWaveCompleted.Dispatched -= OnFinalWaveFinished;

    }
}
