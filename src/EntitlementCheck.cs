/*
 * Deactivates the GameObject carrying this component when Unity calls Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// An entitlement is a real thing that the user paid real money to get.
/// </summary>
public class EntitlementCheck : MonoBehaviour {
	[SerializeField] GameObject entitlementText;

    void Start()
    {
		// The object stays hidden until other code reactivates it.
		this.gameObject.SetActive(false);
    }
}
