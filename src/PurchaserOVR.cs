/*
 * Implements Purchaser without any store connection: IsInitialized returns false, so BuyProduct
 * logs a warning and returns before recording the item or tracking, and GetItemPrice returns
 * "---". FakePurchase grants an item through the same inventory and signal path as a real
 * purchase, looking it up by product ID in itemIDs.
 */
using System.Collections.Generic;
using EvbeDex;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaserOVR : Purchaser {

    private Dictionary<InventoryCatalogue.ItemID, string> productIDs;
    private Dictionary<string, InventoryCatalogue.ItemID> itemIDs;


    void Start()
    {
        Debug.Log("Purchaser: starting");
    }

    public override bool IsInitialized() {
        return false;
    }

    public override void BuyProduct(InventoryCatalogue.ItemID itemID)
    {
        if (!IsInitialized()) 
        {
            Debug.LogWarning("Trying to by but, Purchaser not initialized");
            return;
        }

        Debug.LogFormat("Purchaser: Purchasing product {0}", itemID);
        // Remembered as the purchase in progress; the tracking event that follows gets no extra
        // parameters because AddCommonParameters has an empty body.
        currentBuyItem = itemID;
        EvbeDex.Tracking.TrackingEvent ev = EvbeDex.Tracking.Track("rg_iap_purchase_initiate");
        AddCommonParameters(ev, itemID);
        ev.Submit();
    }

    private InventoryCatalogue.ItemID currentBuyItem;
    private bool areProductsAvailable = false;

    public override string GetItemPrice(InventoryCatalogue.ItemID itemID) {
        if (!IsInitialized()) {
            Debug.LogWarning("Trying to get price, Purchaser not initialized");
            return "---";
        }

            return "$0.01";
    }

    private void AddCommonParameters(EvbeDex.Tracking.TrackingEvent ev, InventoryCatalogue.ItemID itemId) { }


    private void FakePurchase(string productId)
    {
        InventoryCatalogue.ItemID item;
        // An ID missing from itemIDs is logged and ignored.
        if (!itemIDs.TryGetValue(productId, out item))
        {
            Debug.LogErrorFormat("Purchaser: Product {0} purchased, but unknown", productId);
            return;
        }

        bool ownedItemSinceBefore = Inventory.Instance.HasBoughtItem(item);
        Debug.LogFormat("Purchaser: FakeProduct {0} ({1}) purchased (own item since before: {2})", productId, item, ownedItemSinceBefore);

        if (ownedItemSinceBefore)
        {
            // User already owns the product somehow. no need to dispatch the signal
        }
        else
        {
            // A new item is marked bought before PurchasedItem fires, in the same order as
            // PurchaserGVR.ProcessPurchase.
            Inventory.Instance.MarkAsBought(item, true);
            Signals.PurchasedItem.Dispatch(item);
        }
    }
}
