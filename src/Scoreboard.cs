/*
 * Runs the end-of-game results board. A single Run call stores the FinalScore, shows the board and
 * starts the ShowScores coroutine. The coroutine reveals the banner, a row of images, one row per
 * score entry, the total and the stored record from top to bottom, moving a shared positionOffset
 * down by each element's height. It then tweens the bonus meter through the tiers, and
 * CelebrateBonusTier updates the ticket counts and ticket groups along the way. When the tween
 * ends, or is skipped, the ticket total and the PlayerPrefs record are settled. Clicks count only
 * after a final pause, and then Update hides the board through HideAndExit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using EvbeDex;

public class Scoreboard : SingleInstanceBehavior<Scoreboard>
{
    /// <summary>
    /// Turns a raw float score into display text for the total and record rows.
    /// </summary>
    public delegate string FormatScore(float score);

    #region serialized properties

    /// <summary>
    /// Set before calling Run(). default is int
    /// </summary>
    [System.NonSerialized]
    public FormatScore formatTotalScore = Scoreboard.FormatIntScore;

    [SerializeField]
    private GameObject ticketSpawnEffectPrefab;

    [SerializeField]
    private GameObject ticketPrefab;

    #endregion serialized properties

    #region nonserialized properties

    private GameObject continuePrompt;
    private GameObject scoreEntryTemplate;
    private GameObject imageListEntryTemplate;
    private GameObject totalObject;
    private GameObject bannerObject;
    private GameObject localRecordObject;
    private GameObject ticketWithParticles;
    private TicketCount bonusTicketCount;
    private TicketCount collectedTicketCount;
    private TicketCount totalTicketCount;
    private GameObject ticketFrenzy2x;
    private BonusMeter bonusMeter;
    /// <summary>
    /// Indexed by tier minus one, so the three slots serve tiers 1 to 3; tier 0 has no marker.
    /// </summary>
    private GameObject[] ticketGroupIcon = new GameObject[3];
    private GameObject[] ticketGroup = new GameObject[3];


    private bool hasRun = false;
    /// <summary>
    /// Gates the click check in Update; SetClickEnabled keeps it in step with the continue prompt.
    /// </summary>
    private bool clickEnabled = false;

    /// <summary>
    /// Durations in seconds. The coroutine waits are multiplied by Time.timeScale when built, while
    /// the bonus bar tween ignores time scale.
    /// </summary>
    private const float pauseBeforeEnableClick = 1.5f;
    private const float pauseBetweenEntries = 1f;
    private const float pauseBetweenImages = 0.2f;
    private const float imageAppearTime = 0.5f;
    private const float bonusBarGrowTime = 3f;
    private const float appearTime = 0.4f;
    private const float disappearTime = 0.4f;

    /// <summary>
    /// Set by Run and read by the coroutine, the tween callbacks and the helpers, so Run must come
    /// before any of them.
    /// </summary>
    private FinalScore score = null;

    /// <summary>
    /// Stays null until a stored record is found for the current game and level; null makes any
    /// total count as a new record.
    /// </summary>
    private float? localRecord = null;
    private const string recordKeyPostfix = "LocalRecord";

    private Animator animator;

    private Animator boardAnim;

    public GameObject particleCounter;

    #endregion nonserialized properties

    public Scoreboard()
    {
    }

    /// <summary>
    /// Finds the meter icon and the ticket group for tier index + 1, hides the group and fills its
    /// slots with ticketPrefab copies: index 0, 1 and 2 get 1, 3 and 5 tickets.
    /// </summary>
    void InitializeBonusTierMarker(int index)
    {
        ticketGroupIcon[index] = Find.ChildByName(this, string.Format("Canvas/BonusMeter/Ticket{0}", (index + 1)));
        ticketGroup[index] = Find.ChildByName(this, string.Format("TicketGroup{0}", (index + 1)));
        ticketGroup[index].SetActive(false);

        int[] maxTickets = new int[3] { 1, 3, 5 };
        int groupSize = maxTickets[index];
        for (int groupSpot = 0; groupSpot < groupSize; groupSpot++)
        {
            Transform parent = Find.ChildTransformByName(this, string.Format("TicketGroup{0}/Ticket{1}/Position/Rotation", (index + 1), (groupSpot + 1)));

            GameObject tickObj = GameObject.Instantiate(ticketPrefab);
            Transform tickTransform = tickObj.transform;
            // Assigning parent keeps the world pose, so the local values are reset afterwards to
            // snap the ticket onto its slot.
            tickTransform.parent = parent;
            tickTransform.localPosition = Vector3.zero;
            tickTransform.localScale = Vector3.one;
            tickTransform.localRotation = Quaternion.identity;
        }
    }

    #region events

    /// <summary>
    /// Caches the children, hides the templates and dynamic rows, builds the three tier markers,
    /// then deactivates the whole board until Run turns it on.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        //content
        continuePrompt = Find.ChildByName(this, "Canvas/ContinuePrompt");
        bonusTicketCount = Find.ComponentOnChild<TicketCount>(this, "Canvas/BonusTicketCount");
        bonusTicketCount.SetFooter("bonus");
        collectedTicketCount = Find.ComponentOnChild<TicketCount>(this, "Canvas/CollectedTicketCount");
        collectedTicketCount.SetFooter("collected");
        totalTicketCount = Find.ComponentOnChild<TicketCount>(this, "Canvas/TotalTicketCount");

        //template objects
        scoreEntryTemplate = Find.ChildByName(this, "Canvas/DynamicContent/ScoreRow");
        scoreEntryTemplate.SetActive(false);

        //Prefab instance doesn't be seted on scoreboard. Null Reference
        Transform cached = transform.Find("Canvas/DynamicContent/ImageListEntry");
        // The image template is optional; without it, ShowScores skips the image list.
        if (cached)
        {
            imageListEntryTemplate = cached.gameObject;
            imageListEntryTemplate.SetActive(false);
        }



        //scene objects
        bannerObject = Find.ChildByName(this, "Canvas/DynamicContent/Banner");
        bannerObject.SetActive(false);
        totalObject = Find.ChildByName(this, "Canvas/DynamicContent/TotalRow");
        totalObject.SetActive(false);
        localRecordObject = Find.ChildByName(this, "Canvas/DynamicContent/LocalRecordRow");
        localRecordObject.SetActive(false);

        ticketFrenzy2x = Find.ChildByName(this, "TicketFrenzy");
        ticketFrenzy2x.SetActive(false);

        bonusMeter = Find.ComponentOnChild<BonusMeter>(this, "Canvas/BonusMeter/BonusBar");
        for (int i = 0; i < 3; i++)
        {
            InitializeBonusTierMarker(i);
        }

        ticketWithParticles = Find.ChildByName(this, "TicketWithParticles");
        ticketWithParticles.SetActive(false);
        animator = ticketWithParticles.GetComponent<Animator>();

        boardAnim = GetComponent<Animator>();

        //hide completely
        SetClickEnabled(false);
        // The prompt is hidden through SetClickEnabled before the board is switched off.
        gameObject.SetActive(false);
    }

    public override void OnDestroy()
    {
        // Cancels tweens tied to this object, such as the bonus bar and the delayed ticket count,
        // so their callbacks do not run after destruction.
        LeanTween.cancel(gameObject);
        base.OnDestroy();
    }

    #endregion events

    /// <summary>
    /// Starts the routine to show all the scores
    /// </summary>
    /// <param name="score">final score, bonus, ticket count</param>
    /// <param name="gameID">used for keying off persistent highscore data</param>
    /// <param name="level">used for keying off persistent highscore data</param>
    public void Run(FinalScore score, Minigame.Name gameID, int level)
    {
        hasRun = true;

        // lower all else
        MasterAudio.PlaySound3DAndForget("EndMusicScores");
        // Fades the playlists to silence over pauseBetweenImages (0.2 s).
        MasterAudio.FadeAllPlaylistsToVolume(0f, pauseBetweenImages);

        //kick off the whole process
        MasterAudio.PlaySound3DAndForget("test_board_event_new_high_score");
        this.score = score;
        gameObject.SetActive(true);
        boardAnim.SetBool("UIBoardShow", true);
        // The level is passed as a string so it joins the record key directly.
        StartCoroutine(ShowScores(gameID, level.ToString()));
    }

    /// <summary>
    /// Example: "highscore_ScoreboardTester1" becomes "highscore_ScoreboardTester1LocalRecord".
    /// Reading and saving both use this helper, so the keys match.
    /// </summary>
    private string GetRecordPlayerPrefKey(string gameHighscoreKey)
    {
        return gameHighscoreKey + recordKeyPostfix;
    }

    private void Update()
    {
        // Clicks are enabled only at the end of ShowScores. Disabling them first stops a later
        // release from calling HideAndExit again.
        if (clickEnabled &&
            GarteTro.Instance.ButtonWasReleased(GarteTro.Button.Click))
        {
            //disable click and do exit
            SetClickEnabled(false);
            HideAndExit();
        }
    }

    /// <summary>
    /// The cast truncates toward zero: 7510.9 gives "7510" and -2.5 gives "-2".
    /// </summary>
    public static string FormatIntScore(float score)
    {
        return ((int)score).ToString();
    }

    /// <summary>
    /// The total starts equal to the collected tickets until the tier celebrations add bonus
    /// tickets.
    /// </summary>
    private IEnumerator ShowScores(Minigame.Name gameID, string levelID)
    {
        bonusMeter.SetLevel(0f);
        bonusTicketCount.SetCount(0);
        collectedTicketCount.SetCount(score.TicketsCollected);
        totalTicketCount.SetCount(score.TicketsCollected);

        //wait for scoreboard to animate in before displaying content
        WaitForSeconds pauseBetweenEntriesWait = new WaitForSeconds(pauseBetweenEntries * Time.timeScale);
        yield return pauseBetweenEntriesWait;

        //banner
        Vector3 positionOffset = Vector3.zero;
        if (score.banner)
        {
            bannerObject.GetComponent<Image>().sprite = score.banner;
            bannerObject.SetActive(true);
            // Each revealed element lowers positionOffset.y by its height so the next element sits
            // below it.
            positionOffset.y -= bannerObject.GetComponent<RectTransform>().rect.height;

            LocalizedText bannerText = Find.ComponentOnChild<LocalizedText>(this, bannerObject, "BannerText");
            bannerText.ShowString(score.bannerTextStringID);

            if (score.bannerSoundGroup != string.Empty)
            {
                MasterAudio.PlaySound3DFollowTransform(score.bannerSoundGroup, transform);
            }

            yield return pauseBetweenEntriesWait;
        }
        


        //image list
        List<FinalScore.ImageListEntry> imageList = score.ImageList;
        int imageCount = imageList.Count;
        if (imageCount > 0 && imageListEntryTemplate)
        {
            WaitForSeconds pauseBetweenImagesWait = new WaitForSeconds(pauseBetweenImages * Time.timeScale);

            //predetermine spacing to ensure equal size and even spacing
            //starting position is a bit odd because of the paramter that scales from the center
            Vector3 entryStartPosition = positionOffset;
            RectTransform entrySize = imageListEntryTemplate.GetComponent<RectTransform>();
            // Entries scale from their center, so the start is moved down by half a height.
            entryStartPosition.y -= entrySize.rect.height * 0.5f;
            float imageCountFloat = imageCount;
            float spacing = entrySize.rect.width + 5f;
            float entriesWidth = imageCountFloat * spacing;
            float parentWidth = entrySize.transform.parent.GetComponent<RectTransform>().rect.width;
            // Example: width 100 and 4 images give spacing 105 and a total of 420. If the parent
            // is 300 wide, spacing becomes (300 - 100) / 4 = 50 and the x positions are -75, -25,
            // 25 and 75.
            if (parentWidth < entriesWidth)
            {
                spacing = (parentWidth - entrySize.rect.width) / imageCountFloat;
            }
            entryStartPosition.x -= ((imageCountFloat - 1) * spacing) * 0.5f;

            //Do actual spawning and animation
            for (int i = 0; i < imageCount; ++i)
            {
                GameObject newEntry = GameObject.Instantiate(imageListEntryTemplate);
                // Images go in the score rows' container; false keeps the local layout values.
                newEntry.transform.SetParent(scoreEntryTemplate.transform.parent, false);
                RectTransform newRectTransform = Find.ComponentOnGameObject<RectTransform>(this, newEntry);
                newRectTransform.anchoredPosition3D = entryStartPosition;
                newRectTransform.localScale = Vector3.one;
                //increment position
                entryStartPosition.x += spacing;

                //set the image
                Image image = Find.ComponentOnGameObject<Image>(newEntry);
                image.sprite = imageList[i].image;


                //start animating the image
                newEntry.SetActive(true);
                // Each image starts at 1.5 and shrinks to 1 over 0.2 s, the same as the pause
                // between images, so it settles as the next one appears.
                newRectTransform.localScale = Vector3.one * 1.5f; //startingScale
                LeanTween.scale(newRectTransform, Vector2.one, pauseBetweenImages);

                //Kick off audio for each item
                if (!string.IsNullOrEmpty(score.imageListAudio))
                {
                    MasterAudio.PlaySound3DAtTransform(score.imageListAudio, transform);
                }


                //wait between images
                yield return pauseBetweenImagesWait;
            }

            //decrement position to prepare for next item
            positionOffset.y -= entrySize.rect.height;

            //wait for last image to animate about 1/3
            yield return pauseBetweenEntriesWait;
        }

        //scores
        List<FinalScore.ScoreEntry> scores = score.Scores;
        for (int i = 0; i < scores.Count; ++i)
        {
            GameObject newScore = GameObject.Instantiate(scoreEntryTemplate);
            newScore.transform.SetParent(scoreEntryTemplate.transform.parent, false);

            // The row is placed at the current offset; the offset moves down only after the pause.
            Find.ComponentOnGameObject<RectTransform>(this, newScore).anchoredPosition3D = positionOffset;
            ((RectTransform)newScore.transform).localScale = Vector3.one;

            Text newScoreHeading = Find.ComponentOnChild<Text>(this, newScore, "Heading");
            newScoreHeading.text = scores[i].heading;
            // The same variable is reused for the Score child.
            newScoreHeading = Find.ComponentOnChild<Text>(this, newScore, "Score");
            newScoreHeading.text = scores[i].score;

            newScore.SetActive(true);
            MasterAudio.PlaySound3DAtTransformAndForget("ScoreBoardHit", transform);

            yield return pauseBetweenEntriesWait;
            RectTransform rectTransform = newScore.GetComponent<RectTransform>();
            positionOffset.y -= rectTransform.rect.height;
        }

        //total score
        Find.ComponentOnGameObject<RectTransform>(this, totalObject).anchoredPosition3D = positionOffset;
        Text totalText = Find.ComponentOnChild<Text>(this, totalObject, "Score");
        MasterAudio.PlaySound3DAtTransformAndForget("ScoreBoardStar", transform);

        if (!score.SkipBonusBarAnimation)
        {
            MasterAudio.PlaySound3DAtTransformAndForget("ScoreCounter03", transform, 1f, null, 1f);
            MasterAudio.PlaySound3DAtTransformAndForget("ScoreCounter02", transform);
        }
        float totalScore = score.TotalScore;
        // Starts at a formatted 0 so the tween can count up.
        totalText.text = formatTotalScore(0);
        totalObject.SetActive(true);

        positionOffset.y -= totalObject.GetComponent<RectTransform>().rect.height;

        //local record
        RectTransform localRecordTransform = Find.ComponentOnGameObject<RectTransform>(this, localRecordObject);
        localRecordTransform.anchoredPosition3D = positionOffset;
        LocalizedText localRecordScoreText = Find.ComponentOnChild<LocalizedText>(this, localRecordObject, "Score");

        string key = GetRecordPlayerPrefKey(string.Format("{0}_{1}{2}", "highscore", gameID.ToString(), levelID));
        // A stored record is shown at once; UpdateLocalRecordDisplay updates it when the animation
        // ends.
        if (PlayerPrefs.HasKey(key))
        {
            localRecord = PlayerPrefs.GetFloat(key);
            localRecordScoreText.ShowRawText(formatTotalScore(localRecord.Value));
            localRecordObject.SetActive(true);
        }

        //animate the bonus bar and score count and then complete after
        if (!score.SkipBonusBarAnimation)
        {
            // Highest tier celebrated so far; starting at -1 lets the first frame celebrate tier
            // 0.
            int lastFilledLevel = -1;
            // Called every tween frame with the tier index plus a fraction. The loop celebrates
            // every tier crossed since the last frame, so a jump from 0.8 to 2.1 celebrates tiers
            // 1 and 2 in order. With the tester's tiers and 9 collected tickets, the totals become
            // 10, then 13.
            System.Action<float> onTotalScoreChanged = (levelWithFraction) =>
            {
                //Set tickets
                while (lastFilledLevel < (int)levelWithFraction)
                {
                    ++lastFilledLevel;
                    CelebrateBonusTier(lastFilledLevel);
                }

                bonusMeter.SetLevel(levelWithFraction);

                // Past the last tier the text stops updating until the completion callback writes
                // the exact total.
                if (lastFilledLevel < score.BonusTiers.Count)
                {
                    float amount = score.GetScoreForTier(levelWithFraction);
                    totalText.text = formatTotalScore(amount);
                }
            };

            System.Action onAnimationCompleted = () =>
            {
                totalText.text = formatTotalScore(totalScore);
                UpdateTicketRewardMultiplier();
                UpdateLocalRecordDisplay(gameID, levelID, localRecordScoreText);
            };

            int? bonusTier = score.GetBonusTierForScore(score.TotalScore);
            float progress = score.GetProgress(bonusTier.GetValueOrDefault(0), totalScore);
            // The destination is the tier index plus the progress fraction: tier 2 with progress
            // 0.5 stops the meter at 2.5. It is capped at the tier count.
            float destinationScore = bonusTier.GetValueOrDefault(0) + progress;
            if (destinationScore > score.BonusTiers.Count)
            {
                destinationScore = score.BonusTiers.Count;
            }
            // Eases out over 3 s and ignores time scale, so it still runs when the game is paused.
            LeanTween.value(gameObject, onTotalScoreChanged, 0f, destinationScore, bonusBarGrowTime)
                .setOnComplete(onAnimationCompleted)
                .setEase(LeanTweenType.easeOutSine).setIgnoreTimeScale(true);
        }
        else
        {
            totalText.text = formatTotalScore(totalScore);
            UpdateTicketRewardMultiplier();
            UpdateLocalRecordDisplay(gameID, levelID, localRecordScoreText);
        }

        // The ticket animation runs alongside the tween.
        if (score.TotalTickets > 0)
        {
            ticketWithParticles.SetActive(true);
            animator.SetTrigger("PlayTicketAnimation");
        }

        // Clicks are enabled after this pause whether or not the bonus tween has finished.
        yield return new WaitForSeconds(pauseBeforeEnableClick * Time.timeScale);
        SetClickEnabled(true);
    }

    void UpdateTicketRewardMultiplier()
    {
        int ticketRewardMultiplier = score.TicketRewardMultiplier;
        // Only a multiplier of exactly 2 gets the frenzy display.
        if (ticketRewardMultiplier == 2)
        {
            // Show the collected plus bonus tickets, flash an animation,
            // wait a litle bit, then show the total.

            totalTicketCount.SetCount(score.TicketsCollected + score.BonusTickets);
            ticketFrenzy2x.SetActive(true);
            // After 0.5 s the total shows TotalTickets. The call is bound to gameObject, so the
            // cancel in OnDestroy stops it.
            LeanTween.delayedCall(gameObject, 0.5f, () => totalTicketCount.SetCount(score.TotalTickets));
        }
        else
        {
            totalTicketCount.SetCount(score.TotalTickets);
        }
    }

    void UpdateLocalRecordDisplay(Minigame.Name gameID, string levelID, EvbeDex.LocalizedText localRecordScoreText)
    {
        //check local record overwrite or display current
        if (localRecord == null || score.compareScores(score.TotalScore, localRecord.Value) > 0)
        {
            // Reached when no record is stored or compareScores is positive. The heading is hidden
            // and the current total is saved under the same key that ShowScores read.
            localRecordScoreText.ShowString("Scoreboard/NewRecord");
            Text localRecordLabel = Find.ComponentOnChild<Text>(this, localRecordObject, "Heading");
            localRecordLabel.enabled = false;
            SaveNewLocalRecord(score.TotalScore, string.Format("{0}_{1}{2}", "highscore", gameID.ToString(), levelID));
        }
        else
        {
            localRecordScoreText.ShowRawText(formatTotalScore((float)localRecord));
        }
        // The row is shown in both branches, including the first play, when it was still hidden.
        localRecordObject.SetActive(true);
    }

    private void SaveNewLocalRecord(float totalScore, string gameHighscoreKey)
    {
        string key = GetRecordPlayerPrefKey(gameHighscoreKey);
        PlayerPrefs.SetFloat(key, totalScore);
    }

    /// <summary>
    /// Counts are set to the tier's bonusTickets, not added to it. Tier 0 only updates the counts;
    /// higher tiers also spawn the effect in ticketGroup[tier - 1] and swap that icon for its
    /// ticket group.
    /// </summary>
    private void CelebrateBonusTier(int tier)
    {
        if (tier >= score.BonusTiers.Count)
            return;

        int total = score.BonusTiers[tier].bonusTickets;
        bonusTicketCount.SetCount(total);
        totalTicketCount.SetCount(total + score.TicketsCollected);
        particleCounter.SetActive(true);
        if (tier <= 0)
            return;

        GameObject spawn = GameObject.Instantiate(ticketSpawnEffectPrefab);
        Transform spawnTransform = spawn.transform;
        spawnTransform.parent = ticketGroup[tier - 1].transform;
        spawnTransform.localPosition = Vector3.zero;
        spawnTransform.localScale = Vector3.one;
        spawnTransform.localRotation = Quaternion.identity;

        ticketGroupIcon[tier - 1].SetActive(false);
        ticketGroup[tier - 1].SetActive(true);

    }

    /// <summary>
    /// Animates the board out, then returns to the world or, in pass-and-play mode, restarts for
    /// the next player.
    /// </summary>
    private void HideAndExit()
    {
        boardAnim.SetBool("UIBoardShow", false);
        MasterAudio.PlaySound("AirWhoosh");

        PassAndPlay pap = EvbeDex.SingletonBehavior<PassAndPlay>.Instance;
        if (!pap.PassAndPlayModeActive)
        {
            Universe.ShowWorld();
        }
        else
        {
            pap.RestartGameForNextPlayer();
        }
    }


    private void SetClickEnabled(bool enable)
    {
        clickEnabled = enable;
        continuePrompt.SetActive(clickEnabled);
    }
}
