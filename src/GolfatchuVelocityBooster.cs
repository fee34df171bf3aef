/*
 * While a rigidbody stays in the trigger, pushes it further along its current direction whenever
 * it moves slower than a threshold. The push can be limited to bodies moving down or to bodies
 * moving up. A particle effect keeps playing at the body's position, raised by an offset, and
 * stops when the body leaves.
 */
using EvbeDex;
using DarkTonic.MasterAudio;
using UnityEngine;

public class GolfatchuVelocityBooster : MonoBehaviour {
    public GolfatchuVelocityBoosterMode boosterMode;
    public float lowVelocitySqrTreshold;
    public float accelerationBoostForce;

    public ParticleSystem particleEffect;
    public float particleEffectYOffset;

    private void OnTriggerStay(Collider other) {
        var otherRigidbody = other.GetComponent<Rigidbody>();

        if (otherRigidbody != null) {
            // A vertical velocity of exactly 0 passes both filters.
            if ((boosterMode == GolfatchuVelocityBoosterMode.NegativeYVelocityOnly && otherRigidbody.velocity.y > 0) ||
                (boosterMode == GolfatchuVelocityBoosterMode.PositiveYVelocityOnly && otherRigidbody.velocity.y < 0)) {
                return;
            }

            // The threshold is compared against squared speed, so a value of 4 boosts speeds under
            // 2. A body at rest has a zero normalized velocity and gets no push.
            if (otherRigidbody.velocity.sqrMagnitude < lowVelocitySqrTreshold){
                otherRigidbody.AddForce(otherRigidbody.velocity.normalized * accelerationBoostForce, ForceMode.Acceleration);
            }

            if (particleEffect != null) {
                var main = particleEffect.main;
                // World simulation space keeps particles already emitted from following the effect
                // as it is moved each frame.
                main.simulationSpace = ParticleSystemSimulationSpace.World;

                if (particleEffect.isPaused || particleEffect.isStopped) {
                    particleEffect.Play();
                }

                particleEffect.transform.position = other.transform.position + new Vector3(0, particleEffectYOffset);
            }
        }

    }

    private void OnTriggerExit(Collider other) {
        
        var otherRigidbody = other.GetComponent<Rigidbody>();
        if (otherRigidbody != null) {
            if (particleEffect != null) {
                particleEffect.Stop();
            }
        }
    }
}
