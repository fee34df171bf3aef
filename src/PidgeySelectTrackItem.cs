/*
 * Track card in the selection menu. It shows how many of the track's three challenges are done and
 * whether the track is locked, both read from PidgeyChallengeTracker. Start finds the indicators
 * and draws them, and UpdateVisuals can be called again when progress changes. Selecting a locked
 * track opens the purchase board; selecting an unlocked one asks GameState to start the next
 * challenge.
 */
using UnityEngine;

public class PidgeySelectTrackItem : SelectableItem
{
    [SerializeField]
    public int trackIndex;

    GameObject[] challengeIndicator;
    int numChallenges;
    int currentChallenge;

    PackPurchasing packPurchasing;

    void Start()
    {
        // Fixed at three; the children must be named Challenge0 to Challenge2 under
        // SelectionFeedback/ChallengeIndicator.
        numChallenges = 3;
        challengeIndicator = new GameObject[numChallenges];

        for (int i = 0; i < challengeIndicator.Length; i++)
        {
            challengeIndicator[i] = EvbeDex.Find.ChildByName(
                this,
                string.Format("SelectionFeedback/ChallengeIndicator/Challenge{0}", i)
                );
        }
        UpdateVisuals();

        packPurchasing = GetComponentInParent<PackPurchasing>();
    }

    public void UpdateVisuals()
    {
        var tracker = EvbeDex.SingleInstanceBehavior<PidgeyChallengeTracker>.Instance;
        // The count of finished challenges; Select also plays this challenge next, so it uses the
        // value from the latest UpdateVisuals call.
        currentChallenge = tracker.GetCurrentChallengeOnTrack(trackIndex);
        for (int i = 0; i < numChallenges; i++)
        {
            // Indicators below the count turn on: with 2 finished, indicators 0 and 1 show and 2
            // stays off.
            if (i < currentChallenge)
            {
                TurnIndicatorOn(i);
            }
            else
            {
                TurnIndicatorOff(i);
            }
        }

        if (EvbeDex.SingleInstanceBehavior<PidgeyChallengeTracker>.Instance.IsTrackUnlocked(trackIndex))
        {
            UnlockVisually();
        }
        else
        {
            LockVisually();
        }
    }

    void LockVisually()
    {
        SetCanvasElementsLocked(true);

    }

    void UnlockVisually()
    {       
        SetCanvasElementsLocked(false);

    }

    /// <summary>
    /// Swaps the unlocked parts of the card (track name and challenge indicators) for the lock sign
    /// and locked texts. Children are looked up by path on every call.
    /// </summary>
    private void SetCanvasElementsLocked(bool locked)
    {
        GameObject trackText = EvbeDex.Find.ChildByName(this, "SelectionFeedback/Canvas/TrackText");
        GameObject lockedTrackText = EvbeDex.Find.ChildByName(this, "SelectionFeedback/Canvas/LockedTrackText");
        GameObject lockedSign = EvbeDex.Find.ChildByName(this, "SelectionFeedback/Canvas/LockSignBig");
        GameObject lockedBy = EvbeDex.Find.ChildByName(this, "SelectionFeedback/Canvas/LockedByTrack");
        GameObject challeges = EvbeDex.Find.ChildByName(this, "SelectionFeedback/ChallengeIndicator");

        trackText.SetActive(!locked);
        lockedTrackText.SetActive(locked);
        lockedSign.SetActive(locked);
        lockedBy.SetActive(locked);
        challeges.SetActive(!locked);
    }

    void TurnIndicatorOn(int challengeIndex)
    {
        challengeIndicator[challengeIndex].SetActive(true);
    }

    void TurnIndicatorOff(int challengeIndex)
    {
        challengeIndicator[challengeIndex].SetActive(false);
    }

    public override void Select()
    {
        if (!EvbeDex.SingleInstanceBehavior<PidgeyChallengeTracker>.Instance.IsTrackUnlocked(trackIndex))
        {
            // A track with no PackPurchasing parent ignores the selection.
            if(packPurchasing)
                packPurchasing.OpenPurchaseBoard();
            return;
        }

        var challengeToPlay = currentChallenge;
        // A value of 3 means all challenges are done, so the last challenge (index 2) is replayed.
        if (challengeToPlay == 3)
            challengeToPlay -= 1;


        EvbeDex.SingleInstanceBehavior<GameState>.Instance.SelectTrack(trackIndex, challengeToPlay);
        Debug.LogFormat("Pidgey track {0} selected on Challenge {1}.", trackIndex, challengeToPlay);
    }
}
