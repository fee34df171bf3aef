/*
 * Bursts sparks and clicks when something collides with this object while the wheel is spinning.
 * The spin flag follows the SpinStarted and SpinEnded signals, subscribed in Start and removed in
 * OnDestroy. Each hit sets the emission rate to 300 for 0.15 s, and Update's countdown sets it
 * back to zero. TurnOff stops emission and disables the collider.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class FlipperSparkEmission : EvbeDex.SingleInstanceBehavior<FlipperSparkEmission> {
    private GameObject particleObj;
    private ParticleSystem particleSys;
    /// <summary>
    /// Setting properties on this module copy changes the particle system itself, because Unity's
    /// module structs are handles to it.
    /// </summary>
    private ParticleSystem.EmissionModule emission;
    private Collider emitterCollider;

    private bool wheelIsSpinning;
    private float emitCountdown;

    void Start() {
        particleObj = EvbeDex.Find.ChildByName(this, "FlipperSparks");
        emitterCollider = EvbeDex.Find.ComponentOnChild<Collider>(this, "Cube");
        particleSys = EvbeDex.Find.ComponentOnGameObject<ParticleSystem>(this, particleObj);
        emission = particleSys.emission;
        PsyduckSignals.SpinStarted.Dispatched += OnWheelSpinStarted;
        PsyduckSignals.SpinEnded.Dispatched += OnWheelSpinStopped;
    }

    void Update() {
        if (emitCountdown > 0) {
            emitCountdown -= Time.deltaTime;

            if (emitCountdown <= 0) {
                emission.rateOverTime = 0;
            }
        }
    }

    private void OnWheelSpinStarted() {
        wheelIsSpinning = true;
    }

    private void OnWheelSpinStopped() {
        wheelIsSpinning = false;
    }

    void OnCollisionEnter(Collision coll) {
        if (!wheelIsSpinning) {
            return;
        }

        emission.rateOverTime = 300;
        // A further hit within 0.15 s restarts the window rather than extending it.
        emitCountdown = 0.15f;

        MasterAudio.PlaySound3DAtTransformAndForget("WheelClick", transform);
        MasterAudio.PlaySound3DAtTransformAndForget("Spark", transform);
    }

    public void TurnOff() {
        emission.rateOverTime = 0;
        emitCountdown = 0;
        emitterCollider.enabled = false;
    }

    public override void OnDestroy() {
        base.OnDestroy();

        PsyduckSignals.SpinStarted.Dispatched -= OnWheelSpinStarted;
        PsyduckSignals.SpinEnded.Dispatched -= OnWheelSpinStopped;
    }
}
