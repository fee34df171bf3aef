/*
 * Applies the input world tilt to this object every frame, adding rotationOffset to the Z angle.
 * With hiddenAtStart, the offset starts at 180, so the world stays flipped around Z under the tilt
 * until other code changes rotationOffset.
 */
using UnityEngine;

public class TiltWorld : MonoBehaviour {
    const float angleHiddenStart = 180f;

    // assigned by Unity:
    [SerializeField]
    bool hiddenAtStart = true;

    // determined by code
    Transform myTransform;
    [System.NonSerialized]
    public float rotationOffset;

    void Start()
    {
        myTransform = transform;
        if (hiddenAtStart)
        {
            // Sets the flipped rotation at once; Update then keeps the 180 through rotationOffset.
            myTransform.rotation = Quaternion.Euler(0, 0, angleHiddenStart);
            rotationOffset = angleHiddenStart;
        }
    }

    void Update()
    {
        var currentTilt = TCInput.WorldTilt;
        myTransform.rotation = Quaternion.Euler(currentTilt.eulerAngles.x, currentTilt.eulerAngles.y, rotationOffset + currentTilt.eulerAngles.z);
    }
}
