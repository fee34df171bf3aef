using UnityEngine;

/// <summary>
/// Useful for test items that can never appear in a release build.
/// </summary>
public class DestroyIfRelease : MonoBehaviour
{
    void Awake()
    {
        if (!Debug.isDebugBuild)
            Destroy(this.gameObject);
    }
}
