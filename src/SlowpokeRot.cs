using UnityEngine;

public class SlowpokeRot : MonoBehaviour {

	private Vector3 rotationSpeed;
	private Transform transformComponent;

	float minXAmt = 120;
	float maxXAmt = 300;
	float minYAmt = -120;
	float maxYAmt = 120;
	float minZAmt = -120;
	float maxZAmt = 120;

	void Awake()
	{
		transformComponent = transform;
	}

	// Use this for initialization
	void OnEnable () 
	{
		rotationSpeed = new Vector3 (Random.Range(minXAmt, maxXAmt), Random.Range(minYAmt, maxYAmt), Random.Range(minZAmt, maxZAmt));	// Create a rotation vector of three different speeds for each rotation axis, in this case x, y, z

	}
	
	// Update is called once per frame
	void Update () 
	{
		transformComponent.Rotate(rotationSpeed * Time.deltaTime);				// Rotate the asset
	}
}
