/*
 * When a collider tagged Player enters this trigger, copies westEastGateClosed into the gate
 * animator's WestEastClosed parameter.
 */
using UnityEngine;

public class GateOpener : MonoBehaviour {

    public Animator gateAnimator;
    public bool westEastGateClosed = true;

	void Start () {
	}
    
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            gateAnimator.SetBool("WestEastClosed", westEastGateClosed);
        }
    }
}
