using UnityEngine;

/// <summary>
/// The Slowpoke wands: for each wand item, its visual and its unique fragment.
/// </summary>
public class SlowpokeWandList : MonoBehaviour
{
	[System.Serializable]
	public class WandDefinition
	{
		public InventoryCatalogue.ItemID itemID;
		public GameObject visualPrefab;
		public GameObject uniqueFragmentPrefab;
	}

	public WandDefinition[] wands;

	public WandDefinition GetWandDefinition(InventoryCatalogue.ItemID wandID)
	{
		return System.Array.Find(wands, wand => wand.itemID == wandID);
	}
}
