using UnityEngine;

public class DebugTryRemoveItems : DebugButton
{
	public InventoryCatalogue.ItemID itemID;
	
	private Vector3 scale;
	
	public void Awake()
	{
		scale = transform.localScale;
	}
	
	public override void OnFocus(bool focus)
	{
		transform.localScale = scale * (focus ? 1.2f : 1f);
	}
	
	public override void OnSelect()
	{
		Inventory.Instance.TryRemoveItem(itemID, 1);
	}
}
