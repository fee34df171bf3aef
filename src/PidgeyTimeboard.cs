/*
 * Shows the race time on six mechanical wheels. It subscribes to raceTimeUpdated in Awake and
 * unsubscribes in OnDestroy, and each update splits the seconds into digits. Five stepping wheels
 * roll to their new digit with an animation advanced in Update. The hundredths wheel is turned
 * directly to a fractional position, so it spins smoothly.
 */
using UnityEngine;
using System;

public class PidgeyTimeboard : MonoBehaviour
{
    /// <summary>
    /// Ten digits around a full turn: 360 / 10.
    /// </summary>
    private const float degreesPerDigit = 36f;

    // the wheel that represents 1/100's of a second
    private FreeSpinningWheel wheel5;

    // the five wheels that display minutes, seconds and tenths
    private SteppingWheel wheel0, wheel1, wheel2, wheel3, wheel4;

    // assigned by Unity:
    [Tooltip("Tick animation for minutes and seconds wheels")]
    [SerializeField]
    AnimationCurve slowRollAnimation = AnimationCurve.Linear(0, 0, 1, 1);

    [Tooltip("Tick animation for 1/10 wheel")]
    [SerializeField]
    AnimationCurve fastRollAnimation = AnimationCurve.Linear(0, 0, 1, 1);

    [SerializeField]
    float minutesWheelsAnimationLength = 0.8f;

    [SerializeField]
    float secondsWheelsAnimationLength = 0.2f;

    [SerializeField, Range(0, 0.1f)]
    float tenthsWheelAnimationLength = 0.1f;

    void Awake()
    {
        // Children 0 to 5 must be ordered tens of minutes, minutes, tens of seconds, seconds,
        // tenths and hundredths.
        Transform wheelsParent = EvbeDex.Find.ChildTransformByName(this, "PidgeyTimeboardWheel");

        // create six wheel objects
        wheel0 = new SteppingWheel(wheelsParent.GetChild(0), slowRollAnimation, minutesWheelsAnimationLength);
        wheel1 = new SteppingWheel(wheelsParent.GetChild(1), slowRollAnimation, minutesWheelsAnimationLength);
        wheel2 = new SteppingWheel(wheelsParent.GetChild(2), slowRollAnimation, secondsWheelsAnimationLength);
        wheel3 = new SteppingWheel(wheelsParent.GetChild(3), slowRollAnimation, secondsWheelsAnimationLength);
        wheel4 = new SteppingWheel(wheelsParent.GetChild(4), fastRollAnimation, tenthsWheelAnimationLength);
        wheel5 = new FreeSpinningWheel(wheelsParent.GetChild(5));

        PidgeySignals.raceTimeUpdated.Dispatched += OnRaceTimeUpdated;
    }

    private void OnDestroy()
    {
        PidgeySignals.raceTimeUpdated.Dispatched -= OnRaceTimeUpdated;
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;

        wheel0.Update(deltaTime);
        wheel1.Update(deltaTime);
        wheel2.Update(deltaTime);
        wheel3.Update(deltaTime);
        wheel4.Update(deltaTime);
    }

    void OnRaceTimeUpdated(float seconds)
    {
        // Example for 83.25 s: hundredths 8325 % 10 = 5, tenths 832 % 10 = 2, seconds 83 % 10 = 3,
        // tens of seconds 8 % 6 = 2, minutes 1 and tens of minutes 0, showing 01:23.25. The
        // hundredths value keeps its fraction.
        wheel5.SetDigitWithFraction(seconds * 100f % 10);
        wheel4.ScrollToDigit((int)(seconds * 10f) % 10);
        wheel3.ScrollToDigit((int)(seconds) % 10);
        wheel2.ScrollToDigit((int)((seconds / 10f)) % 6);
        wheel1.ScrollToDigit((int)(seconds / 60f) % 10);
        wheel0.ScrollToDigit((int)(seconds / 600f) % 10);
    }

    /// <summary>
    /// Wheel that animates from its current angle to a new digit over a fixed time, shaped by a
    /// curve.
    /// </summary>
    class SteppingWheel
    {
        Transform transform;
        Quaternion originalRotation;

        AnimationCurve rollAnimation;
        float animationLength;

        int targetDigit;
        float currentAngle;

        float animationTime;
        float startAngle;
        float endAngle;

        public SteppingWheel(Transform transform, AnimationCurve rollAnimation, float animationLength)
        {
            this.transform = transform;
            this.originalRotation = transform.rotation;
            this.rollAnimation = rollAnimation;
            this.animationLength = animationLength;
        }

        public void ScrollToDigit(int digit)
        {
            // targetDigit starts at 0, so a first request for 0 leaves the wheel at its original
            // rotation.
            if (digit == targetDigit)
                return;

            targetDigit = digit;
            var target = digit * degreesPerDigit;
            // Wrapping the angle and using DeltaAngle rolls the short way: from digit 9 (324°) to
            // 0, the wheel moves +36° to 360° instead of back 324°.
            currentAngle = currentAngle % 360f;
            startAngle = currentAngle;
            endAngle = currentAngle + Mathf.DeltaAngle(currentAngle, target);

            animationTime = 0f;
        }

        public void Update(float deltaTime)
        {
            if (animationTime < animationLength)
            {
                animationTime = Mathf.Min(animationLength, animationTime + deltaTime);
                // LerpUnclamped lets a curve that overshoots 1 swing the wheel past the digit and
                // back.
                currentAngle = Mathf.LerpUnclamped(startAngle, endAngle, rollAnimation.Evaluate(animationTime / animationLength));
                // Rotation is applied about the X axis on top of the rotation captured at
                // construction.
                transform.rotation = originalRotation * Quaternion.AngleAxis(currentAngle, Vector3.right);
            }
        }
    }

    /// <summary>
    /// Hundredths wheel with no animation: each call sets the angle straight from a fractional
    /// digit, so 7.4 gives 266.4°.
    /// </summary>
    struct FreeSpinningWheel
    {
        public Transform transform;
        public Quaternion originalRotation;

        public FreeSpinningWheel(Transform transform)
        {
            this.transform = transform;
            this.originalRotation = transform.rotation;
        }

        public void SetDigitWithFraction(float digit)
        {
            var d = digit * degreesPerDigit;
            transform.rotation = originalRotation * Quaternion.AngleAxis(d, Vector3.right);
        }
    }
}
