/*
 * Plays a child particle effect when the current table empties and stops it at game end. When a
 * collider with a Crusher enters at a hammer force above 4, it reports a bell hit, asks the hammer
 * to stick at time scale 0.5 and stops the effect.
 */
using UnityEngine;

public class HammerGong : MonoBehaviour 
{
	ParticleSystem shockWave;

	private void Awake () 
	{
		shockWave = EvbeDex.Find.ComponentInChildren<ParticleSystem>(this);
		HammerSignals.OnCurrentTableEmpty.Dispatched += OnShockWaveShow;
		HammerSignals.OnGameEnd.Dispatched += OnGameEnd;
	}

	void OnGameEnd()
	{
		shockWave.Stop();
	}

	void OnShockWaveShow()
	{
		shockWave.Play();
	}

	void OnTriggerEnter (Collider other) 
	{
		if(other.GetComponent<Crusher>() != null)
		{
			HammerGame hammerGame = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance;
			float curVel = hammerGame.GetCurrentHammerForce();
			if(curVel > 4f)
			{
				hammerGame.OnBellHit();
				HammerSignals.RequestHammerStickToTableWithTimeScale.Dispatch(0.5f);
				shockWave.Stop();
			}
		}
	}

	/// <summary>
	/// Removes the handlers added in Awake from the static signals, so they do not keep pointing at
	/// this destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		HammerSignals.OnCurrentTableEmpty.Dispatched -= OnShockWaveShow;
		HammerSignals.OnGameEnd.Dispatched -= OnGameEnd;
	}
}
