/*
 * When enabled, the object bounces up to unit scale. When shown, it waits delayBeforeFlying, then
 * moves to a clock knob found by path while shrinking to a tenth of its size. On arrival it asks
 * the score spawner to show a time bonus of 5 at the knob.
 */
using UnityEngine;
using EvbeDex;

public class FlyingToTimer : MonoBehaviour, IHammerHitObjectActivation
{
    private Transform targetPosition;

    public float duration;
    public float delayBeforeFlying;

    public void Awake()
    {
        targetPosition = Find.ChildTransformByName(this, "/Env (1)/Clock/HammerTimeKnobGeo");
    }
    
    public void OnEnable()
    {
        LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.4f).setEase(LeanTweenType.easeOutBounce);
        
    }

    public void Flying()
    {
        Vector3 offset = new Vector3(0, 0, 0);
        LeanTween.move(gameObject, targetPosition.position, duration).setDelay(delayBeforeFlying).setEase(LeanTweenType.easeInCubic)
        .setOnComplete(() =>
        {
            HammerScoreSpawner.Instance.ShowTimeBonusAt(5, targetPosition.position + offset);
        });
        // Uses the same duration, delay and ease as the move, so the shrink finishes exactly when
        // the object reaches the knob.
        LeanTween.scale(gameObject, new Vector3(0.1f, 0.1f, 0.1f), duration).setDelay(delayBeforeFlying).setEase(LeanTweenType.easeInCubic);
    }

    public void OnShow(){
        Flying();
    }
}
