using UnityEngine;

public class CirclePositioning : MonoBehaviour
{
    public Transform centerPosition; // Empty GameObject at plane level
    public float timeForOneLap = 20f; // Time for one complete lap in seconds
    public float radius = 10f; // Radius of the circle (you can adjust this)
    public float altitudeSpeed = 0.5f; // Speed at which the object moves up and down
    public float amplitude = 1.0f;
    void Update()
    {
        // Calculate the period for a half circle
        float period = timeForOneLap / 2f;

        // Calculate the angle in radians for the current time
        float angle = Mathf.PI / period * Time.time;

        // Calculate the new position on the horizontal plane
        float x = Mathf.Cos(angle) * radius + centerPosition.position.x;
        float z = Mathf.Sin(angle) * radius + centerPosition.position.z;

        // Calculate the new position on the vertical axis (altitude)
        float y = centerPosition.position.y + Mathf.Cos(Time.time * altitudeSpeed) * amplitude;

        // Set the object's position
        transform.position = new Vector3(x, y, z);

        // Calculate the rotation to face the direction of movement
        transform.rotation = Quaternion.Euler(0f, 180f - (360f / (2 * Mathf.PI)) * angle, 0f);
    }
}
