/*
 * Per-track references that GameState reads once the track's spin finishes: countdown starter,
 * challenge replays, replay controller, lap indicators and an optional win object.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class RaceTrackInfo : MonoBehaviour
{
    [FormerlySerializedAs("countdown")] public CountdownTrackStarter countdownTrackStarter;
    public TrackChallenges             trackChallenges;
    public TiltCarReplayPlaybackController replayController;
    public GameObject[]                lapIndicator;
    public GameObject                  winObject;
}
