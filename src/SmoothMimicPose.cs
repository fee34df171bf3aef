/*
 * Rotates this object every frame toward the rotation of transformToMimic. Each Euler axis is
 * eased on its own with Mathf.SmoothDampAngle, so the object lags behind and settles instead of
 * snapping. Position is not changed. Unscaled delta time is used, so the easing keeps running
 * while Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class SmoothMimicPose : MonoBehaviour
{
    public Transform transformToMimic;

    float rotationVelocityX;    // float refs for Mathf.SmoothDamp when smoothing rotation
    float rotationVelocityY;
    float rotationVelocityZ;

    /// <summary>
    /// Roughly the time it takes to catch up with the target; larger values make the object lag
    /// more.
    /// </summary>
    public float smoothTime = 0.5f;

    void Awake()
    {
        rotationVelocityX = rotationVelocityY = rotationVelocityZ = 0f;
    }

    void Update()
    {
        if (transformToMimic == null)
        {
            return;
        }

        // A NaN velocity would turn every later damped angle into NaN, so all three velocities are
        // reset and the smoothing restarts from rest.
        if (float.IsNaN(rotationVelocityZ))
        {
            rotationVelocityX = rotationVelocityY = rotationVelocityZ = 0;
        }

        Vector3 currentRotation = transform.rotation.eulerAngles;
        Vector3 mimicRotation = transformToMimic.rotation.eulerAngles;
        Vector3 targetRotation = new Vector3(Mathf.SmoothDampAngle(currentRotation.x, mimicRotation.x, ref rotationVelocityX, smoothTime, Mathf.Infinity, Time.unscaledDeltaTime),
                                             Mathf.SmoothDampAngle(currentRotation.y, mimicRotation.y, ref rotationVelocityY, smoothTime, Mathf.Infinity, Time.unscaledDeltaTime),
                                             Mathf.SmoothDampAngle(currentRotation.z, mimicRotation.z, ref rotationVelocityZ, smoothTime, Mathf.Infinity, Time.unscaledDeltaTime));
        Debug.LogFormat("Setting from " + currentRotation + " moving to " + mimicRotation + " to " + targetRotation + " vel " + rotationVelocityX + "," + rotationVelocityY + "," + rotationVelocityZ);
        transform.rotation = Quaternion.Euler(targetRotation);
    }
}
