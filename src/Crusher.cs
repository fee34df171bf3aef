/*
 * Reacts to colliders entering this trigger. It ignores them while the game reports being trapped.
 * Otherwise it hands the object to HammerGame.OnHit and, if the object carries a hittable
 * HammerHitObject, dispatches the hit-object signal with that object's unique id.
 */
using EvbeDex;
using UnityEngine;

public class Crusher : MonoBehaviour {
    
    private HammerGame hammerGame;

    private void Start() {
        hammerGame = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance;
    }

    private void OnTriggerEnter(Collider other) {
        if (hammerGame.IsTrapped() == true) {
            return;
        }

        hammerGame.OnHit(other.gameObject);
        CheckHitObject(other);
    }
    void CheckHitObject(Collider other)
    {
        HammerHitObject hitableObject = other.GetComponent<HammerHitObject>();
        if (hitableObject && hitableObject.isHittable)
        {
            // User hit a hittable object, trigger reaction.
            HammerSignals.OnHitObject.Dispatch(hitableObject.uniqueId);
        }
    }
} 
