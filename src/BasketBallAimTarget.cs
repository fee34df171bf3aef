/*
 * Drives the aiming crosshair for a hoop. Awake finds it, remembers its authored scale and hides
 * it at zero scale. Show and Hide pop it in and out with 0.2 s scale tweens and the aim sound.
 * Update spins its outer ring and, for multishot hoops, fills the inner timer ring from the hoop's
 * remaining lifetime.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BasketBallAimTarget : MonoBehaviour {
    #region Constants
    private const float rotationSpeed = 10.0f;
    #endregion

    #region vars
    private Transform crosshair;    
    private Transform crosshairOuterRing;
    private SpriteRenderer crosshairInnerTimerRing;
    private MaterialPropertyBlock timerRingPropertyBlock;
    private Vector3 targetScale;
    private BasketHoop basketHoop;
    #endregion

    #region Defaults
    private void Awake() {
        this.crosshair = EvbeDex.Find.ComponentOnChild<Transform>(this, "../Crosshair");
        this.crosshairOuterRing = EvbeDex.Find.ChildTransformByName(this, crosshair, "BasketCrosshairOut");
        this.crosshairInnerTimerRing = EvbeDex.Find.ComponentOnChild<SpriteRenderer>(this, crosshair.gameObject, "BasketCrosshairTimer");
        this.timerRingPropertyBlock = new MaterialPropertyBlock();
        this.timerRingPropertyBlock.SetFloat("_Progress", 0f);
        this.crosshairInnerTimerRing.SetPropertyBlock(this.timerRingPropertyBlock);
        // The authored scale is the size Show grows back to, so it must be read before the scale
        // is zeroed below.
        this.targetScale = this.crosshair.transform.localScale;
        this.crosshair.transform.localScale = Vector3.zero;
        this.crosshair.gameObject.SetActive(false);
        this.basketHoop = this.GetComponentInParent<BasketHoop>();
    }

    private void Update() {
        // Rotate takes degrees, so the ring turns 10° per second about its local z axis.
        crosshairOuterRing.Rotate(Vector3.forward * rotationSpeed * Time.deltaTime);
        
        //inner progress only for multi-shot hoops
        if (basketHoop != null && basketHoop.Type == BasketHoop.HoopType.Multishot) {
            float percentageLeft = basketHoop.percentageLifeTimeLeft();
            // Reading the block first keeps any other values already set on this renderer's block,
            // and the property block changes _Progress without creating a separate material.
            this.crosshairInnerTimerRing.GetPropertyBlock(this.timerRingPropertyBlock);
            this.timerRingPropertyBlock.SetFloat("_Progress", percentageLeft);
            this.crosshairInnerTimerRing.SetPropertyBlock(this.timerRingPropertyBlock);
        }
    }
    #endregion

    #region Methods
    public void Show() {
        crosshair.gameObject.SetActive(true);
        // Cancelling a running Hide tween without its completion callback stops that callback from
        // deactivating the crosshair after it has been shown again.
        LeanTween.cancel(crosshair.gameObject, false);
        LeanTween.scale(crosshair.gameObject, targetScale, 0.2f);
        MasterAudio.PlaySound3DAtTransformAndForget("AimSound", this.transform);
    }

    public void Hide() {
        if (crosshair.gameObject.activeSelf) {
            LeanTween.cancel(crosshair.gameObject);
            // The crosshair is deactivated only once the shrink finishes, so it stays visible
            // while scaling to zero.
            LeanTween.scale(crosshair.gameObject, Vector3.zero, 0.2f).setOnComplete(() => { crosshair.gameObject.SetActive(false); });
            MasterAudio.FadeOutAllOfSound("AimSound", 0.2f);
        }
    }

    public void MoveCrosshair(float x, float y) {
        crosshair.localPosition = new Vector3(x, y, crosshair.localPosition.z);
    }

    public void OnDestroy() {
        LeanTween.cancel(crosshair.gameObject);
    }

    public Transform GetCrosshair() {
        return crosshair;
    }
    #endregion
}
