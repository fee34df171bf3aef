using UnityEngine;

/// <summary>
/// Ensures an object stays at a specific <see cref="distanceFromCamera">distance</see> from the camera.
/// </summary>
public class KeepInFrontOfCamera : MonoBehaviour
{
    /// <summary>
    /// Object will not be moved or turned if already close to the optimal position.
    /// </summary>
    private const float allowedDistanceFromOptimal = 0.15f;
    public float distanceFromCamera = 0.5f;

    /// <summary>
    /// Make sure that any changes to the transform of the main camera don't look jarring.
    /// This is most noticeable if the camera has been configured to update on physics steps.
    /// </summary>
    private void LateUpdate()
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return;
        }

        Transform ct = cam.transform;
        Transform thisTransform = transform;

        // Calculate where the object should be and check how far away it really is.
        Vector3 optimalAbsolutePosition = ct.position + ct.TransformDirection(Vector3.forward * distanceFromCamera);
        float distanceFromOptimal = (optimalAbsolutePosition - thisTransform.position).sqrMagnitude;
        if (distanceFromOptimal <= (allowedDistanceFromOptimal * allowedDistanceFromOptimal))
        {
            return;
        }

        // Set the position and rotation without using lerp or slerp to ensure it is always in front of the camera.
        thisTransform.position = optimalAbsolutePosition;

        // quaternion.LookRotation expects a forward vector.
        Vector3 forward = optimalAbsolutePosition - ct.position;
        thisTransform.rotation = Quaternion.LookRotation(forward);
    }
}
