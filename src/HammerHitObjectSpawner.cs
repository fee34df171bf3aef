/*
 * Assembles one playable item at a position. It creates an empty holder, takes each stage of the
 * item from the ObjectPool by its full name, parents the stages under the holder and hands them,
 * with a pooled shadow, to a new HammerHitObjectController. The stages and the controller share
 * the uid taken from a counter, which hit signals use to find them.
 */
using UnityEngine;

public class HammerHitObjectSpawner
{
	int counter;
	public HammerHitObjectSpawner ()
	{
	}

	public GameObject SpawnItem(string itemName, Transform parent, Vector3 worldpos, float initialHittableDelay = 0f)
	{
		GameObject holder = new GameObject("spawnItem" + counter ++);
		HammerGame game = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance;
		HammerHitObjectRegistry.Data data = game.DataFromName(itemName);
		int sequenceLength = data.sequenceLength;
		HammerHitObjectController hitObjectContainer = holder.AddComponent<HammerHitObjectController>();
		holder.transform.SetParent(parent);
		holder.transform.position = worldpos;

		HammerHitObject[] hitObjects = new HammerHitObject[sequenceLength];

		ObjectPool objectPool = ObjectPool.instance;
		// counter was already incremented while naming the holder, so uid is the value after the
		// increment; the first spawn is "spawnItem0" with uid 1.
		int uid = counter;

		for(int i = 0; i < sequenceLength; i ++)
		{
			GameObject go = objectPool.GetObjectForType(data.GetFullName(i));
			if(go == null)
			{
				Debug.LogError("Failed to retrieve object: " + data.GetFullName(i));
			}
			go.transform.SetParent(holder.transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			HammerHitObject hitObject = addOrGetHitObject(go);
			hitObjects[i] = hitObject;
			hitObject.OnSpawned(uid);
			// Only the first stage gets the extra delay, because it is the stage shown first.
			if(i == 0 && initialHittableDelay > 0)
			{
				hitObject.SetTimeUntilHittable(initialHittableDelay);
			}		
		}

		GameObject shadow = objectPool.GetObjectForType("Shadow");
		shadow.transform.SetParent(holder.transform);
		shadow.transform.position = worldpos + new Vector3(0f, 0.001f, 0f);
		// The shadow is 3.4 times the item's radius and sits 0.001 above the item's position.
		float scale = data.itemRadius * 3.4f;
		shadow.transform.localScale = new Vector3(scale, scale, scale);
		hitObjectContainer.SetHitObjects(uid, hitObjects, shadow);

		Vector3 facingPoint = hitObjectContainer.transform.position;
		facingPoint.y = 0f;
		// Points the holder along the direction from the world origin to it in the XZ plane, then
		// turns it by a random yaw from -25 to 24 degrees.
		holder.transform.forward = facingPoint;
		holder.transform.Rotate(0f, Random.Range(-25, 25), 0f);

		return holder;
	}

	HammerHitObject addOrGetHitObject(GameObject go)
	{
		HammerHitObject hitObject = go.GetComponent<HammerHitObject>();
		if(hitObject == null)
		{
			hitObject = go.AddComponent<HammerHitObject>();
		}

		return hitObject;
	}
}
