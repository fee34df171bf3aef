using UnityEngine;

/**
 * Our implementation of a google cardboard type of menu button, requiring focusing of the cardboard crosshair for 1 second (or time
 * defined via inspector field CrosshairTimer->Default Gaze Timeout). Attach to any game object you want to trigger OnSelect functions when
 * the player focuses on the GO for an amount of time.
 * 
 * Attach's on a per-button basis, meaning events OnStartGaze, OnStopGaze are only being triggered when looking at a button.
 */
public class GazeButton : MonoBehaviour {    
    public enum PostSelectAction { Restart, WaitForLookAway }

    public virtual bool IsSelectable(GameObject obj) { return true; }
    public virtual PostSelectAction OnSelect(GameObject obj) { return PostSelectAction.Restart; }
    public virtual float GetGazeTimerLength(GameObject obj, float defaultTime) { return defaultTime; }
	public virtual float GetCrossHairScale () { return 1.0f;}

	public virtual void OnStartGaze () {}
	public virtual void OnStopGaze () {}
}
