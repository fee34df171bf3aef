/*
 * Overwrites only the world Y of the cached transform in every LateUpdate.
 */
using UnityEngine;

public class FixY : MonoBehaviour
{
    [Tooltip("Global Y to keep this object at")]
    [SerializeField]
    public float y;

    private Transform myTransform;

    void Start()
    {
        myTransform = transform;
    }

    void LateUpdate()
    {
        // Position returns a struct copy, so the changed value must be assigned back below.
        Vector3 temp = myTransform.position;
        temp.y = y;

        myTransform.position = temp;
    }
}
