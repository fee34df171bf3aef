/*
 * Builds analytics events and submits them through EvbeDex.Tracking. SendProgressionUpdate and
 * SendPassAndPlayEvents submit whole events. The Add helpers only add parameters and return the
 * same event, so callers can chain them and must call Submit themselves.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class ZangiefTracking : EvbeDex.SingletonBehavior<ZangiefTracking>
{
    public static void SendProgressionUpdate(Progression.GameState specifiedState, float timeSinceLastState)
    {
        var ev = EvbeDex.Tracking.Track(
            string.Format("rg_progression_{0}", (int)specifiedState));
        ev.AddParameter("new_state_name", specifiedState.ToString());
        // Unscaled seconds since launch.
        ev.AddParameter("time_since_app_start", Time.realtimeSinceStartup);
        ev.AddParameter("time_since_last_state", timeSinceLastState);
        // Reads the live currency count from Inventory at send time.
        ev.AddParameter("tickets_current", Inventory.Instance.GetNumItems(InventoryCatalogue.ItemID.UniverseCurrencyA));
        ev.Submit();
    }

    public static EvbeDex.Tracking.TrackingEvent AddItemData(EvbeDex.Tracking.TrackingEvent ev, InventoryCatalogue.ItemID itemId)
    {
        ev.AddParameter("item_id", itemId.ToString());
        var itemCategory = ItemCatalogue.GetCategory(itemId);
        ev.AddParameter("item_category", itemCategory.ToString());
        return ev;
    }

    public static EvbeDex.Tracking.TrackingEvent AddProductData(EvbeDex.Tracking.TrackingEvent ev, Product product)
    {
        // The decimal price is converted to double for the event.
        ev.AddParameter("price", decimal.ToDouble(product.metadata.localizedPrice));
        ev.AddParameter("currency", product.metadata.isoCurrencyCode);
        ev.AddParameter("product_id", product.definition.id);
        return ev;
    }

    public static EvbeDex.Tracking.TrackingEvent AddCurrentTickets(EvbeDex.Tracking.TrackingEvent ev)
    {
        ev.AddParameter("tickets_current", Inventory.Instance.GetNumItems(InventoryCatalogue.ItemID.UniverseCurrencyA));
        return ev;
    }

    /// <summary>
    /// Each optional value is added only when non-null; a player count of 0 is still sent.
    /// </summary>
    public static void SendPassAndPlayEvents(string eventName, string currentState = null, int? numberOfPlayers = null, string currentMinigame = null, object level = null)
    {
        var ev = EvbeDex.Tracking.Track(eventName);
        if (currentState != null)
        {
            ev.AddParameter("current_state", currentState);
        }
        if (currentMinigame != null)
        {
            ev.AddParameter("current_minigame", currentMinigame);
        }
        if (numberOfPlayers != null)
        {
            ev.AddParameter("no_of_players", numberOfPlayers.Value);
        }
        if (level != null)
        {
            // Any object is accepted and sent as its ToString text.
            ev.AddParameter("level", level.ToString());
        }
        ev.Submit();
    }
}
