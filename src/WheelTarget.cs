using UnityEngine;

public class WheelTarget : MonoBehaviour
{
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
