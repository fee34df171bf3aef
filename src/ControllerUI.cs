/*
 * Shows a controller-connection status panel with one child view per non-connected state. It
 * reacts only when the state from GarteTro changes, and Connected hides the panel entirely.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControllerUI : EvbeDex.SingleInstanceBehavior<ControllerUI> {
	GameObject statusUI;
	Dictionary<RGConnectionState, GameObject> viewForStatus;
    /// <summary>
    /// Null until the first Update, so the first frame always applies a state, even Connected.
    /// </summary>
    RGConnectionState? currentlyShownStatus;
    GameObject statusView;

    public override void Awake() {
        base.Awake();

        // Awake looks up the panel and four child views by path and deactivates the views, so only
        // the one ShowStatus picks is visible.
        statusUI = EvbeDex.Find.ChildByName (this, "ControllerStatus");

        viewForStatus = new Dictionary<RGConnectionState, GameObject>();
        GameObject obj = EvbeDex.Find.ChildByName(this, "ControllerStatus/DisconnectedStatus");
        viewForStatus[RGConnectionState.Disconnected] = obj;
        obj.SetActive(false);

        obj = EvbeDex.Find.ChildByName(this, "ControllerStatus/ScanningStatus");
        viewForStatus[RGConnectionState.Scanning] = obj;
        obj.SetActive(false);

        obj = EvbeDex.Find.ChildByName(this, "ControllerStatus/ConnectingStatus");
        viewForStatus[RGConnectionState.Connecting] = obj;
        obj.SetActive(false);

        obj = EvbeDex.Find.ChildByName(this, "ControllerStatus/ErrorStatus");
        viewForStatus[RGConnectionState.Error] = obj;
        obj.SetActive(false);
    }

    void Update() {
	    RGConnectionState state = GarteTro.Instance.GetStatus();

	    // Comparing against a null nullable is false, so this returns early only once a state has
	    // been shown.
	    if (state == currentlyShownStatus)
	        return;
	    currentlyShownStatus = state;

	    if (state == RGConnectionState.Connected) {
	        Hide();
	    } else {
	        ShowStatus(state);
	    }
	}

    void Hide() {
        statusUI.SetActive(false);
        if (statusView != null) {
            statusView.SetActive(false);
            statusView = null;
        }
    }
    void ShowStatus(RGConnectionState status) {
        statusUI.SetActive(true);
        if (statusView != null)
            statusView.SetActive(false);

        GameObject view;
        // A state with no entry, such as Connected passed directly, leaves statusView null and the
        // panel visible with no child view active.
        bool hasView = viewForStatus.TryGetValue(status, out view);
        statusView = view;
        if (view != null)
            view.SetActive(true);
    }
}
