using UnityEngine;
using EvbeDex;

public class PsyduckNotification : MonoBehaviour
{
    public int psyduckPrice;

    Attraction psyduckAttraction;

	// Use this for initialization
	void Start ()
    {
        psyduckAttraction = Find.ComponentOnGameObject<Attraction>(this);

		CheckIfPlayerCanAffordRound();

        // Register to roll updates
        Signals.InventoryItemChanged.Dispatched += OnInventoryItemChanged;
	}

    // Determines if an item was changed
    void OnInventoryItemChanged(InventoryCatalogue.ItemID itemID)
    {
        // Only check text when the item is Round Currency 
        if(itemID == InventoryCatalogue.ItemID.UniverseCurrencyA)
        {
            CheckIfPlayerCanAffordRound();
        }
    }

    void CheckIfPlayerCanAffordRound()
    {
        // New player, hasn't bought the gamepack
        if (psyduckAttraction.IsLocked())
        {
            return;
        }
        else
        {
            Inventory inventory = Inventory.Instance;
            int numRounds = inventory.GetNumItems(InventoryCatalogue.ItemID.UniverseCurrencyA);

            if (numRounds >= psyduckPrice)
            {
                DisplayRoundAvailable();
            }
        }
    }

    void DisplayRoundAvailable()
    {
		TextMesh label = Find.ComponentOnChild<TextMesh>(this, "Label");
		label.text = "Ready!\nPsyduck";
    }

	private void OnDestroy()
	{
    	Signals.InventoryItemChanged.Dispatched -= OnInventoryItemChanged;
	}
}
