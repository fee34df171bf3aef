// Stand-in for the Unity engine's immediate-mode GUI (GUILayout): draws nothing but keeps the
// texts laid out in this frame's OnGUI pass; a button is never clicked and a slider keeps its value.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        /// <summary>The label and button texts laid out in this frame's OnGUI pass, in order.</summary>
        public static readonly List<string> laidOut = new List<string>();

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            laidOut.Add(text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            laidOut.Add(text);
            return false;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return value;
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }
    }
}
