using UnityEngine;

public class AvoidHeadPosition : MonoBehaviour {

    public Transform headTransform;
    public Transform moveDirectionTarget;

    public float desiredDistance;
    public float minDistance;

    public float tightness;
    public float maxProximityBoost;
    public float waitBeforeReturning = 1.0f;

    private Vector3 originalPosition;
    private Vector3 moveDirection;

    private float timeLastDistanceIncrease;

    // Use this for initialization
    void Start() {
        originalPosition = transform.position;

        moveDirection = moveDirectionTarget.position - transform.position;
        moveDirection.Normalize();
    }
	
	// Update is called once per frame
	void Update () {
        Vector3 headPosition = headTransform.position;

        float distance = (transform.position - headPosition).magnitude;

        Vector3 movement = Vector3.zero;

        Vector3 idealPosition = transform.position + moveDirection * (desiredDistance - distance);
        Vector3 originDelta = idealPosition - originalPosition;

        // If it's too close and our direction will take us away from the head, ignore direction.
        float directionDot = Vector3.Dot(originDelta, moveDirection);
        if (directionDot < 0.0f && originDelta.magnitude > 0.0001f)
            idealPosition = originalPosition;

        // Calculate the movement intensity.
        float proxBoost = 1.0f;
        if (distance <= minDistance) {
            proxBoost = maxProximityBoost;
        } else {
            proxBoost = Mathf.Clamp(1.0f / (distance - minDistance), 1.0f, maxProximityBoost);
        }

        movement = (idealPosition - transform.position) * tightness * proxBoost;

        // Clamp the movement so not backtracking by waiting in the ghost position.
        float moveDot = Vector3.Dot(movement, moveDirection);
        if (moveDot > 0.0f) {
            timeLastDistanceIncrease = Time.time;
        } else if (Time.time < timeLastDistanceIncrease + waitBeforeReturning) {
            movement = Vector3.zero;
        }

        transform.position += movement;
	}
}
