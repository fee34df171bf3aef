/*
 * Acts as a water-shootable start object. On Start it shows the instructions, first waiting for
 * the pass-and-play ready callback when that mode is active, and dispatches IntroductionStart. A
 * water hit disables its collider, hides the instructions and plays sounds. After
 * delayAfterInstructions real-time seconds it dispatches GameStart and deactivates itself.
 */
using System.Collections;
using EvbeDex;
using UnityEngine;

public class StartGame : MonoBehaviour, IWaterInteractable
{
	TinderTownInstructions instructions;
	Collider waterCollider;

	[SerializeField]
	float delayAfterInstructions = 1;
	
	void Start ()
	{
		if (SingletonBehavior<PassAndPlay>.Instance.PassAndPlayModeActive)
		{
			SingletonBehavior<PassAndPlay>.Instance.AwaitPlayerReady(ShowInstructions);
		}
		else
		{
			ShowInstructions();
		}
	}

	void ShowInstructions()
	{
		instructions = SingleInstanceBehavior<TinderTownInstructions>.Instance;
		// waterCollider and instructions are assigned only here, so OnWaterCollision relies on
		// ShowInstructions having run first.
		waterCollider = Find.ComponentOnGameObject<Collider>(this);

		instructions.Show();

		TinderTownSignals.IntroductionStart.Dispatch();
	}
	
	public void OnWaterCollision(Collision col, GameObject waterProjectile)
	{
		// Turning off the collider first keeps further water hits from starting the delay
		// coroutine again.
		waterCollider.enabled = false;
		instructions.Hide();
		StartCoroutine(StartGameWithDelay());
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAndForget("BigPickUpp");
		DarkTonic.MasterAudio.MasterAudio.PlaySound("AirWhoosh");
	}

	IEnumerator StartGameWithDelay()
	{
		// The real-time wait still elapses when Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(delayAfterInstructions);
		TinderTownSignals.GameStart.Dispatch();
		gameObject.SetActive(false);
	}	
}
