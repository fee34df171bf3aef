// Stand-in for the Unity engine (UnityEngine.VR): held render settings; nothing is rendered.
namespace UnityEngine.VR
{
    public static class VRSettings
    {
        static float scale = 1f, viewportScale = 1f;

        static VRSettings()
        {
            Engine.ResetEvent += () => scale = viewportScale = 1f;
        }

        public static float renderScale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <summary>Clamped to 0..1 as in Unity: it can only shrink the rendered area.</summary>
        public static float renderViewportScale
        {
            get { return viewportScale; }
            set { viewportScale = Mathf.Clamp01(value); }
        }
    }
}
