/*
 * Keeps each track's challenge progress in PlayerPrefs under a per-track key, where -1 marks a
 * locked track and any other value is the index of the challenge reached. Awake takes the track
 * count from the PidgeySelectTrackItem children, seeds any missing keys, then recomputes the
 * locks. Locks are recomputed again when a challenge is completed and when an unlockable inventory
 * item changes, and the latter also refreshes every board's visuals.
 */
using EvbeDex;
using UnityEngine;

public class PidgeyChallengeTracker : SingleInstanceBehavior<PidgeyChallengeTracker>
{
    public const int numberOfChallengesPerTrack = 3;
    const int lockedTrack = -1;

    /// <summary>
    /// Equals the number of select-track boards, so keys are seeded and checked only for indices 0
    /// up to this count minus one.
    /// </summary>
    int numberOfTracks;

    PidgeySelectTrackItem[] selectTrackBoards;

    public override void Awake()
    {
        base.Awake();

        selectTrackBoards = GetComponentsInChildren<PidgeySelectTrackItem>(true);
        numberOfTracks = selectTrackBoards.Length;

        SetupDefaultPlayerPrefValues();
        UpdateAllTracksLockStatus();
    }

    void Start()
    {
        Signals.InventoryItemChanged.Dispatched += OnInventoryItemChanged;
    }

    void OnInventoryItemChanged(InventoryCatalogue.ItemID itemID)
    {
        if (ItemCatalogue.GetCategory(itemID) == ItemCategory.Unlockable)
        {
            UpdateAllTracksLockStatus();

            for (int i = 0; i < selectTrackBoards.Length; i++)
            {
                selectTrackBoards[i].UpdateVisuals();
            }
        }
    }

    /// <summary>
    /// Set up initial challenge tracking values in PlayerPrefs, only if they don't already exist.
    /// Namely:
    /// Track 0 - Unlocked
    /// Track 1+ - Locked
    /// </summary>
    void SetupDefaultPlayerPrefValues()
    {
        // Track 0 is seeded at challenge 0 before the loop, so the loop finds its key already
        // present and seeds only tracks 1 and up as locked. Existing values are never overwritten,
        // so saved progress survives.
        string prefKey = GeneratePlayerPrefKey(0);
        if (!PlayerPrefs.HasKey(prefKey))
        {
            PlayerPrefs.SetInt(prefKey, 0);
        }

        for (int i = 0; i < numberOfTracks; i++)
        {
            prefKey = GeneratePlayerPrefKey(i);
            if (!PlayerPrefs.HasKey(prefKey))
            {
                PlayerPrefs.SetInt(prefKey, lockedTrack);
            }
        }
    }

    string GeneratePlayerPrefKey(int trackIndex)
    {
        return string.Format("PidgeyTrack{0}CurrentChallenge", trackIndex);
    }

    string GetPlayerPrefKey(int trackIndex)
    {
        return GeneratePlayerPrefKey(trackIndex);
    }

    /// <summary>
    /// A missing key reads as 0 and so counts as unlocked.
    /// </summary>
    public bool IsTrackUnlocked(int trackIndex)
    {
        string prefKey = GetPlayerPrefKey(trackIndex);
        int currentValue = PlayerPrefs.GetInt(prefKey);

        return (currentValue != lockedTrack);
    }

    public int GetCurrentChallengeOnTrack(int trackIndex)
    {
        string prefKey = GetPlayerPrefKey(trackIndex);
        return PlayerPrefs.GetInt(prefKey);
    }

    /// <summary>
    /// Advances only when the completed challenge is the current one, e.g. progress 1 with
    /// challengeIndex 1 becomes 2, while replaying challenge 0 leaves it at 1. Locks are recomputed
    /// either way, so finishing a challenge can unlock the next track.
    /// </summary>
    public void SetChallengeComplete(int trackIndex, int challengeIndex)
    {
        string prefKey = GetPlayerPrefKey(trackIndex);
        int currentValue = PlayerPrefs.GetInt(prefKey);
        if (currentValue == challengeIndex)
        {
            PlayerPrefs.SetInt(prefKey, currentValue + 1);
            PlayerPrefs.Save();
        }

        UpdateAllTracksLockStatus();
    }

    private void UpdateAllTracksLockStatus()
    {
        for (int i = 0; i < numberOfTracks; i++)
        {
            UpdateTrackLockStatus(i);
        }
    }

    /// <summary>
    /// Tracks 1 and 2 unlock in sequence, tracks 3 to 5 follow ownership of the level pack, and
    /// track 0 and any index above 5 keep their stored value.
    /// </summary>
    private void UpdateTrackLockStatus(int trackIndex)
    {
        string prefKey = GetPlayerPrefKey(trackIndex);
        var progress = GetCurrentChallengeOnTrack(trackIndex);
        var FirstTrackStart = 0;

        switch (trackIndex)
        {
            case 1:
            case 2:
                // If this track is already unlocked, we don't need to update the current challenge
                if (progress != lockedTrack)
                {
                    return;
                }

                // The previous track opens this one once it has at least one completed challenge,
                // e.g. track 0 at progress 1 sets track 1 to 0. A track that is already open is
                // never relocked by this case.
                var previousTrackProgress = GetCurrentChallengeOnTrack(trackIndex - 1);
                if (previousTrackProgress > FirstTrackStart)
                {
                    // Unlock the track
                    PlayerPrefs.SetInt(prefKey, FirstTrackStart);
                    PlayerPrefs.Save();
                }
                break;

            // Without the pack these tracks are reset to locked on every check, which discards
            // their progress. With the pack, a locked track opens at challenge 0 and an open track
            // keeps its progress.
            case 3:
            case 4:
            case 5:
                //If you already bought the pack and this track is locked then gave the first challenge
                if (Inventory.Instance.HasBoughtPidgeyLevelPack())
                {
                    if (progress == lockedTrack)
                    {
                        PlayerPrefs.SetInt(prefKey, FirstTrackStart);
                        PlayerPrefs.Save();
                    }
                }
                else
                {
                    //If you didnt buy the pack lock the track
                    PlayerPrefs.SetInt(prefKey, lockedTrack);
                    PlayerPrefs.Save();
                }
                break;

            default:
                break;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // Removes the handler added in Start so the signal no longer calls a destroyed tracker.
        Signals.InventoryItemChanged.Dispatched -= OnInventoryItemChanged;
    }
}
