/*
 * Kicks a tablecloth rigidbody with an impulse that scales with the speed at which the table was
 * hit.
 */
using UnityEngine;

public class TableClothAddForce : MonoBehaviour {

	private Rigidbody rb;
	private float minVelocity = 12f;
	private float maxVelocity = 200f;

    void Start()
    {
		HammerSignals.OnHitTableWithVelocity.Dispatched += this.OnHitTableWithVelocity;

		rb = EvbeDex.Find.ComponentOnGameObject<Rigidbody>(this);
    }

	void OnDestroy()
	{
		HammerSignals.OnHitTableWithVelocity.Dispatched -= this.OnHitTableWithVelocity;
	}

    private void OnHitTableWithVelocity(float velocity)
    {
        // Maps the speed from 12..200 onto 0..1. For example, a speed of 106 gives (106-12)/188 =
        // 0.5.
        var range = (velocity - minVelocity) / (maxVelocity - minVelocity);
        range = Mathf.Clamp(range, 0, 1);

        var maxXZForce = Interpolate(0, 3, range);
        var maxYForce = Interpolate(0, 6, range);
        // At range 0.5 the horizontal force is up to ±1.5 and the upward force is exactly 3,
        // applied as an impulse.
        rb.AddForce(new Vector3(Random.Range(-maxXZForce, maxXZForce), maxYForce, Random.Range(-maxXZForce, maxXZForce)), ForceMode.Impulse);
    }

    private float Interpolate(float min, float max, float range)
    {
        return (max - min) * range + min;
    }
}
