/*
 * Abstract single-instance contract for store purchases: readiness check, buying by item ID, and
 * price text.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public abstract class Purchaser : EvbeDex.SingleInstanceBehavior<Purchaser> {
	public abstract bool IsInitialized();
	public abstract void BuyProduct(InventoryCatalogue.ItemID itemId);
	public abstract string GetItemPrice (InventoryCatalogue.ItemID itemID);
}
