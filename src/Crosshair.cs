using UnityEngine;

/**
 * Simple dynamic crosshair script. Gets attached (in world space) to
 * wherever the focus is pointing in the current scene. Changes texture and
 * size based on whether the object that the focus is looking at is a crosshair interactable (see CrosshairInteractable)
 */
public class Crosshair : MonoBehaviour 
{
  public LayerMask layerForImpact;
  [HideInInspector] public Transform aimTransform;
  public float offsetFromObjects  = 0.3f;

  public float defaultScale                 = 0.1f;
  public Texture idleTexture;
  public Texture focusedTexture;

  private Transform lastHitTransform;
  private CrosshairInteractable lastHitInteractable;
  private Camera mainCamera;
  private Renderer rendererComponent;

  /* UNITY EVENTS */

  void Awake()
  {
    rendererComponent = EvbeDex.Find.ComponentOnGameObject<Renderer>(this);
    mainCamera = Camera.main;
  }

  void Update() 
  {
    // create a ray based on place crosshair is looking
    Ray ray = new Ray (aimTransform.position, aimTransform.forward);

    // find what the ray impacts and set the location of the crosshair
    RaycastHit hitInfo;
    bool rayIntersected = Physics.Raycast (ray, out hitInfo, float.PositiveInfinity, layerForImpact);
    Transform hitTransform = rayIntersected ? hitInfo.transform : null;

    // if the thing that the ray is hitting is new, perform the necessary changes (calling the interactible events)
    CrosshairInteractable hitInteractable = null;
    if (hitTransform != lastHitTransform) {
      lastHitTransform = hitTransform;

      hitInteractable = hitTransform == null ? null : hitTransform.gameObject.GetComponent<CrosshairInteractable> ();

      if (lastHitInteractable != null) {
        lastHitInteractable.OnHoverEnd ();
      }
      if (hitInteractable != null) {
        hitInteractable.OnHoverStart ();
      }
      lastHitInteractable = hitInteractable;
    }

    // If the selected interactible was clicked
    if (lastHitInteractable != null && EvbeDex.SingleInstanceBehavior<GarteTro>.Instance.ButtonWasReleased(GarteTro.Button.Click)) {
      lastHitInteractable.OnSelect ();
    }

    // Draw the crosshair, if being pointed at a valid object
    if (rayIntersected) {
      float distance = Vector3.Distance (hitInfo.point, aimTransform.position);
      float scale = defaultScale * (lastHitInteractable != null ? lastHitInteractable.crosshairScale : 1f);
      transform.position = aimTransform.position + (aimTransform.forward * (distance - offsetFromObjects));
      transform.localScale = new Vector3 (scale, scale, scale) * (distance * 0.3f);
      bool selectable = lastHitInteractable != null && lastHitInteractable.IsSelectable ();
      rendererComponent.material.mainTexture = selectable ? focusedTexture : idleTexture;
      rendererComponent.enabled = true;
    } else {
      rendererComponent.enabled = false;
    }
	}
}
