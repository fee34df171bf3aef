/*
 * Spins the transform about a serialized local axis at a speed chosen once at Start, uniformly
 * between speedMin and speedMax degrees per second.
 */
using UnityEngine;

public class RotatorRandom : MonoBehaviour
{
    [SerializeField]
    private Vector3 axis = Vector3.zero;

    [SerializeField]
    private float speedMin = 1f;

    [SerializeField]
    private float speedMax = 2f;

    private Transform myTransform;
    private float speed;

    void Start ()
    {
        myTransform = transform;
        speed = Random.Range(speedMin, speedMax);
    }

    void Update ()
    {
        myTransform.Rotate (axis, speed * Time.deltaTime);
    }
}
