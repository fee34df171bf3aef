/*
 * Asset holding three speed factors, which the replay playback controller writes into its speed
 * curve at positions 0, 0.5 and 1.
 */
using UnityEngine;

[CreateAssetMenu]
public class PidgeyChallengeSettings : ScriptableObject
{
    public float CatchupSpeedFactor;
    public float EqualPositionSpeedFactor;
    public float LeadSlowdownSpeedFactor;
}
