/*
 * Checks a first run's inventory (30 currency, PidgeyCow equipped), applies an add, a failed and a
 * successful remove, and a new item equipped, then flushes the queued change events and checks
 * them. The restart then continues in ReadBack, which checks that the new balance and equipment
 * hold.
 */
using BelvaNia;
using Xunit;
using ItemID = InventoryCatalogue.ItemID;

public class InventoryTests : GameTest
{
    [Fact]
    public void First_run_spend_equip_and_read_back_after_a_restart()
    {
        if (Isolate()) return;
        var changed = new System.Collections.Generic.List<ItemID>();
        Signals.InventoryItemChanged.Dispatched += changed.Add;
        // SendEvents listens on the local queue, so Flush delivers the queued changes to
        // InventoryItemChanged.
        Signals.localQueue.listeners += SerializedEventsQueue.SendEvents;
        var inventory = Inventory.Instance;
        Assert.Equal(30, inventory.GetNumItems(ItemID.UniverseCurrencyA));
        Assert.True(inventory.IsItemEquipped(ItemID.PidgeyCow));

        inventory.AddItem(ItemID.UniverseCurrencyA, 5);
        // 30 + 5 = 35 is less than 36, so this remove fails; removing 12 then leaves 23, the value
        // ReadBack expects.
        Assert.False(inventory.TryRemoveItem(ItemID.UniverseCurrencyA, 36));
        Assert.True(inventory.TryRemoveItem(ItemID.UniverseCurrencyA, 12));
        inventory.AddItem(ItemID.PidgeyPig);
        inventory.EquipItem(ItemID.PidgeyPig);
        Signals.localQueue.Flush();

        // The currency change comes first, as it was the first call.
        Assert.Equal(ItemID.UniverseCurrencyA, changed[0]);
        Assert.Contains(ItemID.PidgeyPig, changed);
        Restart(nameof(ReadBack));
    }

    public void ReadBack()
    {
        if (Isolate()) return;
        Assert.Equal(23, Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA));
        Assert.True(Inventory.Instance.IsItemEquipped(ItemID.PidgeyPig));
        Assert.False(Inventory.Instance.IsItemEquipped(ItemID.PidgeyCow));
    }
}
