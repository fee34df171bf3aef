/*
 * Menu entry that, when selected, puts the parent menu into inspect mode and shows the credits,
 * undoing both when the credits cancel.
 */
using UnityEngine;

using EvbeDex;

public class CollectionCreditsItem : SelectableItem
{
    private HierarchicalMenu menu;

    public override void Awake()
    {
        base.Awake();
        menu = GetComponentInParent<HierarchicalMenu>();
    }

    public override void Select()
    {
        menu.InspectItem(this);
        CreditsDisplay.Instance.Display(OnCancel);
    }

    public void OnCancel()
    {
        CreditsDisplay.Instance.CreditsHide();
        menu.StopInspectingItem();
    }
}
