/*
 * Hides this object when an onboarding signal carries a matching ID. Nothing here shows it again.
 */
using UnityEngine;

public class OnboardingDisableObject : MonoBehaviour
{
	[Header("Parameter in the onboardingDisableObject")]
	[SerializeField]
	private int ID;

	private void Start()
	{
		Signals.onboardingDisableObject.Dispatched += OnOnboardingDisableObject;
	}

	private void OnDestroy()
	{
		Signals.onboardingDisableObject.Dispatched -= OnOnboardingDisableObject;
	}

	private void OnOnboardingDisableObject(int parameter)
	{
		// Every object with the same ID hides on one signal.
		if (parameter == ID)
		{
			base.gameObject.SetActive(false);
		}
	}
}
