/*
 * Plays a 3D sound that follows this object when its forward or up axis turns fast enough. Each
 * frame adds the angle turned since the previous frame to a running total. The total is then
 * tested against a rate threshold over a window that resets after a sound plays or once the window
 * grows too long.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class MovementSound : MonoBehaviour {

  public enum vectorDirection {forward, up};
  public vectorDirection directionToAccumalateMovementIn;
  Vector3 lastVector;
  float accumulatedRotation;
  float accumulatedRotationTime;
  public float minAccumulationTime = 0.25f;
  public float maxAccumulationTime = 0.5f;
  public float minDegreesPerSecond = 30f;
  public string soundGroupName = string.Empty;

  Vector3 GetTransformDirectionVector() {
    switch (directionToAccumalateMovementIn) {
      case vectorDirection.forward:
        return transform.forward;
      case vectorDirection.up:
        return transform.up;
    }
    return transform.forward;
  }

  void Update () {
    Vector3 currentVector = GetTransformDirectionVector();
    accumulatedRotation += Vector3.Angle(lastVector, currentVector);
    accumulatedRotationTime += Time.deltaTime;
    // The window must hold at least minAccumulationTime of samples, and the average turn rate must
    // reach minDegreesPerSecond. With the defaults, 0.25 s needs 7.5 degrees and 0.4 s needs 12; a
    // window that reaches 0.5 s without a sound is discarded.
    if (accumulatedRotationTime >= minAccumulationTime && accumulatedRotation >= minDegreesPerSecond * accumulatedRotationTime) {
      MasterAudio.PlaySound3DFollowTransform(soundGroupName, transform);
      ResetAccumulatedRotation();
    } else if (accumulatedRotationTime >= maxAccumulationTime) {
      ResetAccumulatedRotation();
    }
    lastVector = currentVector;
  }

  void ResetAccumulatedRotation() {
    accumulatedRotation = 0f;
    accumulatedRotationTime = 0f;
  }
}
