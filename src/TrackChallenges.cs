/*
 * Per-track inspector lists of challenge replays and their speed settings, both read by challenge
 * index.
 */
using UnityEngine;

public class TrackChallenges : MonoBehaviour
{
    [SerializeField]
    public TiltCarReplay[] challengeReplays;

    [SerializeField]
    public PidgeyChallengeSettings[] challengeSettings;

    void Start()
    {

    }

    /// <summary>
    /// An index outside the array throws IndexOutOfRangeException, and the settings array is
    /// indexed the same way.
    /// </summary>
    public TiltCarReplay GetChallenge(int challengeIndex)
    {
        return challengeReplays[challengeIndex];
    }

    public PidgeyChallengeSettings getChallengeSettings(int challengeIndex)
    {
        return challengeSettings[challengeIndex];
    }
}
