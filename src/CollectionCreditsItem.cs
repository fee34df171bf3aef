using UnityEngine;

using EvbeDex;
using Signals = GlobalSignals;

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
