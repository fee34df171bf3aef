/*
 * Destroys its own object in Start. Its trigger handler logs and calls PennyController.Test when a
 * collider tagged Player enters.
 */
using UnityEngine;

public class DebugPennyController : MonoBehaviour {

	
	void Start ()
    {
        Destroy(gameObject);
	}
	
	private void OnTriggerEnter(Collider other)
	{
    	if(other.tag == "Player")
        {
            Debug.Log("Penny test routine started");
            EvbeDex.SingletonBehavior<PennyController>.Instance.Test();
        }
	}
}
