/*
 * Awake caches the Animator so that Start can begin the waving state.
 */
using UnityEngine;

public class FlagAnimCycleOffset : MonoBehaviour
{
    private Animator anim;

    void Awake() 
    {
        this.anim = this.GetComponent< Animator >();
    }
	
    void Start () 
    {
        // Layer -1 finds the state by name; start point is within the first fifth of the cycle.
        this.anim.Play( "FlagWaving", -1, Random.Range( 0f, 0.2f ) );
    }
}
