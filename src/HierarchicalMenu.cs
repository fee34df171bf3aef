using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// A menu of levels of selectable items. The active MenuLevel below it is the root level. Only the
/// current level's items follow the pointer and take clicks; pushing a level swipes the current
/// items away except the one that opened it, which shows its parent indicator, and the App button
/// goes back a level. While an item is inspected the menu takes no input.
/// </summary>
public class HierarchicalMenu : MonoBehaviour
{
	const float swipeAwayTime = 1f;
	const float highlightMoveTime = 0.5f;
	const float unhighlightMoveTime = 0.05f;
	const float highlightDisplacementAmount = 0.1f;
	static readonly Vector3 swipeDirection = Vector3.up;

	readonly Stack<MenuLevel> levels = new Stack<MenuLevel>();
	// The item that opened each level, null for the root level.
	readonly Stack<SelectableItem> parents = new Stack<SelectableItem>();
	readonly RaycastHit[] raycastHits = new RaycastHit[8];

	SelectableItem hoveredItem;
	SelectableItem selectingItem;
	SelectableItem inspectedItem;
	int inspectionEndFrame = -1;

	/// <summary>
	/// The root level (the active MenuLevel below the menu) is taken on first use, so items may
	/// use the menu before its Start.
	/// </summary>
	public MenuLevel CurrentLevel
	{
		get
		{
			if (levels.Count == 0)
			{
				PushLevel(GetComponentInChildren<MenuLevel>());
			}
			return levels.Peek();
		}
	}

	void Start()
	{
		GarteTro.Instance.AddInputEventListener(GarteTro.Button.App, InputPriorities.hierarchicalMenuBack, OnAppButtonPressed);
	}

	void OnDestroy()
	{
		GarteTro.RemoveInputEventListener(GarteTro.Button.App, InputPriorities.hierarchicalMenuBack, OnAppButtonPressed);
	}

	void Update()
	{
		// The click that closed an inspector must not also select the item behind it.
		if (inspectedItem != null || inspectionEndFrame == Time.frameCount)
		{
			return;
		}

		Ray pointer = ControllerPointer.Instance.pointerRay;
		SelectableItem[] items = CurrentLevel.Items;
		SelectableItem pointedAt = null;
		float closestDistance = float.PositiveInfinity;
		int hitCount = Physics.RaycastNonAlloc(pointer, raycastHits);
		for (int i = 0; i < hitCount; i++)
		{
			var item = raycastHits[i].transform.GetComponentInParent<SelectableItem>();
			if (item != null && raycastHits[i].distance < closestDistance && System.Array.IndexOf(items, item) >= 0)
			{
				pointedAt = item;
				closestDistance = raycastHits[i].distance;
			}
		}

		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].isActiveAndEnabled)
			{
				items[i].UpdateForPointer(pointer);
			}
		}

		if (pointedAt != hoveredItem)
		{
			ClearHover();
			if (pointedAt != null)
			{
				pointedAt.AddPointerPositionalFeedback(highlightMoveTime, highlightDisplacementAmount);
				MasterAudio.PlaySound3DAtTransformAndForget("UiSoundHoover", pointedAt.transform);
			}
			hoveredItem = pointedAt;
		}

		if (pointedAt != null && GarteTro.Instance.ButtonWasPressed(GarteTro.Button.Click))
		{
			MasterAudio.PlaySound("UiSoundKlick");
			selectingItem = pointedAt;
			pointedAt.Select();
			selectingItem = null;
		}
	}

	/// <summary>
	/// Called from an item's Select, that item becomes the new level's parent.
	/// </summary>
	public void PushLevel(MenuLevel level)
	{
		if (levels.Count > 0)
		{
			SwipeAwayItems(selectingItem);
			if (selectingItem != null)
			{
				selectingItem.ShowParentIndicator();
			}
		}
		parents.Push(selectingItem);
		levels.Push(level);
		level.gameObject.SetActive(true);
	}

	void PopLevel()
	{
		ClearHover();
		levels.Pop().gameObject.SetActive(false);
		SelectableItem parent = parents.Pop();
		SwipeBackItems();
		if (parent != null)
		{
			parent.HideParentIndicator();
			parent.SelectedAsParent();
		}
	}

	public void InspectItem(SelectableItem item)
	{
		inspectedItem = item;
		SwipeAwayItems(item);
	}

	public void StopInspectingItem()
	{
		inspectedItem = null;
		inspectionEndFrame = Time.frameCount;
		SwipeBackItems();
	}

	public void HideAndDeactivate()
	{
		enabled = false;
		SwipeAwayItems(null);
		LeanTween.delayedCall(gameObject, swipeAwayTime, delegate () { gameObject.SetActive(false); });
	}

	void ClearHover()
	{
		if (hoveredItem != null)
		{
			hoveredItem.RemovePointerSelectionFeedback(unhighlightMoveTime);
			hoveredItem = null;
		}
	}

	void SwipeAwayItems(SelectableItem staying)
	{
		ClearHover();
		foreach (SelectableItem item in CurrentLevel.Items)
		{
			if (item.isActiveAndEnabled)
			{
				item.RemovePointerSelectionFeedback(unhighlightMoveTime);
				if (item != staying)
				{
					item.SwipeAway(swipeDirection);
				}
			}
		}
	}

	void SwipeBackItems()
	{
		foreach (SelectableItem item in CurrentLevel.Items)
		{
			if (item.isActiveAndEnabled)
			{
				item.SwipeBack();
			}
		}
	}

	GarteTro.CallbackResult OnAppButtonPressed()
	{
		if (!isActiveAndEnabled || inspectedItem != null || levels.Count < 2)
		{
			return GarteTro.CallbackResult.NotConsumed;
		}
		PopLevel();
		return GarteTro.CallbackResult.Consumed;
	}
}
