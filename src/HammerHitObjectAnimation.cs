/*
 * Plays the chef animation named by animName when an OnHitObject signal carries the uniqueId of
 * the HammerHitObject on this GameObject. Every instance hears every hit and filters by that id.
 */
using UnityEngine;
using EvbeDex.RGReload;

public class HammerHitObjectAnimation : MonoBehaviour {

	private int uniqueId;
	private HammerHitObject hammerHitObject;
	private ChefController chefController;
	public ChefController.TriggerParameters animName;
	// Use this for initialization

	void Awake () 
	{
		hammerHitObject = EvbeDex.Find.ComponentOnGameObject<HammerHitObject>(this);
		chefController = EvbeDex.SingletonBehavior<ChefController>.Instance;
		HammerSignals.OnHitObject.Dispatched += OnHitObjectAnim;
	}

	private void OnDestroy()
	{
		HammerSignals.OnHitObject.Dispatched -= OnHitObjectAnim;
	}

	void OnHitObjectAnim(int uid)
	{
		if(hammerHitObject.uniqueId == uid)
		{
			chefController.OnHitObjectPlayChefAnim(animName.ToString());	
		}
	}
}
