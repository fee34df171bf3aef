/*
 * On each physics step, turns the controller orientation into a damped and capped world tilt. It
 * publishes that tilt, the tilted up vector and a roll vector through static properties. While
 * world tilt is inactive the tilt is identity, so TiltUp points straight up and RollForward is
 * zero.
 */
using EvbeDex;
using UnityEngine;

/// <summary>
/// Processes Tilt Ball Rails input specifics - tilt
/// </summary>
public class TCInput : SingleInstanceBehavior<TCInput>
{
    public static Quaternion WorldTilt { get; private set; }
    public static Vector3 TiltUp { get; private set; }
    public static Vector3 RollForward { get; private set; }

    /// <summary>
    /// Largest tilt in degrees on x and z after damping; it also sets the scale used for the roll
    /// vector.
    /// </summary>
    const float maxTilt = 12f;

    bool worldTiltActive;

    void FixedUpdate()
    {
        UpdateValues(GarteTro.Instance.GetOrientation());
    }

    public void SetWorldTiltActive(bool value)
    {
        worldTiltActive = value;
    }

    void UpdateValues(Quaternion orientation)
    {
        // Adds a fixed 4 degree offset on x before damping.
        Vector3 worldTilt = orientation.eulerAngles + new Vector3(4f, 0f, 0f);
        Vector3 dampedWorldTilt = DampenAndCapRotation(worldTilt, 0.8f);
        if (worldTiltActive)
        {
            WorldTilt = Quaternion.Euler(dampedWorldTilt);
        }
        else
        {
            WorldTilt = Quaternion.identity;
        }

        TiltUp = WorldTilt * Vector3.up;
        RollForward = CalculateRoll();
    }

    /// <summary>
    /// Rebases x and z from the 0 to 360 range into -180 to 180, scales them by dampen, then clamps
    /// them to plus or minus maxTilt. For example, x 354 becomes -6 and then -4.8, while z 30
    /// becomes 24 and then clamps to 12.
    /// </summary>
    Vector3 DampenAndCapRotation(Vector3 controllerOrientation, float dampen)
    {
        // Don't care about y orientation
        controllerOrientation.y = 0;

        // get back to neutral "zero" encoding
        if (controllerOrientation.x > 180)
        {
            controllerOrientation.x -= 360;
        }
        else if (controllerOrientation.x < -180)
        {
            controllerOrientation.x += 360;
        }

        if (controllerOrientation.z > 180)
        {
            controllerOrientation.z -= 360;
        }
        else if (controllerOrientation.z < -180)
        {
            controllerOrientation.z += 360;
        }

        controllerOrientation.x *= dampen;
        controllerOrientation.z *= dampen;
        controllerOrientation.x = Mathf.Clamp(controllerOrientation.x, -maxTilt, maxTilt);
        controllerOrientation.z = Mathf.Clamp(controllerOrientation.z, -maxTilt, maxTilt);

        return controllerOrientation;
    }

    Vector3 CalculateRoll()
    {
        Vector3 normal = TiltUp;

        normal.y = 0;

        // Scale so that the horizontal part of the normal at maximum tilt has a length of one.
        float maxHorizontalLength = Mathf.Sin(maxTilt * Mathf.Deg2Rad);
        // With maxTilt at 12 this divides by about 0.208, so at full tilt the horizontal part of
        // the up vector has about unit length and smaller tilts give shorter vectors.
        normal /= maxHorizontalLength;

        return WorldTilt * normal;
    }

    void OnDrawGizmos()
    {
        DrawPlaneNormalGizmo();
        DrawForwardVector();
    }

    void DrawPlaneNormalGizmo()
    {
        Vector3 p = transform.position;
        Vector3 left = WorldTilt * Vector3.left;
        Vector3 forward = WorldTilt * Vector3.forward;

        Gizmos.DrawLine(p - left, p + left);
        Gizmos.DrawLine(p - forward, p + forward);
        Gizmos.DrawLine(p - TiltUp, p + TiltUp);
    }

    void DrawForwardVector()
    {
        Vector3 p = transform.position;
        Gizmos.DrawLine(p, p + RollForward.normalized);
        Gizmos.DrawSphere(p + RollForward, 0.05f);
    }
}
