/*
 * Holds the settings of one stage of a hittable item and animates that stage on the table.
 * OnSpawned records the resting height and starts a short countdown; isHittable stays false until
 * the countdown ends. Update runs the countdown and, while a jump is active, samples HammerGame's
 * bouncingObject curve to raise the object above that resting height. Jump, AbortJump and
 * OnDisable all snap the object back to the recorded height. Recycle raises OnRecycledEvent and
 * returns the object to the pool, unless its parent is already the pool container.
 */
using EvbeDex.RGReload;
using RGReload.Common;
using UnityEngine;

public class HammerHitObject : MonoBehaviour
{
	public delegate void HammerEventArgs();


	public float breakableForce = 50;
	public int score = 100;
	public bool isDestructable = true;
	public bool spawnsBonusObjects;
	public bool isTrap;
	public bool isTicket;
	public bool isTimeBonus;
	public bool doesGiveScorePerHit;
	public bool isSingleIntanceAllowedOnTable;

	public int perHitScore;
	[Range(0f, 1f)]
	public float squashFactor = 0.5f;
	public float hammerStickToTableFactor = 1f;
	public float defaultInitialInactiveTime = 0.1f;

	private int uid;
	private float jumpStartTime;
	private float jumpTimeScale;
	private float jumpValScale;
	private float jumpStartY;
	private bool isJumping;
	private float jumpDur;
	private float spawnedCountdownToHittable;

	public event HammerEventArgs OnLeftTableEvent;
	public event HammerEventArgs OnRecycledEvent;

	public int uniqueId
	{ 
		get { return uid; }
	}

	public bool isPooled
	{
		// True while the object sits under the pool's container; Recycle uses this to skip objects
		// that have already been returned.
		get{ return transform.parent != null && transform.parent.name == ObjectPool.instance.ObjectPoolContainerName(); }
	}

	public bool isHittable
	{
		get { return spawnedCountdownToHittable <= 0; }
	}


	public void OnSpawned(int uid)
	{
		jumpStartY = transform.position.y;
		spawnedCountdownToHittable = defaultInitialInactiveTime;
		this.uid = uid;
	}

	void OnDisable()
	{
		transform.position = new Vector3(transform.position.x, jumpStartY, transform.position.z);
		isJumping = false;
	}

	public void SetTimeUntilHittable(float seconds)
	{
		// Only lengthens the countdown. A value shorter than what remains is ignored, so the
		// default set in OnSpawned acts as a minimum.
		if(seconds > spawnedCountdownToHittable)
		{
			spawnedCountdownToHittable = seconds;
		}
	}

	public void Jump(float range)
	{
		transform.position = new Vector3(transform.position.x, jumpStartY, transform.position.z);
		isJumping = true;
		jumpStartTime = Time.time;
		float minValY = 0.01f;
		float maxValY = 0.16f;
		float minVelTimeScale = 6f;
		float maxVelTimeScale = 3f;

		// Range 0 gives time scale 6 and height 0.01, and range 1 gives 3 and 0.16. For example,
		// range 0.5 gives 4.5 and 0.085, so stronger table hits jump higher and play the curve
		// more slowly.
		jumpTimeScale = Interpolate(minVelTimeScale, maxVelTimeScale, range);
		jumpValScale = Interpolate(minValY, maxValY, range);

		//randomise a bit
		float disturbBitTimeScale = jumpTimeScale * 0.1f;
		float disturbBitValScale = jumpValScale * 0.1f;

		// Each value is then jittered by up to ten percent either way.
		jumpTimeScale = Random.Range(jumpTimeScale - disturbBitTimeScale, jumpTimeScale + disturbBitTimeScale);
		jumpValScale = Random.Range(jumpValScale - disturbBitValScale, jumpValScale + disturbBitValScale);
		DebugText.Print("jump! range: " + range + ", time: " + jumpTimeScale + ", str: " + jumpValScale);
		// End point in scaled time: the time of the curve's last key multiplied by the time scale.
		// Update ends the jump once elapsed time multiplied by the same scale reaches it.
		jumpDur = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.bouncingObject.keys[EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.bouncingObject.length - 1].time * jumpTimeScale;
	}

	float Interpolate(float min, float max, float range)
	{
		// Linear blend where range 0 returns min and 1 returns max; the range is not clamped here.
		return ((max - min) * range + min);
	}

	public void AbortJump()
	{
		isJumping = false;
		transform.position = new Vector3(transform.position.x, jumpStartY, transform.position.z);
	}

	void Update()
	{
		if(spawnedCountdownToHittable > 0)
		{
			spawnedCountdownToHittable -= Time.deltaTime;
		}

		if(!isJumping) return;

		float curTime = (Time.time - jumpStartTime) * jumpTimeScale;
		if(curTime >= jumpDur)
		{
			isJumping = false;
			transform.position = new Vector3(transform.position.x, jumpStartY, transform.position.z);
		}
		else
		{
			float y = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.bouncingObject.Evaluate(curTime) * jumpValScale;
			transform.position = new Vector3(transform.position.x, jumpStartY + y, transform.position.z);
		}
	}

	// default events
	public void ItemHasLeftTable()
	{
		if(OnLeftTableEvent != null)
		{
			OnLeftTableEvent();
		}
	}

	public void Recycle()
	{
		// Skipping pooled objects means repeat calls neither raise the event again nor pool the
		// object twice.
		if(isPooled) return;
		if(OnRecycledEvent != null)
		{
			OnRecycledEvent();
		}
		ObjectPool.instance.PoolObject(gameObject);
	}

}
