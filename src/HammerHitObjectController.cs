/*
 * Manages one spawned item as a sequence of HammerHitObject stages, with only the current stage
 * active. SetHitObjects must be called first: it stores the stages, looks up the item's registry
 * data by the first stage's name and shows stage 0. OnHit handles hits carrying this controller's
 * uid. If the hammer force reaches breakableForce, the item advances a stage, and reaching the
 * last stage pays out score, time, bonus spawns or tickets. Weaker hits above wobbleVelocity only
 * wobble it. Table hits make the current stage jump, and leaving the table sends
 * OnItemRemovedFromTable once.
 */
using UnityEngine;
using EvbeDex.RGReload;
using DarkTonic.MasterAudio;

public class HammerHitObjectController : MonoBehaviour {

	private int uniqueId;

	HammerHitObject[] hitObjects;
	HammerHitObject currentHitObject;
	int currentIndex;
	HammerHitObjectRegistry.Data itemData;
	GameObject blobShadow;
	bool itemOnTable;
	bool itemHasBroken;
	ParticleSystem onDestroyPoof;
	HammerGame game;

	public void Start()
	{
		HammerSignals.OnHitObject.Dispatched += OnHit;
		HammerSignals.OnHitTableWithVelocity.Dispatched += OnHitTableWithVelocity;
		game = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance;
		onDestroyPoof = EvbeDex.Find.ComponentOnChild<ParticleSystem>(this, "/GameContainer/FoodRemovePoof");
	}

	public void OnDestroy()
	{
		HammerSignals.OnHitObject.Dispatched -= OnHit;
		HammerSignals.OnHitTableWithVelocity.Dispatched -= OnHitTableWithVelocity;
	}

	public void SetHitObjects(int uid, HammerHitObject[] hitObjects, GameObject blobShadow)
	{
		uniqueId = uid;
		this.hitObjects = hitObjects;
		itemData = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.DataFromFullName(hitObjects[0].gameObject.name);
		SetCurrentObject(0);
		this.blobShadow = blobShadow;
		itemOnTable = true;
	}

	void AddListeners(HammerHitObject hitObject)
	{
		hitObject.OnLeftTableEvent += ItemLeftTable;
		hitObject.OnRecycledEvent += ItemRecycled;
	}

	void RemoveListeners(HammerHitObject hitObject)
	{
		hitObject.OnLeftTableEvent -= ItemLeftTable;
		hitObject.OnRecycledEvent -= ItemRecycled;
	}



	public void SetCurrentObject(int index)
	{
		currentIndex = index;
		// Throws for an index outside the stage array. Listeners then move from the previous stage
		// to the new one, so only the shown stage reports leaving or being recycled.
		if(currentIndex < 0 || currentIndex > hitObjects.Length - 1)
		{
			throw new System.Exception(string.Format("HitObject index ({0}) out of bounds! Item: '{1}'", currentIndex, itemData.itemName));
		}

		if(currentHitObject != null)
		{
			RemoveListeners(currentHitObject);
		}

		currentHitObject = hitObjects[currentIndex];
		AddListeners(currentHitObject);
		// Each IHammerHitObjectActivation component on the new stage is told that it is being
		// shown.
		IHammerHitObjectActivation[] activations = currentHitObject.gameObject.GetComponents<IHammerHitObjectActivation>();
		foreach(IHammerHitObjectActivation act in activations)
		{
			act.OnShow();
		}

		for(int i = 0; i < hitObjects.Length; i ++)
		{
			hitObjects[i].gameObject.SetActive(i == currentIndex);
		}

		// Cancels any jump of the newly shown stage and puts it at its resting height.
		currentHitObject.AbortJump();
	}

	public void OnHit(int hitObjectId)
	{
		if(hitObjectId != uniqueId) return;
		// Once the last stage is showing, further hits are ignored.
		if(currentIndex >= hitObjects.Length - 1) return;

		float curVel = game.GetCurrentHammerForce();

		if(curVel >= itemData.breakableForce)
		{
			if(!ValidateCanSwitchToNext())
			{
				return;
			}

			game.StartParticlesForItem(currentHitObject.gameObject);
			game.PlayHitSound(currentHitObject.gameObject);
			HammerSignals.RequestHammerStickToTableWithTimeScale.Dispatch(itemData.hammerStickToTableFactor);
			if(itemData.doesGiveScorePerHit)
			{
				if(itemData.perHitScore > 0)
				{
					// A destructable item gets no per-hit score on the hit that moves it to its
					// last stage; that hit gets BreakItem's score instead. With 3 stages, for
					// example, per-hit score is paid only while currentIndex is 0.
					if(!itemData.isDestructable || currentIndex < hitObjects.Length - 2)
					{
						game.AddScore(itemData.perHitScore);
						EvbeDex.SingleInstanceBehavior<HammerScoreSpawner>.Instance.ShowScoreAt(itemData.perHitScore, currentHitObject.transform.position);
					}
				}
				WobbleItem();
			}
			
			if(itemData.isDestructable)
			{
				BreakItem();
			}
		}
		else if(curVel >= game.wobbleVelocity)
		{
			WobbleItem();
		}
	}

