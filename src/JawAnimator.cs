/*
 * Turns each loudness value passed to UpdateLoudness into a jaw rotation about rotationVector,
 * between closedAngle and openedAngle. It skips the update whenever a PlayableBodyAnimator on the
 * same object disallows jaw animation. Start closes the jaw by passing zero.
 */
using UnityEngine;
using AudioVisualizer = SpeechPlayback.AudioVisualizer;

/**
 * Animates the jaw of a character based on the loudness of the current audio
 */
public class JawAnimator : AudioVisualizer
{
  #region fields

  private PlayableBodyAnimator playableBodyAnimator;

  [SerializeField] private Transform jawJoint;
  [SerializeField] private float closedAngle;
  [SerializeField] private float openedAngle = 30;
  [SerializeField] private Vector3 rotationVector = Vector3.right;
  [Tooltip("Subtract this amount from the angle to avoid tiny mouth movements")]
  [Range(0.0f, 0.99999f)]
  [SerializeField] private float floor = 0.1f;
  [Tooltip("Expand (>1) or compress (<1) the jaw's angle")]
  [SerializeField] private float expansion = 0.5f;

  #endregion

  #region unity events
  private void Start()
  {
    playableBodyAnimator = GetComponent<PlayableBodyAnimator>();
    UpdateLoudness( 0 );
  }
  #endregion

  #region interface implementation
  public override void UpdateLoudness(float amount)
  {
    bool shouldAnimate = true;
    if (playableBodyAnimator)
    {
      shouldAnimate = playableBodyAnimator.AllowJawAnimation();
    }

    if (shouldAnimate)
    {
      // Example with floor 0.1 and expansion 0.5: loudness 0.55 becomes 0.45 / 0.9 = 0.5, and the
      // square root gives about 0.71. The jaw therefore opens to about 21 degrees with the
      // defaults of 0 and 30.
      amount = Mathf.Max(amount - floor, 0.0f) / (1.0f - floor);
      amount = Mathf.Pow(amount, expansion);
      var angle = closedAngle + (openedAngle - closedAngle) * amount;
      jawJoint.localRotation = Quaternion.Euler( rotationVector * angle );
    }
  }
  #endregion
}
