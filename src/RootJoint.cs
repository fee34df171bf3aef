/*
 * Drives every Joint below this object as a chain. Unfold delays accumulate so the joints unfold
 * one after another, and fold delays are mirrored so they fold in reverse order. After 5 s it
 * loops: Show, Hide 10 s later, then Show again 5 s after that. The A and S keys trigger Show and
 * Hide by hand.
 */
using UnityEngine;

public class RootJoint : MonoBehaviour
{
	public float unfoldTime;

	Joint[] childJoints;

	void Awake()
	{
		childJoints = GetComponentsInChildren<Joint>();

		int jointCount = 0;
		float delay = 0;
		foreach (Joint joint in childJoints)
		{
			// A joint with no unfoldTime of its own inherits this root's value.
			if (joint.unfoldTime == 0)
				joint.unfoldTime = unfoldTime;
			
			// Example: three joints with no delay of their own get unfoldDelay 0.5, 1.0 and 1.5.
			// maxDelay is then 1.5, which gives foldDelay 1.0, 0.5 and 0, so the last joint to
			// unfold is the first to fold.
			delay += joint.unfoldDelay == 0 ? 0.5f : joint.unfoldDelay;
			joint.unfoldDelay = delay;

			jointCount++;
		}

		float maxDelay = delay;

		foreach (Joint joint in childJoints)
		{
			joint.foldDelay = maxDelay - joint.unfoldDelay;
		}

		LeanTween.delayedCall(gameObject, 5, Show);
	}

	void Update()
   {
	   if (Input.GetKeyUp(KeyCode.A))
	   {
		   Show();
	   }
	   
	   if (Input.GetKeyUp(KeyCode.S))
	   {
		   Hide();
	   }
   }
	
	public void Show()
	{
		foreach (Joint joint in childJoints)
		{
			joint.Show();
		}

		LeanTween.delayedCall(gameObject, 10, Hide);
	}

	public void Hide()
	{
		foreach (Joint joint in childJoints)
		{
			joint.Hide();
		}

		LeanTween.delayedCall(gameObject, 5, Show);
	}

	void OnDestroy()
	{
		LeanTween.cancel(gameObject);
	}
}
