/*
 * Pairs a joint with a float effect, editable in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class NonAffectedJoints
{
    public Transform joint;
    public float effect;
}
