// Stand-in for the Fast Shadow Projector asset's ShadowProjector component: held values only, no
// shadow is drawn.
using UnityEngine;

public class ShadowProjector : MonoBehaviour
{
    static int globalShadowResolution;

    static ShadowProjector()
    {
        Engine.ResetEvent += () => globalShadowResolution = 0;
    }

    /// <summary>Resolution step of the shadow texture shared by all projectors.</summary>
    public int GlobalShadowResolution
    {
        get { return globalShadowResolution; }
        set { globalShadowResolution = value; }
    }
}
