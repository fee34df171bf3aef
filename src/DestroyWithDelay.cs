/*
 * Destroys the whole GameObject a set number of seconds after Start.
 */
using UnityEngine;

public class DestroyWithDelay : MonoBehaviour
{
    public float delay = 10;
	// Use this for initialization
	void Start ()
    {
        Invoke("Remove", delay);
	}
	
    void Remove()
    {
        Destroy(gameObject);
    }
}
