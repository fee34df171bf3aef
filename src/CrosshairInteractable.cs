using UnityEngine;

/**
 * Interactible to be attached to any object with a collider that increases/decreases 
 * the crosshair size when looking at it (also changing its texture, check the Crosshair object), and has some events for you.
 */
public class CrosshairInteractable : MonoBehaviour 
{

  public float crosshairScale         = 1.0f;

  // returns whether or not the object its attached to can be selected
  public virtual bool IsSelectable() 
  {
    return true;
  }

  // called when the interactible goes from not being looked at to being looked at
  public virtual void OnHoverStart() 
  {}

  // called when the interactible is no longer being looked at
  public virtual void OnHoverEnd() 
  {}

  // called when the interactible was clicked after being looked at
  public virtual void OnSelect() 
  {}
}
