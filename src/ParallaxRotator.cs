/*
 * Sets this object's rotation around Z to an absolute angle in degrees.
 */
using UnityEngine;

public class ParallaxRotator : MonoBehaviour {
    private Transform myTransform;

    void Start () {
        this.myTransform = transform;
    }

    public virtual void RotateToAngle(float angle) {
        // Vector3.back negates the angle, so 90 gives Euler (0, 0, -90).
        this.myTransform.rotation = Quaternion.Euler(Vector3.back * angle);
    }
}
