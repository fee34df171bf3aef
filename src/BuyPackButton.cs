/*
 * Finds its parent menu and PackPurchasing on Awake, deactivates itself if the pack or bundle is
 * already owned, and then listens for inventory changes until OnDestroy. Select hands off to the
 * purchase board, whose shown and cancel callbacks pair InspectItem with StopInspectingItem around
 * the swipe.
 */
using UnityEngine;

public class BuyPackButton : SelectableItem
{
    HierarchicalMenu menu;

    private InventoryCatalogue.ItemID unigamepackID;
    PackPurchasing packPurchasing;
    public override void Awake()
    {
        base.Awake();        
        menu = GetComponentInParent<HierarchicalMenu>();

        packPurchasing = GetComponentInParent<PackPurchasing>();        
        // Without a PackPurchasing parent, no ownership check or inventory subscription happens.
        if (packPurchasing) {
        
            unigamepackID = packPurchasing.unigamepackID;
            if(Inventory.Instance.HasItem(unigamepackID) || Inventory.Instance.HasItem(InventoryCatalogue.ItemID.UniversePidgeyGolfHammerBundle))
            {
                Hide();
            }

            Signals.InventoryItemChanged.Dispatched += OnInventoryChanged;
        }
       
    }

    public override void Select()
    {
        packPurchasing.OpenPurchaseBoard();
    }

    public void OnPurchaseBoardShown()
    {
        SwipeAway(Vector3.up * 1.8f);
        menu.InspectItem(this);
    }
    
    public void onPurchaseBoardCancel()
    {
        menu.StopInspectingItem();
        SwipeBack();
    }

    private void Hide()
    {
        gameObject.SetActive(false);

    }

    private void OnInventoryChanged(InventoryCatalogue.ItemID itemID)
    {
        // Owning the pack counts only when the changed item is the pack itself, while owning the
        // bundle hides the button after any inventory change.
        if ((unigamepackID == itemID && Inventory.Instance.HasItem(unigamepackID)) || Inventory.Instance.HasItem(InventoryCatalogue.ItemID.UniversePidgeyGolfHammerBundle))
        {            
            Hide();
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // Removing the handler stops the shared signal from calling this destroyed button.
        Signals.InventoryItemChanged.Dispatched -= OnInventoryChanged;

    }
}
