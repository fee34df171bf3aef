using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A menu of levels of selectable items (issue "Collection menu" completes its navigation).
/// </summary>
public class HierarchicalMenu : MonoBehaviour
{
	readonly Stack<MenuLevel> levels = new Stack<MenuLevel>();

	public MenuLevel CurrentLevel
	{
		get { return levels.Count > 0 ? levels.Peek() : null; }
	}

	public void PushLevel(MenuLevel level)
	{
		levels.Push(level);
	}

	public void InspectItem(SelectableItem item)
	{
	}

	public void StopInspectingItem()
	{
	}

	public void HideAndDeactivate()
	{
		gameObject.SetActive(false);
	}
}
