/*
 * Static helpers that shift an angle above 180 or below -180 by 360 degrees and then scale it,
 * e.g. 270 with dampen 0.5 becomes -90 and then -45. The vector form does this on all three axes,
 * including y.
 */
using UnityEngine;

public class TCMath : MonoBehaviour
{

    public static float DampenRotation(float angle, float dampen)
    {
        if (angle > 180f)
        {
            angle -= 360;
        }
        else if (angle < -180f)
        {
            angle += 360;
        }

        return angle * dampen;
    }

    public static Vector3 DampenRotation(Vector3 rotationVector, float dampen)
    {
        return new Vector3(DampenRotation(rotationVector.x, dampen)
                        , DampenRotation(rotationVector.y, dampen)
                        , DampenRotation(rotationVector.z, dampen));
    }
}
