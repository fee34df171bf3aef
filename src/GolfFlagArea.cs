using UnityEngine;
using EvbeDex;

/// <summary>
/// Controls how the flag object is raised as the ball approaches it.
/// </summary>
[RequireComponent(typeof(Collider))]
public class GolfFlagArea : MonoBehaviour {
	public Transform flagObject;
	public bool active;
	
	// Maximum height by which the flag is raised
	private float maxRaiseFlag = 0.5f; 

	// Position of the flag when the ball enters the flag area
	private Vector3 flagStartingPosition; 
	private Collider ownCollider;

	private void Awake()
	{
		VerifyComponents();
	}

	private void Reset()
	{
		VerifyComponents();
	}

	private void VerifyComponents()
	{
		if (flagObject == null)
		{
			flagObject = transform;
		}
		ownCollider = GetComponent<Collider>();
		ownCollider.isTrigger = true;
	}

	// Save the starting position of the flag when the ball enters the flag area.
	private void OnTriggerEnter(Collider other)
	{
		if (active && other.CompareTag("Ball"))
		{
			flagStartingPosition = flagObject.position;
		}
	}

	// Raise the flag while the ball is in the flag area
	private void OnTriggerStay(Collider other)
	{
		if (active && other.CompareTag("Ball"))
		{
			// Calculate the distance of the ball to the centre of your bounding box.
			float distanceFromBallToFlagArea = Vector3.Distance(transform.position, other.transform.position);

			// Normalise distance; factor 0 is close, larger values are further away.
			float factorDistanceToFlagRaise = distanceFromBallToFlagArea / ownCollider.bounds.extents.magnitude;

			// Raise the flag more the closer the ball is.
			flagObject.transform.position = flagStartingPosition + new Vector3(0f, Mathf.Max(0f, maxRaiseFlag - factorDistanceToFlagRaise), 0f);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (active && other.CompareTag("Ball"))
		{
			// Flag returns to its original position.
			flagObject.transform.position = flagStartingPosition;
		}
	}
}
