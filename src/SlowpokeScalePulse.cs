using UnityEngine;

public class SlowpokeScalePulse : MonoBehaviour 
{
	private Transform trans;
	public float scaleMin;
	public float scaleMax;
	public float speed;
	private float value;

	void Awake()
	{
		trans = gameObject.transform;
	}

	void Update () 
	{
		value = Mathf.PingPong (Time.time * speed + (scaleMax-scaleMin), scaleMax-scaleMin) + scaleMin; // Using ping pong and using a current time and speed multiplier to get an ever increasing value capped and looping around the scale half value for in and out effect.
		trans.localScale = new Vector3 (value, value, value);	 // Update the scale of the object
	}
}
