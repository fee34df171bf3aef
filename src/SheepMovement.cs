/*
 * Component with empty Start and Update; it does nothing at run time.
 */
using UnityEngine;

public class SheepMovement : MonoBehaviour {

	void Start ()
    {
	}
	
	void Update ()
    {
	}
}
