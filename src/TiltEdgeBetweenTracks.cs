/*
 * Each frame copies the world tilt's Euler angles to this object and adds rotationOffset to the Z
 * angle; other code sets the offset, which is not serialized.
 */
using UnityEngine;

public class TiltEdgeBetweenTracks : MonoBehaviour {
    // determined by code:
    [System.NonSerialized]
    public float rotationOffset;

    void Update()
    {
        var currentTilt = TCInput.WorldTilt;
        transform.rotation = Quaternion.Euler(currentTilt.eulerAngles.x, currentTilt.eulerAngles.y, rotationOffset + currentTilt.eulerAngles.z);
    }

}
