/*
 * When an object tagged Player enters the trigger, every ShyBird under this object takes flight
 * and the trigger collider is disabled, so the birds leave only once.
 */
using UnityEngine;

public class BirdTrigger : MonoBehaviour {
    private Collider triggerCollider;
    private ShyBird[] birds;

    void Start() {
        birds = GetComponentsInChildren<ShyBird>();
        triggerCollider = EvbeDex.Find.ComponentOnGameObject<Collider>(this);
    }

    void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
            for (int i = 0; i < birds.Length; i++) {
                birds[i].TakeFlight();
            }

            // Bird trigger should act like a one shot
            triggerCollider.enabled = false;
        }
    }
}
