using UnityEngine;

/// <summary>
/// One level of a HierarchicalMenu: its children hold the level's items (the items of a level
/// nested below it belong to that level).
/// </summary>
public class MenuLevel : MonoBehaviour
{
	SelectableItem[] items;

	/// <summary>
	/// Taken once, inactive ones included; callers skip the inactive ones.
	/// </summary>
	public SelectableItem[] Items
	{
		get
		{
			if (items == null)
			{
				items = System.Array.FindAll(GetComponentsInChildren<SelectableItem>(true), item => item.GetComponentsInParent<MenuLevel>(true)[0] == this);
			}
			return items;
		}
	}
}