	public void BreakItem()
	{
		// Advances one stage. Reaching the last stage counts as fully broken: it pays out a time
		// bonus or score, may spawn a bonus object or a ticket, slows time and marks the item as
		// gone from the table.
		if(currentIndex < hitObjects.Length - 1)
		{
			SetCurrentObject(++currentIndex);
		}

		if(currentIndex == hitObjects.Length - 1)
		{
			if(itemData.isTimeBonus)
			{
				game.AddTimeBonus(itemData.score);
			}
			else if(itemData.score > 0)
			{
				game.AddScore(itemData.score);
				EvbeDex.SingleInstanceBehavior<HammerScoreSpawner>.Instance.ShowScoreAt(itemData.score, currentHitObject.transform.position);
			}

			if(itemData.spawnsBonusObjects)
			{
				game.SpawnBonusObject(currentHitObject);
			}

			if(itemData.isTicket)
			{
				game.AddTicket();
			}
			EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.SlowDownTime();
			itemHasBroken = true;
			ItemLeftTable();
		}
		else
		{
			WobbleItem();
		}
	}

	bool ValidateCanSwitchToNext()
	{
		// example; only time 1 trap can exist at a time; must let the current trap flash first
		if(itemData.isTrap && EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.IsTrapped())
		{
			return false;
		}

		return true;
	}

	void WobbleItem()
	{
		GameObject go = currentHitObject.gameObject;
		Vector3 initialScale = go.transform.localScale;
		// Cancelling running tweens lets repeated hits restart the squash. The squash takes 0.05 s
		// to reach (2.4, 1.4, 2.4) times squashFactor, then an elastic 0.5 s tween returns the
		// object to unit scale.
		LeanTween.cancel(go.gameObject);
		LeanTween.scale(go.gameObject, new Vector3(2.4f, 1.4f, 2.4f) * itemData.squashFactor, 0.05f).setEase(LeanTweenType.easeOutCirc);
		LeanTween.scale(go.gameObject, new Vector3(1f, 1f, 1f), 0.5f).setDelay(0.05f).setEase(LeanTweenType.easeOutElastic);
		game.ResetBreakableVelocity();
		MasterAudio.PlaySound3DAtTransformAndForget("BounceTable", transform);
	}

	void OnHitTableWithVelocity(float velocity)
	{
		// determine to what height hitobject should jump
		float normalizedValue = GetNormalizedValue(velocity, 12f, 90f);
		currentHitObject.Jump(normalizedValue);
	}

	float GetNormalizedValue(float value, float min, float max)
	{
		value = (value - min) / (max - min);
		return Mathf.Clamp(value, 0f, 1f);
	}

	public void ItemLeftTable()
	{
		// The itemOnTable guard makes removal and shadow pooling happen once, even when both the
		// leave and recycle paths reach here.
		if(itemOnTable)
		{
			itemOnTable = false;
			RemoveShadow();
			HammerSignals.OnItemRemovedFromTable.Dispatch(uniqueId);
		}
	}

	public void ItemRecycled()
	{
		ItemLeftTable();
	}

	public bool DestroyHitObjects()
	{
		// Listeners are removed first, so recycling the stages does not call back into
		// ItemRecycled.
		RemoveListeners(currentHitObject);
		bool didSpawnParticleEffect = false;
		// The poof plays only when the item was neither broken nor already pooled; the return
		// value reports whether it played.
		if(!itemHasBroken && !currentHitObject.isPooled)
		{
			onDestroyPoof.transform.position = transform.position;
			onDestroyPoof.Emit(4);
			didSpawnParticleEffect = true;
		}
		for(int i = 0; i < hitObjects.Length; i ++)
		{
			hitObjects[i].Recycle();
		}
		RemoveShadow();
		return didSpawnParticleEffect;
	}

	private void RemoveShadow()
	{
		if(blobShadow != null)
		{
			ObjectPool.instance.PoolObject(blobShadow);
			blobShadow = null;
		}
	}

	public bool IsHitObjectSmashed()
	{
		// Counts as smashed when BreakItem reached the last stage or when the current stage is
		// already back in the pool.
		return itemHasBroken || currentHitObject.isPooled;
	}
}
