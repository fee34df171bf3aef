/*
 * Abstract base for debug buttons that are focused by a gaze ray from the main camera or by the
 * controller pointer ray, depending on useGazeAim. The nearest button hit is cached in static
 * per-mode slots once per frame, so all buttons of one mode share a single raycast. A button gains
 * focus when it is the cached hit and loses it when it no longer is; while focused, a Click press
 * calls OnSelect. Subclasses supply OnFocus and OnSelect.
 */
using UnityEngine;

/// <summary>
/// An object that can be focused with the maincontroller touchpad (useGazeAim = false), or by gaze pointing (useGazeAim = true).
/// Gaze hits cannot be focused by mouse in Unity editor, only VR headset.
/// Does not support ARKit or mobile devices.
/// Not optimized for frequent behavior changes or for more than 3 objects.
/// Reconfigure code to remove the max count limits.
/// </summary>
public abstract class DebugButton : MonoBehaviour
{
	/// <summary>
	/// Holds the nearest button found and the frame count at which it was found.
	/// </summary>
	private struct LastHit
	{
		public float frameTime;
		public DebugButton hit;

		public LastHit(DebugButton hit, float time = 0)
		{
			this.hit = hit;
			// A time of 0 means "stamp with the current frame"; emptyHit passes -1 so that it
			// reports Exists as false.
			this.frameTime = (time == 0) ? Time.frameCount : time;
		}

		/// <summary>
		/// True on the first access in a new frame, which triggers one raycast for that aim mode.
		/// </summary>
		public bool NeedsUpdate { get { return Time.frameCount != frameTime; } }
		public bool Exists { get { return frameTime >= 0; } }
	}

	/// <summary>
	/// Only three hits are collected per raycast, so with more overlapping colliders some buttons
	/// are not considered.
	/// </summary>
	private static RaycastHit[] tempRaycastHitsHolder = new RaycastHit[3];
	
	public bool useGazeAim;
	
	private static LastHit emptyHit = new LastHit(null, -1f);
	/// <summary>
	/// Static, so every button of the same aim mode reads and refreshes the same cached result.
	/// </summary>
	private static LastHit lastHit;
	private static LastHit lastGazeHit;
	
	private bool hasFocus;
	private int layerMask = -1;
	
	public abstract void OnFocus(bool focus);
	public abstract void OnSelect();
	
	public virtual void Update()
	{
		LastHit relevantLastHit = useGazeAim ? lastGazeHit : lastHit;
		if (relevantLastHit.NeedsUpdate)
		{
			UpdateLastHit();
			relevantLastHit = useGazeAim ? lastGazeHit : lastHit;
		}
		
		// If this is the last hit always focus this object.
		if (relevantLastHit.hit == this && !hasFocus)
		{
			hasFocus = true;
			OnFocus(true);
		}
		if (hasFocus)
		{
			if (relevantLastHit.hit != this)
			{
				hasFocus = false;
				OnFocus(false);
			}
			
			// On select
			else if (EvbeDex.SingleInstanceBehavior<GarteTro>.GetInstance().ButtonWasPressed(GarteTro.Button.Click))
			{
				OnSelect();
			}
		}
	}
	
	private void UpdateLastHit()
	{
		if (layerMask == -1)
		{
			// The layer mask is looked up once, on the first raycast, from the "GazeInteraction"
			// layer.
			layerMask = 1 << LayerMask.NameToLayer("GazeInteraction");
		}
		Ray ray = useGazeAim ? GetGazeRay() : EvbeDex.SingleInstanceBehavior<ControllerPointer>.Instance.pointerRay;
		
		// Rays reach 30 m; only colliders on the GazeInteraction layer count.
		int hitCount = Physics.RaycastNonAlloc(ray, tempRaycastHitsHolder, 30f, layerMask);
		DebugButton closestButton = null;
		float closestDistance = Mathf.Infinity;
		for (int i = 0; i< hitCount; i++)
		{
			DebugButton button = tempRaycastHitsHolder[i].transform.GetComponentInParent<DebugButton>();
			// Takes the nearest hit whose parent chain has a DebugButton with the same aim mode,
			// so child colliders of a button also count.
			if (button != null && tempRaycastHitsHolder[i].distance < closestDistance && button.useGazeAim == useGazeAim)
			{
				closestButton = button;
				closestDistance = tempRaycastHitsHolder[i].distance;
			}
		}
		tempRaycastHitsHolder = new RaycastHit[3];
		
		if (useGazeAim)
		{
			lastGazeHit = new LastHit(closestButton);
		}
		else
		{
			lastHit = new LastHit(closestButton);
		}
	}

	private Ray GetGazeRay ()
	{
		Transform cameraTransform = Camera.main.transform;
		Debug.DrawRay(cameraTransform.position, cameraTransform.forward, Color.red);
		return new Ray(cameraTransform.position, cameraTransform.forward);
	}

	/// <summary>
	/// Drops focus and resets both cached hits to emptyHit, whose frame of -1 forces a new raycast
	/// on the next Update.
	/// </summary>
	private void OnDestroy()
	{
		// clear LastHit events as the last hit can not be in the future
		if (hasFocus)
		{
			hasFocus = false;
			OnFocus(false);
		}
		if (lastHit.Exists) lastHit = emptyHit;
		if (lastGazeHit.Exists) lastGazeHit = emptyHit;
	}
}
