/*
 * Shows its object when pass-and-play attraction picking begins and hides it when picking is
 * cancelled. The Hammer attraction shows only once it is unlocked.
 */
using UnityEngine;

public class AvailableOnPickAttraction : MonoBehaviour
{
	[SerializeField]
	private bool hideOnStart;

	public Minigame.Name attractionName;

	private void Awake()
	{
		// Subscribing in Awake keeps the handlers attached even when Start hides the object, so a
		// hidden object can still react.
		WorldSignals.PassAndPlayPickAttraction.Dispatched += OnPickAttraction;
		WorldSignals.PassAndPlayCancelPickAttraction.Dispatched += OnPickAttractionCanceled;
	}

	private void Start()
	{
		if (hideOnStart)
		{
			base.gameObject.SetActive(false);
		}
	}

	private void OnPickAttraction()
	{
		if (attractionName == Minigame.Name.Hammer)
		{
			base.gameObject.SetActive(EvbeDex.SingletonBehavior<Progression>.Instance.IsHammerGameUnlocked());
		}
		else
		{
			base.gameObject.SetActive(true);
		}
	}

	private void OnPickAttractionCanceled()
	{
		base.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		WorldSignals.PassAndPlayPickAttraction.Dispatched -= OnPickAttraction;
		WorldSignals.PassAndPlayCancelPickAttraction.Dispatched -= OnPickAttractionCanceled;
	}
}
