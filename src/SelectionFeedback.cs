/*
 * Stores one tilting part's resting world rotation in Awake, and on each UpdateFeedback turns it a
 * rate-limited step toward that rest pose yawed about world Y.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectionFeedback : MonoBehaviour
{
    private new Transform transform;
    [NonSerialized]
    public Vector3 restingRotationEuler;
    private static Quaternion NOT_SET = new Quaternion(float.NaN, float.NaN, float.NaN, float.NaN);
    [NonSerialized]
    private Quaternion restingRotation = NOT_SET;

    private const float yRotationAngle = 25f;
    private const float rotationCap = 200f;

    [NonSerialized]
    public Vector3 localDisplayPosition;

    private void Awake()
    {
        transform = GetComponent<Transform>();
        restingRotation = transform.rotation;
        restingRotationEuler = restingRotation.eulerAngles;
    }

    public void UpdateFeedback(float yAmount)
    {
        Quaternion desiredRotation = Quaternion.Euler(0f, yAmount * yRotationAngle, 0f) * restingRotation;
        // An amount of 1 means 25 degrees, and at 200 degrees per second that swing takes about
        // 0.125 s, so calls must repeat every frame.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, desiredRotation, Time.deltaTime * rotationCap);
    }
}
