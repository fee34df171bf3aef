/*
 * Connects the game's inventory to Unity IAP as non-consumable products. Start maps each
 * purchasable item to a store product ID in both directions and starts initialization; the store
 * then calls OnInitialized, which reconciles owned receipts with the local inventory, or
 * OnInitializeFailed. BuyProduct starts a purchase whose outcome arrives through ProcessPurchase
 * or OnPurchaseFailed, and each of these reports a tracking event filled by AddCommonParameters.
 */
using System;
using System.Collections.Generic;
using EvbeDex;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaserGVR : Purchaser, IStoreListener
{
    private IStoreController storeController;
    private IExtensionProvider storeExtensionProvider;

    /// <summary>
    /// Item to store ID and its reverse, both filled in Start and used by every later lookup.
    /// </summary>
    private Dictionary<InventoryCatalogue.ItemID, string> productIDs;
    private Dictionary<string, InventoryCatalogue.ItemID> itemIDs;

    void Start()
    {
        Debug.Log("Purchaser: starting");
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        var purchasableItems = ItemCatalogue.GetPurchasableItems();
        productIDs = new Dictionary<InventoryCatalogue.ItemID, string>(purchasableItems.Count);
        itemIDs = new Dictionary<string, InventoryCatalogue.ItemID>(purchasableItems.Count);
        foreach (InventoryCatalogue.ItemID item in purchasableItems)
        {
            // The ID is the item's enum value after a fixed prefix, so an item whose value is 7
            // becomes "wg.7".
            string productID = "wg." + ((int)item).ToString();
            productIDs[item] = productID;
            itemIDs[productID] = item;
            builder.AddProduct(productID, ProductType.NonConsumable);
        }

        // Initialization is asynchronous; until OnInitialized runs, storeController stays null and
        // IsInitialized returns false.
        UnityPurchasing.Initialize(this, builder);
    }

    public override bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    public override void BuyProduct(InventoryCatalogue.ItemID itemId)
    {
        // Throws when the item is not in the purchasable list, and relies on OnInitialized having
        // set storeController.
        string productID = productIDs[itemId];
        Product product = storeController.products.WithID(productID);

        if (product == null)
        {
            EvbeDex.Tracking.Track("rg_iap_error").AddParameter("message", "Product not found: " + productID).Submit();
            return;
        }
        if (!product.availableToPurchase)
        {
            EvbeDex.Tracking.Track("rg_iap_error").AddParameter("message", "Product not available: " + productID).Submit();
            return;
        }

        Debug.LogFormat("Purchaser: Purchasing product {0}", product.definition.id);
        EvbeDex.Tracking.TrackingEvent ev = EvbeDex.Tracking.Track("rg_iap_purchase_initiate");
        AddCommonParameters(ev, product);
        ev.Submit();
        // The result comes back later through ProcessPurchase on success or OnPurchaseFailed
        // otherwise.
        storeController.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("Purchaser: OnInitialized");
        storeController = controller;
        storeExtensionProvider = extensions;

        Inventory inventory = Inventory.Instance;
        foreach (var kvp in productIDs)
        {
            InventoryCatalogue.ItemID item = kvp.Key;
            string productID = kvp.Value;
            Product product = storeController.products.WithID(kvp.Value);

            // A receipt means the store reports the product as owned; the inventory is brought
            // into line both ways, so a receipt restores a missing item and no receipt revokes an
            // owned one.
            bool inStore = product.receipt != null;

            bool inInventory = inventory.HasBoughtItem(item);
            if (inStore && !inInventory)
            {
                Debug.LogWarningFormat("Purchaser: Item {0} has been purchased but is not in the inventory - adding it", productID);
                inventory.MarkAsBought(item, false);
            }
            else if (!inStore && inInventory)
            {
                Debug.LogWarningFormat("Purchaser: Item {0} has not been purchased but is in the inventory - removing it", productID);
                inventory.MarkAsNotBought(item);
            }
        }
        // Runs after reconciliation so progression sees the corrected inventory.
        Progression.Instance.UpdateIAPRelatedProgression();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogErrorFormat("Purchaser: OnInitializeFailed InitializationFailureReason: {0}", error);
        EvbeDex.Tracking.Track("rg_iap_initialize_error").AddParameter("message", error.ToString()).Submit();
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string productId = args.purchasedProduct.definition.id;

        InventoryCatalogue.ItemID item;
        // Products the game did not register are still completed rather than left pending, and are
        // only tracked.
        if (!itemIDs.TryGetValue(productId, out item))
        {
            Debug.LogErrorFormat("Purchaser: Product {0} purchased, but unknown", productId);
            EvbeDex.Tracking.TrackingEvent ev = EvbeDex.Tracking.Track("rg_iap_purchase_success_unknown_product");
            AddCommonParameters(ev, args.purchasedProduct);
            ev.Submit();
            return PurchaseProcessingResult.Complete;
        }

        // Buying an item already owned grants nothing and sends no signal or success event.
        bool ownedItemSinceBefore = Inventory.Instance.HasBoughtItem(item);
        Debug.LogFormat("Purchaser: Product {0} ({1}) purchased (own item since before: {2})", productId, item, ownedItemSinceBefore);

        if (ownedItemSinceBefore)
        {
            // User already owns the product somehow. no need to dispatch the signal
            // Return a flag indicating whether this product has completely been received, or if the application needs to be reminded of this purchase at next app launch
            // Use PurchaseProcessingResult.Pending when the purchase needs to be validated on the server before the user can be given access to the content
            return PurchaseProcessingResult.Complete;
        }
        else
        {
            // The item is marked owned before the signal fires, so listeners already see it in the
            // inventory.
            Inventory.Instance.MarkAsBought(item, true);
            Signals.PurchasedItem.Dispatch(item);

            EvbeDex.Tracking.TrackingEvent ev = EvbeDex.Tracking.Track("rg_iap_purchase_success");
            AddCommonParameters(ev, args.purchasedProduct);
            ev.Submit();
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs to be reminded of this purchase at next app launch
        // Use PurchaseProcessingResult.Pending when the purchase needs to be validated on the server before the user can be given access to the content
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        EvbeDex.Tracking.TrackingEvent ev = EvbeDex.Tracking.Track("rg_iap_purchase_failed");
        AddCommonParameters(ev, product);
        ev.AddParameter("message", failureReason.ToString());
        ev.Submit();

        // Logs the store-specific ID, which can differ from the ID registered in Start.
        Debug.LogErrorFormat("Purchaser: OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason);
    }

    public override string GetItemPrice(InventoryCatalogue.ItemID itemID)
    {
        // Returns null when the store is not ready or the product cannot currently be bought, so
        // callers must handle a missing price.
        if (!IsInitialized())
        {
            Debug.LogWarning("Purchaser not initialized");
            return null;
        }
        Product product = storeController.products.WithID(productIDs[itemID]);
        if (!product.availableToPurchase) { return null; }
        return product.metadata.localizedPriceString;
    }

    private void AddCommonParameters(EvbeDex.Tracking.TrackingEvent ev, Product product)
    {
        InventoryCatalogue.ItemID itemId;
        // An ID with no mapped item, as in ProcessPurchase's unknown-product branch, gets product
        // and ticket data but no item data.
        bool gotItem = itemIDs.TryGetValue(product.definition.id, out itemId);
        if (gotItem)
        {
            ZangiefTracking.AddItemData(ev, itemId);
        }
        ZangiefTracking.AddProductData(ev, product);
        ZangiefTracking.AddCurrentTickets(ev);
    }
}
