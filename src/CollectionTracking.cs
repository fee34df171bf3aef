/*
 * Builds and submits collection analytics events through Tracking.Track. Each event carries the
 * current ticket count and, once StartStopwatch has run, the seconds since that call. For the
 * prize wheel, WinItem stores the won item and sends an item-won event. WonderWheelAborted then
 * reports completion with that item if one is stored, and an abort otherwise.
 */
using EvbeDex;
using static EvbeDex.Tracking;
using UnityEngine;

public class CollectionTracking : SingletonBehavior<CollectionTracking>
{
    InventoryCatalogue.ItemID? itemIDWonInWheel = null;
    string itemWonInWheel;
    float startTime = float.NaN;

    /// <summary>
    /// Returns this so the call can be chained, as in StartStopwatch().SendCollectionEvent(name).
    /// </summary>
    public CollectionTracking StartStopwatch()
    {
        startTime = Time.realtimeSinceStartup;
        return this;
    }

    public void WonderWheelAborted()
    {
        // Once WinItem has stored an item, leaving the wheel is reported as a completion carrying
        // that item's id and display name; the item is then cleared for the next session.
        if(itemIDWonInWheel != null)
        {
            CreateCollectionEvent("rg_wonderwheel_completed")
            .AddParameter("item_id", itemIDWonInWheel.ToString())
            .AddParameter("item_name", itemWonInWheel)
            .Submit();
            itemIDWonInWheel = null;
        }
        else
        {
            SendCollectionEvent("rg_wonderwheel_aborted");
        }
    }

    public void WinItem(InventoryCatalogue.ItemID newItem, string newItemDisplayName, bool playerHadItem)
    {
        itemIDWonInWheel = newItem;
        itemWonInWheel = newItemDisplayName;

        // Mimic an event that only gets submitted if an item gets won
        CreateCollectionEvent("rg_wonderwheel_item_won")
        .AddParameter("item_id", itemIDWonInWheel.ToString())
        .AddParameter("item_name", itemWonInWheel)
        .AddParameter("already_owned", playerHadItem)
        .Submit();
    }

    public void SendCollectionEvent(string eventName)
    {
        CreateCollectionEvent(eventName).Submit();
    }

    public void SendCollectionEvent(string eventName, ItemCategory itemCategory)
    {
        TrackingEvent ev = CreateCollectionEvent(eventName);
        ev.AddParameter("item_category", itemCategory.ToString());
        ev.Submit();
    }

    public TrackingEvent CreateCollectionEvent(string eventName)
    {
        TrackingEvent ev = Tracking.Track(eventName);

        if (!float.IsNaN(startTime))
        {
            // Example: StartStopwatch at 12.0 s and an event at 15.5 s gives a time_to_action of
            // 3.5.
            ev.AddParameter("time_to_action", Time.realtimeSinceStartup - startTime);
        }
        ev.AddParameter("tickets_current", Inventory.Instance.GetNumItems(InventoryCatalogue.ItemID.UniverseCurrencyA));

        return ev;
    }

    public TrackingEvent AddItemParameters(TrackingEvent ev, InventoryCatalogue.ItemID item)
    {
        // This reads the current count, so it must run before the item is granted if already_owned
        // is to mean "owned beforehand".
        bool playerHadItem = Inventory.Instance.GetNumItems(item) > 0;
        ItemCategory category = ItemCatalogue.GetCategory(item);

        ev.AddParameter("item_id", item.ToString());
        ev.AddParameter("item_category", category.ToString());
        ev.AddParameter("already_owned", playerHadItem);
        return ev;
    }
}
