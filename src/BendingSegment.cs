/*
 * Holds the Inspector settings for one bending chain from firstTransform to lastTransform, plus
 * internal fields that code using the chain fills at run time.
 */
using UnityEngine;

[System.Serializable]
public class BendingSegment
{
    public Transform firstTransform; // bending segment's first transform
    public Transform lastTransform; // bending segment's last transform
    public float bendingMultiplier = 0.6f; // bending multiplier
    public float maxAngleDifference = 30;
    public float maxBendingAngle = 80;
    public float responsiveness = 5;
    /// <summary>
    /// Defaults to 0, unlike the other limits.
    /// </summary>
    public float thresholdAngleDifference;

    // runtime variables; no need to set these
    internal float angleH;
    internal float angleV;
    internal Vector3 dirUp;
    internal Vector3 referenceLookDir;
    internal Vector3 referenceUpDir;
    internal int chainLength;
    internal Quaternion[] origRotations;
}
