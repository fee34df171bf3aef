using UnityEngine;

public class Wheel : MonoBehaviour
{
    public float rotationSpeed;

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(0, 0, rotationSpeed, Space.Self);
    }
}
