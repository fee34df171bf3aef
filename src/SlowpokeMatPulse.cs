using UnityEngine;
public class SlowpokeMatPulse : MonoBehaviour 
{
	private Renderer rend;					// Component that will be used for altering the material
	private Material mat;					// The material that will be updated
	public float speed;			// Used to control the how fast the material is altered
	public float multiplier = 0.25f;		// Used to control the range of values the pulse has
	public float offset = 0.65f;			// Used to add an offset to the pulse range


	void Awake ()
	{
		rend = GetComponent<Renderer> ();			// Update the renderer being used for the object
		mat = rend.material;						// update the material being used for the material;
		mat.EnableKeyword("_Progress");				// Enable the _Progress keyword in the material
	}

	// Use this for initialization
	void Start () 
	{
		mat.SetFloat("_Progress", 0.5f);							// Set the progress property of the shader to the midpoint at the start
	}
	
	// Update is called once per frame
	void Update () 
    {
        float value = Mathf.Sin(Time.time * speed) * multiplier + offset;  // Create a value that will pass to update Progress of the shader will be called every frame.
		mat.SetFloat("_Progress", value);							// Update the shader value to pulse progress in and out up to the range of the value given to the function
	}
}
