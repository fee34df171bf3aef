/*
 * Each frame turns the object about the vertical axis only, so its forward axis points away from
 * the main camera horizontally and the object stays upright.
 */
using UnityEngine;

/// <summary>
/// The objects with this script attached will rotate to face the camera, but only along the horizontal dimension.
/// </summary>
public class FaceCameraYawOnly : MonoBehaviour {

	private Camera cam;
	Vector3 forward;
	
	void Start () {
		cam = Camera.main; 
	}

	void Update () {
		//cache it, unless it changes?
		if (cam == null)
		{
			// Skips rotating until Camera.main returns a camera, retrying each frame.
			cam = Camera.main;
			return;
		}

		//calculate your forward and set it, but ignore the Y coordinate
		forward = this.transform.position - cam.transform.position;
		// Dropping the height difference leaves pitch out; if the camera is straight above or
		// below, the flattened vector is zero.
		forward.y = 0;
		this.transform.forward = forward;
	}
}
