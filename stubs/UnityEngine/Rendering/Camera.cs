// Stand-in for the Unity engine (UnityEngine.Camera): held values only, nothing is rendered.
// Camera.main is the first enabled camera tagged "MainCamera" in the loaded scenes.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public class Camera : Behaviour
    {
        static readonly List<Camera> enabledCameras = new List<Camera>();

        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] Color m_BackGroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] RenderTexture m_TargetTexture;

        static Camera()
        {
            Engine.ResetEvent += enabledCameras.Clear;
        }

        public static Camera main
        {
            get
            {
                foreach (var cam in enabledCameras)
                {
                    if (cam.CompareTag("MainCamera")) return cam;
                }
                return null;
            }
        }

        public CameraClearFlags clearFlags
        {
            get { return m_ClearFlags; }
            set { m_ClearFlags = value; }
        }

        public Color backgroundColor
        {
            get { return m_BackGroundColor; }
            set { m_BackGroundColor = value; }
        }

        public float nearClipPlane
        {
            get { return m_NearClipPlane; }
            set { m_NearClipPlane = value; }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        /// <summary>Nothing is drawn; the call is accepted.</summary>
        public bool RenderToCubemap(Cubemap cubemap)
        {
            // Any non-null cubemap gives true and stays untouched, while Unity renders the six
            // faces into it and returns false when rendering fails.
            return cubemap != null;
        }

        internal override void OnEnabled()
        {
            if (!enabledCameras.Contains(this)) enabledCameras.Add(this);
        }

        internal override void OnDisabled()
        {
            enabledCameras.Remove(this);
        }
    }
}
