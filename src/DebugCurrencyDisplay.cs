/*
 * Keeps a Text on the same object showing "Currency: " plus the inventory count of
 * UniverseCurrencyA. It refreshes once in Start and again whenever InventoryItemChanged names that
 * item.
 */
using UnityEngine;
using UnityEngine.UI;
using EvbeDex;

public class DebugCurrencyDisplay : MonoBehaviour
{
    Text currencyDebugText;

	// Use this for initialization
	void Start ()
    {
        currencyDebugText = Find.ComponentOnGameObject<Text>(this);
        
        Signals.InventoryItemChanged.Dispatched += OnInventoryItemChanged;
        UpdateText();
	}

    void OnInventoryItemChanged(InventoryCatalogue.ItemID itemID)
    {
        // Other item IDs are ignored, so the text changes only for this currency.
        if(itemID == InventoryCatalogue.ItemID.UniverseCurrencyA)
        {
            UpdateText();
        }
    }

    void UpdateText()
    {
        currencyDebugText.text = "Currency: " + Inventory.Instance.GetNumItems(InventoryCatalogue.ItemID.UniverseCurrencyA);
    }

	private void OnDestroy()
	{
        Signals.InventoryItemChanged.Dispatched -= OnInventoryItemChanged;
	}
}
