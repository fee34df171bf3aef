/*
 * Each frame, moves the shadow under the hips on x and z while keeping its own height.
 */
using UnityEngine;

public class HopscotchShadow : MonoBehaviour
{
	public Transform charHips;

	private Transform thisTrans;

	private void Awake()
	{
		thisTrans = base.transform;
	}

	private void Update()
	{
		// Both positions are local, so this lines up only when the shadow and the hips share the
		// same parent space.
		thisTrans.localPosition = new Vector3(charHips.localPosition.x, thisTrans.localPosition.y, charHips.localPosition.z);
	}
}
