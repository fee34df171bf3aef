/*
 * Maps the Rigidbody's speed to a Master Audio group's pitch or volume on each physics step. The
 * speed is smoothed and normalised between velocityMin and velocityMax. It is then shaped by curve
 * and scaled into outMin..outMax before being sent to groupName.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class VelocityToSound : MonoBehaviour {

    [SerializeField] private OutType outType;
    [SerializeField] private string groupName = string.Empty;

    [SerializeField] private float outMin;
    [SerializeField] private float outMax = 3;

    [SerializeField] private float velocityMin;
    [SerializeField] private float velocityMax = 50;

    [SerializeField] private AnimationCurve curve;
    [SerializeField] private int smoothSamples;

    private Rigidbody myRigidBody;

    private float velocityRange;
    private float soundRange;

    private float velocitySmoothValue;
    private float velocitySmoothSamples;

    private void Awake() {
        myRigidBody = GetComponent<Rigidbody>();

        velocityRange = velocityMax - velocityMin;
        soundRange = outMax - outMin;

        velocitySmoothSamples = smoothSamples;
        velocitySmoothValue = 0;
    }

    private void FixedUpdate() {
        SmoothSamples(myRigidBody.velocity.magnitude);
        float soundValue = GetOutValue();

        switch (outType) {
            case OutType.Pitch:
                DarkTonic.MasterAudio.MasterAudio.ChangeVariationPitch(groupName, true, string.Empty, soundValue);
                break;
            case OutType.Volume:
                DarkTonic.MasterAudio.MasterAudio.SetGroupVolume(groupName, soundValue);
                break;
        }
    }

    private float GetOutValue() {
        // With the defaults of 0 and 50, a smoothed speed of 25 gives 0.5; speeds outside the
        // range clamp to 0 or 1.
        float rangeValue = Mathf.Clamp01((velocitySmoothValue - velocityMin) / velocityRange);

        // Without a curve, the 0–1 value is returned unscaled, not mapped into outMin..outMax.
        if (curve == null)
            return rangeValue;

        float evaluatedCurve = (curve.Evaluate(rangeValue));
        // With a linear curve and the defaults outMin 0 and outMax 3, the 0.5 above becomes 1.5.
        return outMin + (evaluatedCurve * soundRange);
    }

    private void SmoothSamples(float newSample) {
        // With smoothSamples at 0, the raw speed is used directly.
        if (smoothSamples == 0) {
            velocitySmoothValue = newSample;
            return;
        }

        // This swaps one average-sized share for the new sample, giving value + (new − value)/n.
        // Example: n = 4, value 10, new sample 18: (40 − 10 + 18)/4 = 12.
        float velocitySmoothTotal = (velocitySmoothValue * velocitySmoothSamples);
        velocitySmoothTotal -= velocitySmoothValue;
        velocitySmoothTotal += newSample;

        velocitySmoothValue = (velocitySmoothTotal / velocitySmoothSamples);
    }

    public enum OutType {
        Volume,
        Pitch
    }

}
