/*
 * Applies the renderScale and renderViewportScale fields to VRSettings once in Awake, logging the
 * old and new values. Changing the fields after Awake has no effect.
 */
using UnityEngine;
using UnityEngine.VR;

/// <summary>
/// Sets quality settings on VR SDK.
/// </summary>
public class QualityTweaks : MonoBehaviour
{
    /// <summary>
    /// The viewport scale is limited to 0 to 1, so it can only shrink the rendered area.
    /// </summary>
    [Range(0, 1)]
    [Tooltip("Can be used to decrease the resolution to get better performance.")]
    public float renderViewportScale = 1.0f;
    [Tooltip("Can be used to decrease or increase the resolution to tweak quality, similar to antialiasing.")]
    public float renderScale = 0.7f;

    void Awake()
    {
        Debug.LogFormat("QualityTweaks: Changing renderScale from {0} to {1} and renderViewportScale from {2} to {3}",
            VRSettings.renderScale, renderScale, VRSettings.renderViewportScale, renderViewportScale);
        VRSettings.renderScale = renderScale;
        VRSettings.renderViewportScale = renderViewportScale;
    }
}
