/*
 * When water hits, plays the score sound and folds this object's Joint at once. Further hits are
 * ignored for 5 real-time seconds after each accepted hit.
 */
using EvbeDex;
using UnityEngine;

public class TempFoldTargetWhenHit : MonoBehaviour, IWaterInteractable
{
	float lastHitTime;

	public void OnWaterCollision(Collision col, GameObject waterProjectile)
	{
		float time = Time.realtimeSinceStartup;

		if (time - lastHitTime > 5)
		{
			lastHitTime = time;

			SoundManager.Instance.ScoreSound(transform);

			Joint joint = Find.ComponentOnGameObject<Joint>(this);
			joint.ImmidiateHide();
		}
	}
}
