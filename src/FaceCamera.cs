/*
 * Each frame turns the object so its forward axis points along the line from the main camera to
 * the object.
 */
using UnityEngine;

/// <summary>
/// The objects with this script attached will rotate to face the camera.
/// </summary>
public class FaceCamera : MonoBehaviour {

	private Camera cam;
	
	void Start () {
		cam = Camera.main; 
	}
	
	void Update () {
		//cache it, unless it changes?
		if (cam == null)
		{
			cam = Camera.main;
			return;
		}

		//calculate your forward and set it
		this.transform.forward = this.transform.position - cam.transform.position;
	}
}
