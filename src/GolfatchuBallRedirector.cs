/*
 * While a rigidbody stays in this trigger, turns its velocity toward targetPosition, keeping its
 * current speed.
 */
using UnityEngine;

public class GolfatchuBallRedirector : MonoBehaviour {
    public GameObject targetPosition;

    private void OnTriggerStay(Collider other) {
        var rb = other.GetComponent<Rigidbody>();
        if (rb != null) {
            var mag = rb.velocity.magnitude;
            rb.velocity = (targetPosition.transform.position - rb.transform.position).normalized * mag;
        }
    }
}
