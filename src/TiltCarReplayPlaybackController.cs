/*
 * Spawns one ghost replay car and adjusts its speed by comparing how many checkpoints the ghost
 * and the player have passed. SetReplay loads the run and writes the challenge speed factors into
 * the curve, and Play counts the race's checkpoints and starts the ghost. Each checkpoint passed
 * by either side rescales the ghost's speed. The first time either side reaches the finishing
 * count, the checkpoint gap is recorded.
 */
using EvbeDex;
using UnityEngine;

public class TiltCarReplayPlaybackController : MonoBehaviour
{
    [SerializeField]
    TiltCarReplayPlayback playbackCarPrefab;

    [Tooltip("How speed is affected by how much the player is ahead or behind")]
    [SerializeField]
    AnimationCurve replayPlaybackSpeedCurve;
    [Tooltip("Number of checkpoints the player is ahead or behind at which the speed curve's extreme values are used")]
    [SerializeField]
    int replayPlaybackSpeedHalfRange;

    TiltCarReplayPlayback playbackCarInstance;

    int playerCheckpoint;
    int replayCheckpoint;
    int numCheckpointsNeededToFinishRace;

    /// <summary>
    /// Null until the first side finishes, then the ghost count minus the player count at that
    /// moment, so a negative value means the player was ahead.
    /// </summary>
    int? checkpointWinDelta;

    void Awake()
    {
        SpawnReplayCar();
    }

    void SpawnReplayCar()
    {
        playbackCarInstance = Instantiate(playbackCarPrefab);
        playbackCarInstance.transform.parent = transform;
        
        CheckpointTraveller checkpointTraveller = playbackCarInstance.GetComponentInChildren<CheckpointTraveller>();
        // The ghost's traveller reports its checkpoints here, so ghost progress is counted apart
        // from the player's.
        checkpointTraveller.SetOnNextCheckpoint(OnReplayCheckpoint);
    }
    
    public void SetReplay(TiltCarReplay replay, PidgeyChallengeSettings challengeSettings)
    {
        if (playbackCarInstance)
        {
            playbackCarInstance.SetReplayData(replay);
        }

        Keyframe[] keys = replayPlaybackSpeedCurve.keys;
        // Overwrites the first three curve keys, so the curve needs at least three keys. Positions
        // 0, 0.5 and 1 correspond to the ghost far behind, level with the player and far ahead.
        replayPlaybackSpeedCurve.MoveKey(0, new Keyframe(0f, challengeSettings.CatchupSpeedFactor));
        replayPlaybackSpeedCurve.MoveKey(1, new Keyframe(.5f, challengeSettings.EqualPositionSpeedFactor));
        replayPlaybackSpeedCurve.MoveKey(2, new Keyframe(1f, challengeSettings.LeadSlowdownSpeedFactor));
    }

    public void Play(int numberOfLaps)
    {
        // Calculate how many checkpoints are in a race
        Checkpoint[] checkpoints = FindObjectsOfType<Checkpoint>();
        // Counts every active Checkpoint in the loaded scenes, e.g. 8 checkpoints over 3 laps
        // means 24 are needed to finish.
        int numCheckpoints = checkpoints.Length;
        numCheckpointsNeededToFinishRace = numCheckpoints * numberOfLaps;

        if (playbackCarInstance)
        {
            playbackCarInstance.Play();
        }
    }

    public void ResetToBeginning()
    {
        if (playbackCarInstance)
        {
            playbackCarInstance.ResetToBeginning();
        }
    }

    void OnReplayCheckpoint(Checkpoint cp)
    {
        replayCheckpoint++;
        AdjustReplaySpeed();
        UpdateWinDelta(replayCheckpoint);
    }

    public void PlayerCheckpoint(Checkpoint cp)
    {
        playerCheckpoint++;
        AdjustReplaySpeed();
        UpdateWinDelta(playerCheckpoint);
    }

    void UpdateWinDelta(int checkpointNumber)
    {
        // Records only once, for whichever counter has just reached the total, e.g. the player
        // reaching 24 of 24 while the ghost is at 23 stores -1.
        if (numCheckpointsNeededToFinishRace == checkpointNumber && !checkpointWinDelta.HasValue)
        {
            SaveWinCheckpointDelta();
        }
    }

    void SaveWinCheckpointDelta()
    {
        checkpointWinDelta = replayCheckpoint - playerCheckpoint;
    }

    void AdjustReplaySpeed()
    {
        if (playbackCarInstance)
        {
            // Maps the gap into the 0 to 1 range centred on 0.5, e.g. half range 4 with the ghost
            // 2 ahead gives (2 + 4) / 8 = 0.75, which is nearer the lead slowdown factor. A gap of
            // -4 gives 0, the catch-up factor.
            float deltaCheckpoints = replayCheckpoint - playerCheckpoint;
            deltaCheckpoints += replayPlaybackSpeedHalfRange;
            deltaCheckpoints /= replayPlaybackSpeedHalfRange * 2;

            float speed = replayPlaybackSpeedCurve.Evaluate(deltaCheckpoints);
            playbackCarInstance.speedFactor = speed;
        }
    }

    public int? GetCheckpointWinDelta ()
    {
        return checkpointWinDelta;
    }
}
