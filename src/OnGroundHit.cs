/*
 * Forwards water hits on this object to the SoundCollisionManager, which is found once by tag in
 * Start, passing the water projectile's transform.
 */
using UnityEngine;

public class OnGroundHit : MonoBehaviour, IWaterInteractable
{
    private SoundCollisionManager collisionManager;

    // Use this for initialization
    void Start()
    {
        collisionManager = GameObject.FindGameObjectWithTag("CollisionManager").GetComponent<SoundCollisionManager>();
    }

    public void OnWaterCollision(Collision col, GameObject waterProjectile)
    {
        collisionManager.GroundHitStarted(waterProjectile.transform);
    }
}
