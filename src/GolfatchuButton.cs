/*
 * Base for menu buttons; the click, enter and exit hooks do nothing unless overridden.
 */
using UnityEngine;

public abstract class GolfatchuButton : MonoBehaviour {
    public virtual void OnClick()
    {
    }

    public virtual void OnEnter()
    {
    }

    public virtual void OnExit()
    {
    }
}
