/*
 * Click target for buying the hammer game pack, shown only while that game is not owned. Start and
 * each hammerGameStatusUpdated signal set the object active or inactive from
 * Inventory.HasBoughtHammerGame. Interact switches the ControllerPointer to UI, stops the assigned
 * playerAvatar and asks PackPurchaseBoardDisplay to show unigamepackID, with OnCancel as the
 * callback. OnCancel hides the boards and, half a second later, restores movement and the World
 * pointer state.
 */
using UnityEngine;
using EvbeDex;

public class ClickInteractionBuyHammer : ClickInteraction
{
    public InventoryCatalogue.ItemID unigamepackID;
    public PlayerAvatar playerAvatar;

    private void Start()
    {
        // The subscription is made before the possible deactivation below, so a later status
        // change can reactivate this object. It is removed in OnDestroy.
        Signals.hammerGameStatusUpdated.Dispatched += OnHammerGameStatusUpdated;

        // disable if bought hammer game
        if(Inventory.Instance.HasBoughtHammerGame())
        {
            gameObject.SetActive(false);
        }
    }

    public override SpeechBubble.TutorialID CanInteract()
    {
        bool available = SingletonBehavior<Progression>.Instance.IsBuyHammerGameAllowed();
        return available ? tutorialID : NOINTERACTION;
    }

    public override void Interact(PlayerAvatar avatar)
    {
        ShowControllerLockAvatar();
        avatar.HideSpeechBubble();

        // only purchase once!
        PackPurchaseBoardDisplay display = SingleInstanceBehavior<PackPurchaseBoardDisplay>.Instance;

        // A purchase is requested only while the display component is disabled, so a click while
        // it is enabled starts no second purchase.
        if (!display.enabled)
        {
            display.PackPurchase(unigamepackID, OnCancel);
        }
    }

    private void OnCancel()
    {
        HideControllerMoveUnlockAvatar();
        SingleInstanceBehavior<PackPurchaseBoardDisplay>.Instance.PackBoardsHide();
    }

    private void ShowControllerLockAvatar()
    {
        SingleInstanceBehavior<ControllerPointer>.Instance.ChangeState(ControllerPointer.ControllerState.UI);
        playerAvatar.DisablePlayerAvatarMovement();
    }

    private void HideControllerMoveUnlockAvatar()
    {
        // Movement and the World pointer state come back together, 0.5 seconds later, through a
        // LeanTween delayed call tied to this object.
        LeanTween.delayedCall(gameObject, 0.5f, () =>
        {
            playerAvatar.EnablePlayerAvatarMovement();
            SingleInstanceBehavior<ControllerPointer>.Instance.ChangeState(ControllerPointer.ControllerState.World);
        });
    }

    private void OnHammerGameStatusUpdated()
    {
        if (Inventory.Instance.HasBoughtHammerGame())
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        Signals.hammerGameStatusUpdated.Dispatched -= OnHammerGameStatusUpdated;
    }
}
