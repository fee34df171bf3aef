using UnityEngine;

/// <summary>
/// The wands' visuals (issue "Slowpoke wand minigame" completes it).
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
