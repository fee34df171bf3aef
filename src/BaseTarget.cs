/*
 * Abstract base for pop-up targets. Subclasses raise and lower themselves and report whether they
 * are raised, and call DispatchOnTargetHitEvent to notify subscribers, passing the target itself.
 */
using UnityEngine;

public abstract class BaseTarget : MonoBehaviour
{
    public delegate void OnTargetHitHandler(BaseTarget sender);
    public event OnTargetHitHandler OnTargetHitEvent;

    public abstract void PopUpTarget();
    public abstract void PopUpTargetWithDelay(float delaySeconds);
    public abstract void PopDownTarget();

    public abstract bool TargetIsRaised { get; }

    protected void DispatchOnTargetHitEvent() {
        if (OnTargetHitEvent != null) {
            OnTargetHitEvent(this);
        }
    }
}
