/*
 * A projectile that spins and moves by its own per-frame velocity, pulled down by a per-frame
 * gravity. When water hits it, it plays the score sound and is destroyed.
 */
using UnityEngine;

public class CannonBall : MonoBehaviour, IWaterInteractable
{
    public Vector3 rotationEachFrame;
    public float gravity;
    private Vector3 velocity;

    public void Shoot(Vector3 velocity)
    {
        this.velocity = velocity;
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(rotationEachFrame);
        // Gravity and velocity are applied per frame, not per second, e.g. gravity 0.01 lowers the
        // y velocity by 0.01 each frame.
        velocity.y -= gravity;

        var pos = transform.position;
        pos += velocity;
        transform.position = pos;
    }

    public void OnWaterCollision(Collision col, GameObject waterProjectile)
    {
        SoundManager.Instance.ScoreSound(transform);
        Destroy(gameObject);
    }
}
