/*
 * Builds a FinalScore from inspector fields at Start and runs the Scoreboard with it, as a
 * preview. smallerScoreIsBetter picks one of two tier tables and the matching comparer. The
 * collected count is fixed at 9, and the formatter appends a euro sign to the truncated score.
 */
using UnityEngine;

public class ScoreboardTester : MonoBehaviour
{
    public float totalScore = 7510f;
    public Sprite[] testImages;
    public string testImagesAudio;
    public Sprite testBanner;
    public bool testTicketFrenzy = false;
    public bool skipBonusBarAnimation = false;
    public string testBannerText = string.Empty;
    public string testBannerSoundGroup = string.Empty;
    public bool smallerScoreIsBetter = false;

    void Start()
    {
        FinalScore score = new FinalScore();

        if (smallerScoreIsBetter)
        {
            UpdateForSmallerIsBetter(score);
        }
        else
        {
            UpdateForLargerIsBetter(score);
        }

        if (skipBonusBarAnimation)
        {
            score.SkipBonusBarAnimation = true;
        }

        if (testTicketFrenzy)
        {
            score.TicketRewardMultiplier = 2;
        }
        else
        {
            score.TicketRewardMultiplier = 1;
        }

        score.TotalScore = totalScore;
        // The fixed collected count is the base that tier bonus tickets are added to.
        score.TicketsCollected = 9;

        //add image list
        foreach (Sprite tempSprite in testImages)
        {
            score.ImageList.Add(new FinalScore.ImageListEntry()
            {
                image = tempSprite
            });
        }

        score.imageListAudio = testImagesAudio;

        //add banner
        score.banner = testBanner;
        score.bannerTextStringID = testBannerText;
        score.bannerSoundGroup = testBannerSoundGroup;

        Scoreboard scoreboard = EvbeDex.SingleInstanceBehavior<Scoreboard>.Instance;
        // Set before Run, which reads formatTotalScore during display.
        scoreboard.formatTotalScore = (float tempScore) => { return ((int)tempScore) + "€"; };
        // Level 1 gives the record key "highscore_ScoreboardTester1LocalRecord".
        scoreboard.Run(score, Minigame.Name.ScoreboardTester, 1);
    }

    private void UpdateForLargerIsBetter(FinalScore finalScore)
    {
        // Limits rise from 0; bonusTickets grows per tier and is shown as set.
        finalScore.BonusTiers.Add(new FinalScore.BonusTier() { scoreLimit = 0, bonusTickets = 0 });
        finalScore.BonusTiers.Add(new FinalScore.BonusTier() { scoreLimit = 3000, bonusTickets = 1 });
        finalScore.BonusTiers.Add(new FinalScore.BonusTier() { scoreLimit = 4000, bonusTickets = 4 });
        finalScore.BonusTiers.Add(new FinalScore.BonusTier() { scoreLimit = 10000, bonusTickets = 9 });
    }

    private void UpdateForSmallerIsBetter(FinalScore finalScore)
    {
        // The comparer makes a lower total beat the stored record, and the limits fall tier by
        // tier.
        finalScore.compareScores = FinalScore.CompareSmallerIsBetter;
        finalScore.BonusTiers.Add(new FinalScore.BonusTier() { scoreLimit = 100000, bonusTickets = 0 });
        finalScore.BonusTiers.Add(new FinalScore.BonusTier() { scoreLimit = 12000, bonusTickets = 1 });
        finalScore.BonusTiers.Add(new FinalScore.BonusTier() { scoreLimit = 10000, bonusTickets = 4 });
        finalScore.BonusTiers.Add(new FinalScore.BonusTier() { scoreLimit = 8000, bonusTickets = 9 });
    }
}
