/*
 * Hands each SlowpokeItem that touches this object's collider to the SlowpokeGame instance's
 * OnWandHit; other colliders are ignored.
 */
using UnityEngine;

public class WandCollisions : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        var item = other.gameObject.GetComponent<SlowpokeItem>();
        if (item == null)
        {
            return;
        }
        
        EvbeDex.SingleInstanceBehavior<SlowpokeGame>.Instance.OnWandHit(item);
    }
}
