/*
 * Debug button that grows to 1.2 times its scale while focused and adds one itemToGive to the
 * inventory when selected.
 */
using UnityEngine;

public class DebugGiveItemButton : DebugButton
{
	public InventoryCatalogue.ItemID itemToGive;

	private Vector3 scale;

	void Awake()
	{
		scale = transform.localScale;
	}
	
	public override void OnFocus(bool focus)
	{
		transform.localScale = scale * (focus ? 1.2f : 1f);
	}
	
	public override void OnSelect()
	{
		Inventory.Instance.AddItem(itemToGive, 1);
	}
}
