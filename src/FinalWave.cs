/*
 * Runs the finale sweep over every fire target. On Awake it gathers all WaveTargets under the
 * holders, sorts them by DegreesFromPlayer and subscribes to the final-wave signal. Part 1 starts
 * infinite ammo and shows and hides the targets from the highest angle down, 0.1 seconds apart.
 * Part 2 is scheduled after that, sweeps back from the lowest angle, then ends infinite ammo and
 * signals completion. Every delayed step is a tween on this object, so the cancel in OnDestroy
 * stops any step still pending.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class FinalWave : MonoBehaviour
{
	public GameObject[] allFireHolders;

	public GameObject particlesLeft;
	public GameObject particlesRight;
	
	LinkedList<WaveTarget> sortedListOfTargets;

	int guardCount;
	
	void Awake()
	{
		var allFires = new List<WaveTarget>();

		float t1 = Time.realtimeSinceStartup;

		for (int i = 0; i < allFireHolders.Length; i++)
		{
			var resultList = allFireHolders[i].GetComponentsInChildren<WaveTarget>(true);

			allFires.AddRange(resultList);
		}

		allFires.Sort((a, b) => a.DegreesFromPlayer.CompareTo(b.DegreesFromPlayer));


		//Cast to linked list for easier traversal from both directions
		sortedListOfTargets = new LinkedList<WaveTarget>(allFires);

		float t2 = Time.realtimeSinceStartup;

		Debug.Log("Sorting all fires depending on rotation from player took " + (t2 - t1) + " ms");

		TinderTownSignals.OnFinalWaveStarted.Dispatched += StartFinalWavePart1;
    }

	void OnDestroy()
	{
		TinderTownSignals.OnFinalWaveStarted.Dispatched -= StartFinalWavePart1;

		LeanTween.cancel(gameObject);
	}

	void StartFinalWavePart1()
	{
		TinderTownSignals.OnInfiniteAmmoStarted.Dispatch();

        LeanTween.delayedCall(gameObject, 3.0f, () => { particlesLeft.SetActive(true); });
		
        MasterAudio.PlaySound3DAtTransformAndForget("DragonFireWorks", transform, 1.0f, null, 2.0f);

        var it = sortedListOfTargets.Last;

		float delay = 3.0f;
		while(it != null)
		{
			float destroyTimer = delay;
			float respawnTimer = delay + 3.0f;
			
			it.Value.ShowAndHideTargetWithDelay(destroyTimer, respawnTimer);
			
			it = it.Previous;

			delay += 0.1f;
		}
		
		// Example: with 20 targets the loop leaves delay at 3.0 + 20 × 0.1 = 5.0, so Part 2 starts
		// 7 seconds after Part 1.
		LeanTween.delayedCall(gameObject, delay + 2.0f, StartFinalWavePart2);
    }

	void StartFinalWavePart2()
	{
		LeanTween.delayedCall(gameObject, 1.1f, () => { particlesRight.SetActive(true); });

        MasterAudio.PlaySound3DAtTransformAndForget("DragonFireWorks", transform, 1.0f, null, 0.1f);

        var it = sortedListOfTargets.First;

		float delay = 1.0f;		

		while(it != null)
		{
			float destroyTimer = delay;
			float respawnTimer = delay + 3.0f;
			
			it.Value.ShowAndHideTargetWithDelay(destroyTimer, respawnTimer);

			it = it.Next;

			delay += 0.1f;
		}
		
		// Infinite ammo ends 4 seconds after the last target's timer start, and completion is
		// signalled one second after that.
		LeanTween.delayedCall(gameObject, delay + 4.0f, TinderTownSignals.OnInfiniteAmmoEnded.Dispatch);
		
		LeanTween.delayedCall(gameObject, delay + 5.0f, () => 
		{
			TinderTownSignals.OnFinalWaveCompleted.Dispatch();
		});
	}
}
