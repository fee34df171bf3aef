/*
 * Shop entry that starts a purchase of its item when selected. It deactivates itself once the
 * inventory owns that item, which is checked at Start and again on every inventory change signal.
 */
using EvbeDex;
using UnityEngine;


public class BuyItemButton : SelectableItem
{
    [SerializeField] private InventoryCatalogue.ItemID itemToBuy;

    void Start () {
    	if (Inventory.Instance.HasItem(itemToBuy)) {
    		Hide();
    	}
        Signals.InventoryItemChanged.Dispatched += OnInventoryChanged;
    }

    public override void Select ()
    {
        BuyItem();
    }

    private void OnInventoryChanged(InventoryCatalogue.ItemID itemID) {
    	if (itemID == itemToBuy && Inventory.Instance.HasItem(itemToBuy)) {
    		Hide();
    	}
    }

    void Hide ()
    {
        gameObject.SetActive (false);
    }

    // Simple proxy to buy item.
    private void BuyItem() {
        var purchaser = SingleInstanceBehavior<Purchaser>.Instance;
        // If the purchaser is not ready, selecting the button only logs a warning and buys
        // nothing.
        if (!purchaser.IsInitialized()) {
            Debug.LogWarning ("Purchaser not initialized");
            return;
        }
        purchaser.BuyProduct(itemToBuy);
    }

    public override void OnDestroy(){
        base.OnDestroy();
        Signals.InventoryItemChanged.Dispatched -= OnInventoryChanged;
    }
}
