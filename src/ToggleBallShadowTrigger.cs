/*
 * Sets a ball's ShadowProjector, searched among its children including inactive ones, to a chosen
 * enabled state when the ball enters. It can optionally set the opposite state when the ball
 * exits.
 */
using UnityEngine;

public class ToggleBallShadowTrigger : MonoBehaviour
{
    [SerializeField] private bool shadowEnableValueOnEnter;
    [SerializeField] private bool restoreShadowValueOnExit;

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.CompareTag("Ball")) {
            var shadowProjector = other.GetComponentInChildren<ShadowProjector>(true);
            shadowProjector.enabled = this.shadowEnableValueOnEnter;
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.gameObject.CompareTag("Ball") && this.restoreShadowValueOnExit) {
            var shadowProjector = other.GetComponentInChildren<ShadowProjector>(true);
            // Exit writes the inverse of the enter value, not the state the projector had before
            // the ball entered.
            shadowProjector.enabled = !this.shadowEnableValueOnEnter;
        }
    }
}
