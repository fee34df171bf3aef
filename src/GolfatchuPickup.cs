/*
 * Collectible triggered by the ball: it dispatches PickUp with itself, swaps its visual for a
 * particle effect, and a second later hides the particles and deactivates its parent object. Only
 * colliders tagged Ball count. OnDestroy cancels the pending delayed call.
 */
using UnityEngine;
using BelvaNia;

public class GolfatchuPickup : MonoBehaviour {
    public enum Type {
        small = 50,
    }

    public static Signal<GolfatchuPickup> PickUp = new Signal<GolfatchuPickup>(6100, Signals.localQueue);

    public Type type;

    private Transform particles;
    private Transform visualRoot;

    void Awake() {
        particles = transform.Find("ParticleStars");
        visualRoot = transform.Find("VisualRoot");
    }

    public void OnTriggerEnter(Collider other) {
        if (!other.CompareTag("Ball")) {
            return;
        }
        PickUp.DispatchImmediately(this);
        visualRoot.gameObject.SetActive(false);
        particles.gameObject.SetActive(true);

        LeanTween.delayedCall(gameObject, 1, delegate () {
            particles.gameObject.SetActive(false);
            transform.parent.gameObject.SetActive(false);
        });
    }

    private void OnDestroy() {
        LeanTween.cancel(gameObject);
    }

}
