/*
 * Category entry in the collection menu that opens a submenu of items, shows itself as unavailable
 * when its minigame is locked, and displays a marker when the submenu holds an owned item that is
 * still marked new. Selecting it pushes the submenu onto the parent menu and sends a
 * category-enter tracking event; being selected as a parent sends the matching exit event.
 */
using UnityEngine;

using EvbeDex;

public class CollectionGameCategoryItem : SelectableItem 
{
    [SerializeField] public MenuLevel submenu;
    [SerializeField] public ItemCategory category;

    private HierarchicalMenu menu;

    private GameObject newInCategoryIndicator;

    public override void Awake()
    {
        base.Awake();
        menu = GetComponentInParent<HierarchicalMenu>();

        newInCategoryIndicator = Find.ChildByName(this, "NewInCategoryIndicator");
    }

    private void Start()
    {
        if (!IsAvailable())
        {
            ShowUnavailable();
        }

        // Passing true includes inactive children, so items in a hidden submenu are checked too.
        // One owned, new item is enough, so the loop stops at the first.
        var items = submenu.GetComponentsInChildren<CollectionItemMenuItem>(true);
        bool newInCategory = false; 
        for (int i = 0; i < items.Length; i++)
        {
            var collectionItem = items[i];
            if (Inventory.Instance.HasItem(collectionItem.itemID) && Inventory.Instance.IsItemNewInCollection(collectionItem.itemID))
            {
                newInCategory = true;
                break;
            }
        }

        if (newInCategory)
        {
            ShowNewItemInCategory();
        }
        else
        {
            HideNewItemInCategory();
        }
    }

    private void ShowNewItemInCategory()
    {
        newInCategoryIndicator.SetActive(true);
    }

    private void HideNewItemInCategory()
    {
        newInCategoryIndicator.SetActive(false);
    }

    public override void Select()
    {
        Debug.LogFormat("Selecting submenu {0}", submenu);
        if (!IsAvailable())
        {
            return;
        }

        menu.PushLevel(submenu);

        CollectionTracking.Instance.SendCollectionEvent("rg_collection_category_enter", category);
    }

    public override void SelectedAsParent()
    {
        CollectionTracking.Instance.SendCollectionEvent("rg_collection_category_exit", category);
    }

    private bool IsAvailable()
    {
        var minigame = ItemCatalogue.GetMinigame(category);
        // Hammer uses its own unlock check instead of the attraction lock.
        if (minigame == Minigame.Name.Hammer)
        {
            return Progression.Instance.IsHammerGameUnlocked();
        }

        return !Progression.Instance.IsAttractionLocked(minigame);
    }
}
