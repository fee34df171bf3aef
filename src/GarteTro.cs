/*
 * Turns Google VR controller input, or a replayed InputRecord, into one InputState snapshot per
 * frame. It exposes button edges, touch position and orientation from that snapshot. Each Update
 * saves the previous buttons, takes a new snapshot, optionally stores it into a recording, then
 * calls click and app listeners in priority order. Other scripts read only the cached snapshot, so
 * values stay fixed within a frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvbeDex;
using UnityEngine;

public class GarteTro : SingleInstanceBehavior<GarteTro> {
    /// <summary>
    /// CompareTo orders by ascending priority, so after List.Sort lower numbers come first and are
    /// called first.
    /// </summary>
    private class InputEventListener : IComparable {
        public int priority;
        public Func<CallbackResult> onInputEvent;

        public InputEventListener(int priority, Func<CallbackResult> onInputEvent) {
            this.priority = priority;
            this.onInputEvent = onInputEvent;
        }

        public int CompareTo(object obj) {
            if (obj == null) return 1;

            InputEventListener otherInputEventListener = obj as InputEventListener;
            if (otherInputEventListener != null)
                return priority.CompareTo(otherInputEventListener.priority);
            throw new ArgumentException("Object is not an InputEventListener");
        }
    }

    /// <summary>
    /// Each value is a distinct bit, so several buttons combine in one value with |, e.g.
    /// Click|Touch = 3.
    /// </summary>
    public enum Button : byte {
        Click = 1,
        Touch = 2,
        App = 4
    }
    public struct ButtonState {
        public bool isDown;
        public bool wasPressed;
        public bool wasReleased;
    }

    /// <summary>
    /// Returning Consumed stops CallListenersInOrder before any later listener is reached.
    /// </summary>
    public enum CallbackResult {
        Consumed = 0,
        NotConsumed
    }

    Handedness handedness;
    bool useKeyboard = false;

    InputRecord recording;
    InputRecord playback;

    /// <summary>
    /// Holds last frame's buttons so press and release can be detected as bit changes.
    /// </summary>
    Button previousButtonStates;


    [Serializable]
    public struct InputState {
        public Quaternion orientation;
        public Vector2 touchPos;
        public Button buttons;
    }
    InputState currentState;

    public bool keyboardEnabled {
        get { return useKeyboard; }
    }

    bool buttonsEnabled = true;

    List<InputEventListener> AppButtonListeners;
    List<InputEventListener> ClickButtonListeners;

    public override void Awake() {
        base.Awake();

        UpdateHandedness();
        AppButtonListeners = new List<InputEventListener>();
        ClickButtonListeners = new List<InputEventListener>();
    }

    void Update() {

        // Must be copied before currentState is replaced, otherwise the edge checks would compare
        // the frame with itself.
        previousButtonStates = currentState.buttons;

        if (playback != null) {
            // Once playback is set it replaces live input completely, and nothing here clears it.
            currentState = playback.AdvancePlayback(Time.timeSinceLevelLoad);
        } else {
            currentState = GetStateFromCurrentInput();
        }

        // Inject recording after playback so that we record what's played back rather than current input.
        if (recording != null)
            recording.Store(Time.timeSinceLevelLoad, currentState);

        // Runs after the snapshot is final, so listeners see this frame's presses.
        UpdateInputEventListeners();
    }

    public void PlayRecording(InputRecord source) {
        source.Rewind();
        playback = source;
    }
    public void StartRecording(InputRecord target) {
        target.Clear();
        recording = target;
    }

    InputState GetStateFromCurrentInput() {
        InputState state = new InputState();

        // While disconnected or while the home button is held, the snapshot keeps default values,
        // so a button held through a recenter reads as released and then pressed again.
        bool reportCurrentStatus = IsConnected() && !IsRecentering();

        if (reportCurrentStatus && GetConnectionState() == RGConnectionState.Connected) {
            state.touchPos = GetCurrentTouchPosition();
            state.orientation = GetCurrentOrientation();
        }

        // DisableInteraction zeroes only buttons; touch and orientation keep flowing.
        if (buttonsEnabled && reportCurrentStatus) {
            state.buttons = GetCurrentButtons();
        }

        return state;
    }
    Button GetCurrentButtons() {
        Button buttons = 0;
        // The Space and Backspace keys count as Click and App, but only while a controller is
        // connected and not recentering.
        if (GetClick() || Input.GetKey(KeyCode.Space))
            buttons |= Button.Click;
        if (GetIsTouching())
            buttons |= Button.Touch;
        if (Input.GetKey(KeyCode.Backspace) || GetAppButton())
            buttons |= Button.App;

        return buttons;
    }

    public bool ButtonIsDown(Button button) {
        return (currentState.buttons & button) != (Button)0;
    }
    public bool ButtonWasPressed(Button button) {
        // A press is a bit that changed and is now set: previous Touch (2), current Click|Touch
        // (3) gives xor 1, and 1 & 3 & Click is nonzero.
        return ((currentState.buttons ^ previousButtonStates) & currentState.buttons & button) != (Button)0;
    }
    public bool ButtonWasReleased(Button button) {
        // A release is a bit that changed and is now clear, i.e. it was set last frame.
        return ((currentState.buttons ^ previousButtonStates) & ~currentState.buttons & button) != (Button)0;
    }
    public ButtonState GetButtonState(Button button) {
        return new ButtonState {
            isDown = ButtonIsDown(button),
            wasPressed = ButtonWasPressed(button),
            wasReleased = ButtonWasReleased(button)
        };
    }

    public Vector2 GetTouchPosition() {
        return currentState.touchPos;
    }

    public Quaternion GetOrientation() {
        return currentState.orientation;
    }

    public void DisableInteraction() {
        buttonsEnabled = false;
    }
    public void EnableInteraction() {
        buttonsEnabled = true;
    }

    public bool IsConnected() {
        return GetStatus() == RGConnectionState.Connected;
    }
    public bool IsPlayback() {
        return playback != null;
    }

    public bool IsRecentering() {
        return GvrControllerInput.HomeButtonDown;
    }
    public RGConnectionState GetStatus() {
        // During playback the status is always Connected, so UI watching the status stays hidden
        // whatever the real controller does.
        if (IsPlayback())
            return RGConnectionState.Connected;
        else
            return GetConnectionState();
    }

    void OnApplicationPause(bool pauseStatus) {
        Debug.Log("On application pause : puase is set to " + pauseStatus);
        if (pauseStatus == false) {
            UpdateHandedness();
	    }
	}

    IEnumerator OVRHandedness() {
        yield return null;
    }
    void UpdateHandedness() {
        // Any preference other than Right or Left falls back to Right. The signal is dispatched on
        // every call, even when nothing changed.
        switch (GvrSettings.Handedness) {
            case (GvrSettings.UserPrefsHandedness.Right):
                handedness = Handedness.Right;
                break;
            case (GvrSettings.UserPrefsHandedness.Left):
                handedness = Handedness.Left;
                break;
            default:
                handedness = Handedness.Right;
                break;
        }

        Signals.handednessSettingsUpdated.Dispatch();
    }
    public Handedness GetHandedness() {
        return handedness;
    }

    /// <summary>
    /// Only press edges fire listeners. Touch has no listener list.
    /// </summary>
    void UpdateInputEventListeners() {
        if (ButtonWasPressed(Button.Click)) CallListenersInOrder(ClickButtonListeners);
        if (ButtonWasPressed(Button.App))   CallListenersInOrder(AppButtonListeners);
    }

    // Returns true if one of the listeners returned "Consumed"
    bool CallListenersInOrder(List<InputEventListener> listeners) {
        for (int i = 0; i < listeners.Count; i++) {
            CallbackResult result = listeners[i].onInputEvent();
            if (result == CallbackResult.Consumed)
                return true;
        }
        return false;
    }

    // priority of the function to be called. Lower priority means higher precedence, 0 means infinity
    // functionToCall is the function that will be called. It must return a CallbackResult.
    public void AddInputEventListener(Button button, int priority, Func<CallbackResult> functionToCall) {
        InputEventListener listener = new InputEventListener(priority, functionToCall);

        // Touch and combined flags such as Click|App match no case and are dropped without error.
        switch (button) {
            case (Button.Click): AddPrioritizedListener(listener, ClickButtonListeners);
                break;
            case (Button.App): AddPrioritizedListener(listener, AppButtonListeners);
                break;
            default:
                break;
        }
    }
    void AddPrioritizedListener(InputEventListener newListener, List<InputEventListener> listeners) {
        listeners.Add(newListener);
        // Re-sorting after each add keeps the list in priority order. List.Sort is not stable, so
        // equal priorities may run in any relative order.
        listeners.Sort();
    }

    // A convenience to unregister from the singleton. Doesn't cause anything if no singleton exists at the time.
    public static void RemoveInputEventListener(Button button, int priority, Func<CallbackResult> functionToCall) {
        if (SingleInstanceBehavior<GarteTro>.GetInstance() != null)
            GarteTro.Instance.UnregisterInputEventListener(button, priority, functionToCall);
    }

    void UnregisterInputEventListener(Button button, int priority, Func<CallbackResult> functionToCall) {
        switch (button) {
            case (Button.Click): RemovePrioritizedListener(priority, functionToCall, ClickButtonListeners);
                break;
            case (Button.App): RemovePrioritizedListener(priority, functionToCall, AppButtonListeners);
                break;
            default:
                break;
        }
    }
    void RemovePrioritizedListener(int priority, Func<CallbackResult> function, List<InputEventListener> listeners) {
        // Removes only the last matching entry. The same callback registered twice with one
        // priority leaves one copy behind. Delegate equality compares target and method, so
        // passing the same method group again matches.
        for (int i = listeners.Count - 1; i >= 0; i--) {
            if (listeners[i].priority == priority && listeners[i].onInputEvent == function) {
                listeners.RemoveAt(i);
                break;
            }
        }
    }

    #region GVRWrapper Functions

    bool GetClick() {
        return GvrControllerInput.ClickButton;
    }

    bool GetIsTouching() {
        return GvrControllerInput.IsTouching;
    }

    bool GetAppButton() {
        return GvrControllerInput.AppButton;
    }

    public enum Handedness : byte {
        None,
        Right,
        Left
    }

    public static RGConnectionState GetConnectionState() {
        // The cast maps by numeric value, so the RGConnectionState members must line up with the
        // Google VR state values.
        return (RGConnectionState)GvrControllerInput.State;
    }

    Vector2 GetCurrentTouchPosition() {
        return GvrControllerInput.TouchPos;
    }

    Quaternion GetCurrentOrientation() {
        return GvrControllerInput.Orientation;
    }

    #endregion
}
