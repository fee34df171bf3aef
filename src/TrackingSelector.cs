/*
 * On Awake, creates a child GameObject, adds a FirebaseTracking component to it as the tracker and
 * logs that component's type.
 */
using static EvbeDex.Tracking;
using UnityEngine;

public class TrackingSelector : MonoBehaviour {
    void Awake()
    {
        GameObject go = new GameObject();
        go.transform.SetParent(transform);

        Tracker implementation = null;
        if (implementation == null)
        {
            implementation = go.AddComponent<EvbeDex.FirebaseTracking>();
        }

        Debug.Log("Tracker type: " + implementation.GetType());
    }
}
