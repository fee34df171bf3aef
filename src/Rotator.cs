/*
 * Spins the transform every frame about a serialized local axis at speed degrees per second.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    [SerializeField]
    private Vector3 axis = Vector3.zero;

    [SerializeField]
    private float speed = 1f;

    private Transform myTransform;

    void Start ()
    {
        myTransform = transform;
    }

    void Update ()
    {
        myTransform.Rotate (axis, speed * Time.deltaTime);
    }
}
