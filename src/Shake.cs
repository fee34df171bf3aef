/*
 * Rocks the object back and forth around its local Z axis with LeanTween while it is enabled. X
 * and Y stay at their starting values.
 */
using UnityEngine;

public class Shake : MonoBehaviour {

    // animation config parameters set in the editor

    public float rotLeft = 0f;
    public float rotRight = 0f;
    public float rotDuration = 0f;

    // animation state variables

    private int dir = 0;
    private Vector3 initialRot;
    private float rX, rY;

    // standard unity callbacks

    void Awake() {
        initialRot = transform.localRotation.eulerAngles;

        rX = initialRot.x;
        rY = initialRot.y;
    }

    void OnEnable() {
        // The first swing covers half the duration, from rest to rotLeft. dir is then -1, so the
        // first call to Rot flips it and swings right.
        LeanTween.rotateLocal(gameObject, new Vector3(rX, rY, rotLeft), rotDuration / 2)
            .setOnComplete(Rot);
        dir = -1;
    }

    void Rot() {
        dir = -dir;
        float rZ = (dir < 0) ? rotLeft : rotRight;
        // Each completed swing calls Rot again, which alternates between rotRight and rotLeft
        // until the object is disabled.
        LeanTween.rotateLocal(gameObject, new Vector3(rX, rY, rZ), rotDuration)
            .setOnComplete(Rot);
    }

    void OnDisable() {
        // This cancels every LeanTween on the object, including any that Shake did not start.
        LeanTween.cancel(gameObject);
    }
}
