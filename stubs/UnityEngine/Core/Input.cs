// Stand-in for the Unity engine's Input: keys, buttons and axes that the host or a test sets
// (SetKey, SetButton, SetAxis); the frame loop turns changes into Down/Up for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, I = 105, Q = 113, S = 115,
        F1 = 282, Mouse0 = 323
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> heldLastFrame = new HashSet<string>();
        static readonly HashSet<string> pending = new HashSet<string>();
        static readonly HashSet<string> pendingRelease = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool backButtonLeavesApp { get; set; }

        /// <summary>Driver: presses or releases a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            SetButton("key:" + key, down);
        }

        /// <summary>Driver: presses or releases a virtual button from the next frame on.</summary>
        public static void SetButton(string name, bool down)
        {
            (down ? pending : pendingRelease).Add(name);
        }

        /// <summary>Driver: sets an axis value.</summary>
        public static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }

        internal static void BeginFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
            held.UnionWith(pending);
            held.ExceptWith(pendingRelease);
            pending.Clear();
            pendingRelease.Clear();
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains("key:" + key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return GetButtonDown("key:" + key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            var name = "key:" + key;
            return !held.Contains(name) && heldLastFrame.Contains(name);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return held.Contains(buttonName) && !heldLastFrame.Contains(buttonName);
        }

        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }
    }
}
