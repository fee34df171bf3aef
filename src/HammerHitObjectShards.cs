/*
 * Resets and scatters the child pieces of a broken item each time it is enabled, then hides it
 * after lifeTime seconds. Awake records every direct child's local position and rotation. OnEnable
 * restores them and reactivates the children; if applyForceToRigidBodies is set, it also gives
 * each child Rigidbody a random upward force and spin, then schedules Hide through LeanTween. Hide
 * returns the object to the pool when the pool knows its name; otherwise it only deactivates the
 * children.
 */
using UnityEngine;

public class HammerHitObjectShards : MonoBehaviour
{
    public float lifeTime = 1.0f;
    public bool applyForceToRigidBodies = true;
    public float minForceY = 200;
    public float maxForceY = 400;
    public float ForceXZValue = 80;
    public float SpinForceValue = 80;

	private Rigidbody[] rigidBodies;
	private Vector3[] localStartPositions;
	private Quaternion[] localStartRotations;
	private GameObject[] children;
	private int childCount;


	private void Awake () 
	{
		childCount = transform.childCount;
		localStartPositions = new Vector3[childCount];
		localStartRotations = new Quaternion[childCount];
		children = new GameObject[childCount];
		for(int i = 0; i < childCount; i ++)
		{
			Transform child = transform.GetChild(i);
			children[i] = child.gameObject;
			localStartPositions[i] = child.localPosition;
			localStartRotations[i] = child.localRotation;
		}
		rigidBodies = GetComponentsInChildren<Rigidbody>();
	}

	void OnEnable()
	{
		for(int i = 0; i < childCount; i ++)
		{
			children[i].SetActive(true);
			Transform childTransform = children[i].transform;
			childTransform.localPosition = localStartPositions[i];
			childTransform.localRotation = localStartRotations[i];
		}

		if(applyForceToRigidBodies)
		{
			for (int i = 0; i < rigidBodies.Length; i++)
			{
				Rigidbody _rigidBody = rigidBodies[i];
				// Velocities are zeroed first, so momentum left from the previous use does not add
				// to the new burst.
				_rigidBody.velocity = Vector3.zero;
				_rigidBody.angularVelocity = Vector3.zero;
				_rigidBody.AddForce(new Vector3(Random.Range(-ForceXZValue, ForceXZValue), Random.Range(minForceY, maxForceY), Random.Range(-ForceXZValue, ForceXZValue)));
				_rigidBody.AddTorque(new Vector3(Random.Range(-SpinForceValue, SpinForceValue), Random.Range(-SpinForceValue, SpinForceValue), Random.Range(-SpinForceValue, SpinForceValue)));
            }
        }
		LeanTween.delayedCall(gameObject, lifeTime, () => { Hide(); });
	}

	void OnDisable()
	{
		// Cancels the pending Hide when the object is disabled early, so a stale call cannot pool
		// it during its next use.
		LeanTween.cancel(gameObject);
	}

	void Hide()
	{
		if(ObjectPool.instance.PooledObjectExists(gameObject.name))
		{
			ObjectPool.instance.PoolObject(gameObject);
		}
		else
		{
			for(int i = 0; i < childCount; i ++)
			{
				children[i].SetActive(false);
			}
		}
	}
}
