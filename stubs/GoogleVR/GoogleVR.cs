// Stand-in for the Google VR SDK (Daydream controller, settings, headset, arm model): a controller
// that is connected by default, whose buttons, touch and orientation the host or a test sets.
using UnityEngine;

public enum GvrConnectionState
{
    Error = -1,
    Disconnected = 0,
    Scanning = 1,
    Connecting = 2,
    Connected = 3
}

public static class GvrControllerInput
{
    /// <summary>A value set by the driver that the game sees from the next frame on; remembers the frame it changed.</summary>
    sealed class Latched<T>
    {
        T value, pending;
        bool hasPending;
        int dueFrame, changedFrame = -1;

        public Latched(T initial)
        {
            value = initial;
        }

        public T current
        {
            get { Apply(); return value; }
        }

        public bool changedThisFrame
        {
            get { Apply(); return changedFrame == Time.frameCount; }
        }

        public void Set(T newValue)
        {
            Apply();
            pending = newValue;
            hasPending = true;
            dueFrame = Time.frameCount + 1;
        }

        void Apply()
        {
            if (!hasPending || Time.frameCount < dueFrame) return;
            hasPending = false;
            if (Equals(pending, value)) return;
            value = pending;
            changedFrame = dueFrame;
        }
    }

    static Latched<GvrConnectionState> state;
    static Latched<bool> click, app, home, touching;
    static Latched<Vector2> touchPos;
    static Latched<Quaternion> orientation;

    static GvrControllerInput()
    {
        Clear();
        Engine.ResetEvent += Clear;
    }

    static void Clear()
    {
        state = new Latched<GvrConnectionState>(GvrConnectionState.Connected);
        click = new Latched<bool>(false);
        app = new Latched<bool>(false);
        home = new Latched<bool>(false);
        touching = new Latched<bool>(false);
        touchPos = new Latched<Vector2>(Vector2.zero);
        orientation = new Latched<Quaternion>(Quaternion.identity);
    }

    static bool connected
    {
        get { return state.current == GvrConnectionState.Connected; }
    }

    public static GvrConnectionState State
    {
        get { return state.current; }
    }

    public static bool ClickButton
    {
        get { return connected && click.current; }
    }

    public static bool AppButton
    {
        get { return connected && app.current; }
    }

    /// <summary>True during the one frame in which the home button went down.</summary>
    public static bool HomeButtonDown
    {
        get { return connected && home.current && home.changedThisFrame; }
    }

    public static bool IsTouching
    {
        get { return connected && touching.current; }
    }

    /// <summary>Touchpad position, (0,0) top left to (1,1) bottom right.</summary>
    public static Vector2 TouchPos
    {
        get { return touchPos.current; }
    }

    public static Quaternion Orientation
    {
        get { return orientation.current; }
    }

    /// <summary>Driver: connection state from the next frame on.</summary>
    public static void SetState(GvrConnectionState newState)
    {
        state.Set(newState);
    }

    /// <summary>Driver: presses or releases the touchpad click from the next frame on.</summary>
    public static void SetClickButton(bool down)
    {
        click.Set(down);
    }

    /// <summary>Driver: presses or releases the app button from the next frame on.</summary>
    public static void SetAppButton(bool down)
    {
        app.Set(down);
    }

    /// <summary>Driver: presses or releases the home button from the next frame on.</summary>
    public static void SetHomeButton(bool down)
    {
        home.Set(down);
    }

    /// <summary>Driver: touches the touchpad at a position, or lifts the finger, from the next frame on.</summary>
    public static void SetTouch(bool isTouching, Vector2 position)
    {
        touching.Set(isTouching);
        touchPos.Set(position);
    }

    /// <summary>Driver: controller orientation from the next frame on.</summary>
    public static void SetOrientation(Quaternion rotation)
    {
        orientation.Set(rotation);
    }
}

public static class GvrSettings
{
    public enum UserPrefsHandedness
    {
        Right = 0,
        Left = 1
    }

    static UserPrefsHandedness handedness;

    static GvrSettings()
    {
        Engine.ResetEvent += () => handedness = UserPrefsHandedness.Right;
    }

    /// <summary>The hand the user chose in the Daydream settings.</summary>
    public static UserPrefsHandedness Handedness
    {
        get { return handedness; }
    }

    /// <summary>Driver: the user's handedness setting.</summary>
    public static void SetHandedness(UserPrefsHandedness value)
    {
        handedness = value;
    }
}

public static class GvrHeadset
{
    /// <summary>A Daydream headset tracks rotation only.</summary>
    public static bool SupportsPositionalTracking
    {
        get { return false; }
    }
}

/// <summary>
/// A plain arm model, relative to the head: the elbow rests beside and below it (mirrored for the
/// left hand) and a 25 cm forearm points along the controller's orientation.
/// </summary>
public class GvrArmModel : MonoBehaviour
{
    public Vector3 elbowRestPosition = new Vector3(0.195f, -0.5f, 0.005f);
    public float forearmLength = 0.25f;

    public Vector3 WristPosition
    {
        get
        {
            var elbow = elbowRestPosition;
            if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left) elbow.x = -elbow.x;
            return elbow + GvrControllerInput.Orientation * new Vector3(0f, 0f, forearmLength);
        }
    }
}

namespace Gvr.Internal
{
    // The game imports this namespace but names nothing in it.
    internal static class Namespace
    {
    }
}
