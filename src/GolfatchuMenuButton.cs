/*
 * Level-select button that stays locked until a stored course-set score reaches requiredScore and,
 * if requiresItemToUnlock is set, the player owns requiredItem or the hammer bundle item.
 * Selecting an unlocked button dispatches Click with its scene name; the isCheating flag bypasses
 * the lock. Lock signs are toggled from that state, and inventory changes to the relevant items
 * re-evaluate it.
 */
using UnityEngine;
using BelvaNia;

public class GolfatchuMenuButton : SelectableItem {

    public static Signal<string> Click = new Signal<string>(6031, Signals.localQueue);
    public static bool isCheating = false;

    public int requiredScoreSetId;
    public int requiredScore;

    public bool requiresItemToUnlock;
    public InventoryCatalogue.ItemID requiredItem;

    public string sceneToLoad;
    bool clicked;
    bool unlocked;
    GameObject lockSignBig;
    GameObject lockSignSmall;
    GameObject lockText;
    PackPurchasing packPurchasing;


    void Start() {
        lockSignBig = EvbeDex.Find.ChildByName(this, "SelectionFeedback/AnimatedItem/Canvas/LockSignBig");
        lockSignSmall = EvbeDex.Find.ChildByName(this, "SelectionFeedback/AnimatedItem/Canvas/LockSignSmall");
        lockText = EvbeDex.Find.ChildByName(this, "SelectionFeedback/AnimatedItem/Canvas/LockText");
        UpdateLockStatus();
        Signals.InventoryItemChanged.Dispatched += OnInventoryItemChanged;

        if (requiredItem == InventoryCatalogue.ItemID.UniverseGolfLevelPackA) {
            // The purchase board is looked up only for the level-pack A item, so other locked
            // buttons open nothing when selected.
            packPurchasing = GetComponentInParent<PackPurchasing>();
        }
    }

    void UpdateLockStatus() {
        var record = EvbeDex.SingletonBehavior<GolfatchuScoreTracker>.Instance.LoadCourseSetRecord(requiredScoreSetId);
        // Example: requiredScore 30 with a record of 25 stays locked whatever items are owned; a
        // record of 30 unlocks unless an item is also required and not owned.
        unlocked = record.courseSetRecord >= requiredScore;

        if (requiresItemToUnlock) {
            unlocked = unlocked && (Inventory.Instance.HasItem(requiredItem) 
                        || Inventory.Instance.HasItem(InventoryCatalogue.ItemID.UniversePidgeyGolfHammerBundle));
        }

        if (unlocked) {
            SetUnlocked();
        } else {
            SetLocked();
        }
    }


    void SetLocked() {
        lockSignBig.SetActive(true);
        lockSignSmall.SetActive(true);
        lockText.SetActive(true);
    }

    void SetUnlocked() {
        lockSignBig.SetActive(false);
        lockSignSmall.SetActive(false);
        lockText.SetActive(false);
    }

    public override void Select() {
        // clicked latches after the first dispatch, so later selections never send Click again.
        if (!clicked) {
            if (unlocked || isCheating) {
                Click.DispatchImmediately(sceneToLoad);
                clicked = true;
            }
        }

        if (!unlocked && packPurchasing != null) {
            packPurchasing.OpenPurchaseBoard();
        }
    }

    void OnInventoryItemChanged(InventoryCatalogue.ItemID itemID ) {
        if (requiresItemToUnlock) {
            if (itemID == requiredItem || itemID == InventoryCatalogue.ItemID.UniversePidgeyGolfHammerBundle) {
                UpdateLockStatus();
            }
        }
    }

    public override void OnDestroy() {
        base.OnDestroy();
        Signals.InventoryItemChanged.Dispatched -= OnInventoryItemChanged;
    }
}
