/*
 * Adds itself to the current course's look-zone list while an object tagged "Ball" is inside its
 * trigger, and removes itself when the ball leaves. In the editor it draws its bounds and an arrow
 * to lookTarget.
 */
using UnityEngine;

public class LookZone : MonoBehaviour {
    public Transform lookTarget;

    /// <summary>
    /// Reset runs in the editor when the component is added or reset, and fills lookTarget with the
    /// only child when there is exactly one.
    /// </summary>
    private void Reset() {
        if (lookTarget == null && transform.childCount == 1) {
            lookTarget = transform.GetChild(0);
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.CompareTag("Ball")) {
            CourseSet.Instance.currentCourse.AddLookZoneToList(this);
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.gameObject.CompareTag("Ball")) {
            CourseSet.Instance.currentCourse.RemoveLookZoneFromList(this);
        }
    }

    private void OnDrawGizmos() {
        DebugExtension.DrawLocalCube(transform, Vector3.one, Color.blue);
        if (lookTarget == null) {
            return;
        }
        DebugExtension.DrawArrow(transform.position, lookTarget.position - transform.position, Color.cyan);
        DebugExtension.DrawPoint(lookTarget.position, 1);
    }
}
