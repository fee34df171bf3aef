/*
 * Reacts to the hammer game being bought, using the Attraction on the same object. A PurchasedItem
 * signal for the hammer unlock or the bundle item checks Inventory. If the game is now owned, it
 * moves the player, calls PennyController.HammerGameBought and dispatches hammerGameStatusUpdated.
 * This class also handles that signal: it refreshes the attraction's lock state and, in
 * pass-and-play mode, dispatches PassAndPlayPickAttraction.
 */
using UnityEngine;
using EvbeDex;
using DarkTonic.MasterAudio;

public class HammerAttractionUnlockLogic : MonoBehaviour
{
    public Transform movePlayerToPositionOnBuy;
    public PlayerAvatar playerAvatar;

    Attraction hammerAttraction;
    private PassAndPlay passAndPlay;

    // Start is called before the first frame update
    void Start()
    {
        hammerAttraction = Find.ComponentOnGameObject<Attraction>(this);

        // subscribe to purchasing events
        Signals.PurchasedItem.Dispatched += OnItemPurchased;
        Signals.hammerGameStatusUpdated.Dispatched += OnHammerGameStatusUpdated;

        passAndPlay = SingletonBehavior<PassAndPlay>.Instance;
    }

    private void OnHammerGameStatusUpdated()
    {
        hammerAttraction.UpdateLockStatus();
        if (passAndPlay.PassAndPlayModeActive)
        {
            WorldSignals.PassAndPlayPickAttraction.Dispatch();
        }
    }

    private void OnItemPurchased(InventoryCatalogue.ItemID item)
    {
        if (item == InventoryCatalogue.ItemID.UniverseHammerGameUnlock || item == InventoryCatalogue.ItemID.UniversePidgeyGolfHammerBundle)
        {
            // check if bought hammer
            bool bought = Inventory.Instance.HasBoughtHammerGame();
            // A purchase of either item that still leaves HasBoughtHammerGame false changes
            // nothing.
            if (bought)
            {
                // hammer game was bought
                playerAvatar.MoveToWorldPos(movePlayerToPositionOnBuy.position);

                // play penny glide dialog
                SingletonBehavior<PennyController>.Instance.HammerGameBought();
             
                // update hammer game status on attraction (should call OnHammerUpdated)
                Signals.hammerGameStatusUpdated.Dispatch();
            }
        } 
    }

    private void OnDestroy() {
        Signals.PurchasedItem.Dispatched -= OnItemPurchased;
        Signals.hammerGameStatusUpdated.Dispatched -= OnHammerGameStatusUpdated;
    }
}
