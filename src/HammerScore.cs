/*
 * Each frame turns the object to face away from the main camera, then rolls it about its forward
 * axis by rotationZ degrees.
 */
using UnityEngine;

public class HammerScore : MonoBehaviour 
{
	Camera cam;
	float rotationZ;
	void Start () 
	{
		cam = Camera.main;
	}

	public void SetRotZ(float val)
	{
		rotationZ = val;
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.forward = transform.position - cam.transform.position;
		transform.Rotate(new Vector3(0f, 0f, 1f), rotationZ);
	}
}
