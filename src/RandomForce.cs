using UnityEngine;

/// <summary>
/// Pushes its rigidbody in a random, mostly upward direction on every enable.
/// </summary>
public class RandomForce : MonoBehaviour {
    void OnEnable()
    {
        var r = GetComponent<Rigidbody>();
        r.AddForce( new Vector3( Random.Range( -120f, 120f ), Random.Range( 50f, 100f ), Random.Range( -40f, 40f ) ) );
    }
}
