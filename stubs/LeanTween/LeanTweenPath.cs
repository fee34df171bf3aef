// Stand-in for the LeanTween plugin (LeanTweenPath): a component that holds a path's points as
// transforms placed in the scene.
using UnityEngine;

public class LeanTweenPath : MonoBehaviour
{
    public Transform[] pts = new Transform[0];

    /// <summary>The points' world positions, in order.</summary>
    public Vector3[] vec3
    {
        get
        {
            var v = new Vector3[pts.Length];
            for (int i = 0; i < pts.Length; i++) v[i] = pts[i].position;
            return v;
        }
    }
}
