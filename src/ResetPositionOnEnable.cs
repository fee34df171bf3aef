/*
 * Restores its direct children's local poses and stops all child rigidbodies each time it is
 * enabled.
 */
using UnityEngine;

public class ResetPositionOnEnable : MonoBehaviour {

	/// <summary>
	/// Indexed by child order. Restoring assumes the same children are in the same order as at
	/// Awake.
	/// </summary>
	private Vector3[] localStartPositions;
	private Quaternion[] localStartRotations;
	private int childCount;
	private Rigidbody[] rigidbodies;

	private void Awake()
	{
		childCount = transform.childCount;
		localStartPositions = new Vector3[childCount];
		localStartRotations = new Quaternion[childCount];
	
		for (int i = 0; i < childCount; i++)
		{
			var child = transform.GetChild(i);
			localStartPositions[i] = child.localPosition;
			localStartRotations[i] = child.localRotation;
		}
		// This includes any Rigidbody on this object itself, and not only those on its children.
		rigidbodies = GetComponentsInChildren<Rigidbody>();
	}

	private void OnEnable()
	{
		for (int i = 0; i < childCount; i++)
		{
			var child = transform.GetChild(i);
			child.localPosition = localStartPositions[i];
			child.localRotation = localStartRotations[i];
		}
		for (int i = 0; i < rigidbodies.Length; i++)
		{
			var rb = rigidbodies[i];
			// The Vector2 is widened to Vector3 with z set to 0, so all three axes end up at zero.
			rb.velocity = Vector2.zero;
			rb.angularVelocity = Vector2.zero;
		}
	}
}
