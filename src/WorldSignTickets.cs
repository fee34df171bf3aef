/*
 * Shows the player's UniverseCurrencyA count on the child Text at "Canvas/TicketCount", filling it
 * at Start and refreshing it whenever the inventory signal reports that item changed.
 */
using EvbeDex;
using UnityEngine;
using UnityEngine.UI;

public class WorldSignTickets : MonoBehaviour
{
	private Text ticketCountText;

	private void Start()
	{
		ticketCountText = Find.ComponentOnChild<Text>(this, "Canvas/TicketCount");
		Signals.InventoryItemChanged.Dispatched += OnInventoryItemChanged;
		UpdateText();
	}

	private void OnInventoryItemChanged(InventoryCatalogue.ItemID itemID)
	{
		// Changes to any other item are ignored.
		if (itemID == InventoryCatalogue.ItemID.UniverseCurrencyA)
		{
			UpdateText();
		}
	}

	private void UpdateText()
	{
		ticketCountText.text = Inventory.Instance.GetNumItems(InventoryCatalogue.ItemID.UniverseCurrencyA).ToString();
	}
}
