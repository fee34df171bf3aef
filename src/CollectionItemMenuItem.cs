/*
 * Collection menu entry for one inventory item that shows whether the item is owned, equipped and
 * new, and opens the item inspector with equip, purchase and cancel callbacks. The equipped and
 * new markers are refreshed in Awake, in every Update and right after equipping; the new marker
 * also refreshes on inventory-change signals. A purchase signal for this item waits one second,
 * then shows the entry as available and plays an unlock sound and effect.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

using EvbeDex;

public class CollectionItemMenuItem : SelectableItem
{
    public InventoryCatalogue.ItemID itemID;

    private GameObject equippedObject;
    private GameObject isNewObject;

    private HierarchicalMenu menu;

    public override void Awake()
    {
        base.Awake();
        menu = GetComponentInParent<HierarchicalMenu>();

        if (!Inventory.Instance.HasItem(itemID))
        {
            ShowUnavailable();
        }

        equippedObject = Find.ChildByName(this, "Equipped");
        UpdateEquipped();

        isNewObject = Find.ChildByName(this, "NewIndicator");
        UpdateIsNew();

        // These subscriptions are removed in OnDestroy, so the signals keep no handlers for
        // destroyed entries.
        Signals.InventoryItemChanged.Dispatched += OnInventoryItemChanged;
        Signals.PurchasedItem.Dispatched += OnItemPurchased;
    }

    public override void OnDestroy()
    {
        Signals.InventoryItemChanged.Dispatched -= OnInventoryItemChanged;
        Signals.PurchasedItem.Dispatched -= OnItemPurchased;

        base.OnDestroy();
    }

    private void Update()
    {
        UpdateEquipped();
        UpdateIsNew();
    }

    void OnInspectorEquip()
    {
        MasterAudio.FireCustomEvent("SelectItem", this.transform.position);

        var evt = CollectionTracking.Instance.CreateCollectionEvent("rg_collection_inspector_equip");
        CollectionTracking.Instance.AddItemParameters(evt, itemID);
        evt.Submit();

        // Equipping happens after the tracking event is submitted, and the markers are refreshed
        // at once rather than on the next Update.
        Inventory.Instance.EquipItem(itemID, true);
        UpdateEquipped();
        UpdateIsNew();
    }

    private void OnInspectorPurchase()
    {
        BuyItem();
    }

    private void OnInspectorCancel()
    {
        ItemInspector.Instance.Hide();
        menu.StopInspectingItem();
    }

    public override void Select()
    {
        menu.InspectItem(this);
        ItemInspector.Instance.Inspect(this, OnInspectorEquip, OnInspectorPurchase, OnInspectorCancel);
    }

    private void BuyItem()
    {
        Purchaser purchaser = Purchaser.Instance;
        // Without an initialized purchaser, the request is dropped with a warning and the entry
        // stays as it is.
        if (!purchaser.IsInitialized())
        {
            Debug.LogWarning("Purchaser not initialized");
            return;
        }

        purchaser.BuyProduct(itemID);
    }

    private void UpdateEquipped()
    {
        bool equipped = Inventory.Instance.IsItemEquipped(itemID);

        equippedObject.SetActive(equipped);
    }

    private void UpdateIsNew()
    {
        // An item counts as new only when it is also owned, so unowned items never show the
        // marker.
        bool isNew = Inventory.Instance.IsItemNewInCollection(itemID) && Inventory.Instance.HasItem(itemID);

        isNewObject.SetActive(isNew);
    }

    private void UpdateAvailable()
    {
        if (Inventory.Instance.HasItem(itemID))
        {
            ShowAvailable();
        }
        else
        {
            ShowUnavailable();
        }
    }

    private void OnInventoryItemChanged(InventoryCatalogue.ItemID itemID)
    {
        // The signal fires for every item; changes to other items are ignored.
        if (itemID != this.itemID)
        {
            return;
        }

        UpdateIsNew();
    }

    private void OnItemPurchased(InventoryCatalogue.ItemID purchasedItemID)
    {
        if (itemID == purchasedItemID)
        {
            StartCoroutine(ShowItemPurchased()); 
        }
    }

    private IEnumerator ShowItemPurchased()
    {
        yield return new WaitForSeconds(1f);
        UpdateAvailable();
        MasterAudio.PlaySound3DAtTransformAndForget("SmokeEffectUnlock", this.transform);
        var go = ObjectPool.instance.GetObjectForType("PurchaseEffect", false);
        // Places the pooled purchase effect where the unavailable indicator sits.
        go.transform.position = unavailableIndicator.transform.position;
    }
}
