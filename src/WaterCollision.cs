/*
 * Handles a water projectile's first contact. It moves the shared impact effect to the first
 * contact point and returns the projectile to the object pool. It then either forwards the hit to
 * the IWaterInteractable on an object tagged WaterInteractable or reports a plain hit to
 * SoundCollisionManager.
 */
using EvbeDex;
using UnityEngine;

public class WaterCollision : MonoBehaviour 
{
    SoundCollisionManager collisionManager;

    void Start()
    {
        collisionManager = SingletonBehavior<SoundCollisionManager>.Instance;
    }

    void OnCollisionEnter(Collision col)
    {
        // PoolObject runs before the hit is dispatched, so handlers receive a projectile that has
        // already been handed back to the pool.
        MoveWaterImpact(col);

        // Objects with this tag are expected to carry an IWaterInteractable component, which
        // receives the collision and this projectile.
        if (col.gameObject.CompareTag("WaterInteractable"))
        {
            var waterInteractable = col.gameObject.GetComponent<IWaterInteractable>();
            waterInteractable.OnWaterCollision(col, gameObject);
        }
        else
        {
            
            collisionManager.WaterHitStarted(transform);
        }
    }

    void MoveWaterImpact(Collision col)
    {
        ContactPoint contact = col.contacts[0];
        SingletonBehavior<WaterImpactEffect>.Instance.Impact(contact.point);
        ObjectPool.instance.PoolObject(gameObject);
    }
}
