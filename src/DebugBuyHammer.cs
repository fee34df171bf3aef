/*
 * Focusable button whose Holder child is found in Start. Focus scales that child to 2, and losing
 * focus scales it back to 1, over half a second with an elastic ease. The helper methods lock and
 * unlock the pointer and the avatar.
 */
using UnityEngine;
using EvbeDex;

public class DebugBuyHammer : DebugButton
{
    public enum Action { BuyHammer, BuyBundle, BuyBundleFromPidgey, BuyBundleFromGolf, Unbuy, Cancel };

    public PlayerAvatar playerAvatar;
    public Transform positionPlayerOnHammerBuy;
    public UnlockButton hammerUnlockButton = null;
    public Action buttonAction;

    GameObject buttonGraphicsHolder = null;

    private void Start()
    {
        buttonGraphicsHolder = Find.ChildByName(this, "Holder");
    }

    override public void OnFocus(bool focus)
    {
        float scale = focus ? 2.0f : 1.0f;
        // Cancelling first stops an unfinished scale tween from running against the new one when
        // focus changes quickly.
        LeanTween.cancel(buttonGraphicsHolder);
        LeanTween.scale(buttonGraphicsHolder, new Vector3(scale, scale, scale), 0.5f).setEase(LeanTweenType.easeOutElastic);
    }

    override public void OnSelect()
    {
    }

    private void ShowControllerLockAvatar()
    {
        SingleInstanceBehavior<ControllerPointer>.Instance.Show();  
        playerAvatar.DisablePlayerAvatarMovement();
    }

    /// <summary>
    /// Movement returns half a second after the pointer is hidden, through a LeanTween delayed call
    /// bound to this object.
    /// </summary>
    private void HideControllerUnlockAvatar()
    {
        SingleInstanceBehavior<ControllerPointer>.Instance.Hide();
        LeanTween.delayedCall(gameObject, 0.5f, () => {
            playerAvatar.EnablePlayerAvatarMovement();
        });
    }
}
