using UnityEngine;

public class SlowpokeForceField : MonoBehaviour
{
	[SerializeField]
	private float pushForce;
	private BoxCollider boxCollider;

	void OnTriggerStay(Collider other)
	{
		if (boxCollider == null)
		{
			boxCollider = gameObject.GetComponent<BoxCollider>();
		}

		SlowpokeItem item = other.GetComponent<SlowpokeItem>();

		if(item != null)
		{
			float distance  = (item.transform.position - transform.position).z;
			float multiplier = 1 - distance/(boxCollider.size.z/2);
			Rigidbody itemRigidbody = item.GetComponent<Rigidbody>();
			if (itemRigidbody.velocity.z < -0.1f)
			{
				itemRigidbody.AddForce(transform.forward * pushForce * itemRigidbody.mass * multiplier);	// Build a force with speed, mass and multiplier and apply it to push the object through the forcefield
			}
		}
	}
}
