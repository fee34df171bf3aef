/*
 * Resets a rigidbody each time the object is enabled and then gives it a random push and spin, so
 * pooled jello shards scatter again on reuse.
 */
using UnityEngine;

public class JelloSplashRandomForce : MonoBehaviour
{
	private Rigidbody JelloShardsPieces;

    public float XZForceValue = 200f;

    public float minYForceValue = 50f;

    public float maxYForceValue = 70f;

    public float torqueValue = 80f;

	private void Awake()
	{
		this.JelloShardsPieces = EvbeDex.Find.ComponentOnGameObject<Rigidbody> (this);
	}

	void OnEnable()
    {
        JelloShardsPieces.velocity = Vector3.zero;
        JelloShardsPieces.angularVelocity = Vector3.zero;
        // The Y force is drawn from -minYForceValue to maxYForceValue. With the defaults that is
        // -50..70, so a shard can be pushed down as well as up.
        JelloShardsPieces.AddForce( new Vector3( Random.Range( -XZForceValue, XZForceValue ), Random.Range( -minYForceValue, maxYForceValue ), Random.Range( -XZForceValue, XZForceValue ) ) );
        JelloShardsPieces.AddTorque( new Vector3( Random.Range( -torqueValue, torqueValue ), Random.Range( -torqueValue, torqueValue ), Random.Range( -torqueValue, torqueValue ) ) );
    }
}
