/*
 * Shows a board for inspecting a collection item. Inspect reparents the item under an anchor,
 * tweens it in, stores the equip, purchase and cancel callbacks and enables the component; Hide
 * puts the item back and disables the component. The enabled flag is the open state, and it is
 * read by RefreshUI for the board animation, by the back-button query and by the input handlers.
 * While open, Update routes clicks on the highlighted board button to the stored callbacks after a
 * short lockout, and the App button triggers cancel.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ItemInspector : EvbeDex.SingleInstanceBehavior<ItemInspector>
{
	/// <summary>
	/// This is the length of the move-in tween in seconds, and it is also reused as the input
	/// lockout after opening.
	/// </summary>
	const float appearTime = 0.3f;
	
	Animator boardAnimator;
	Transform inspectItemTransform;
	EvbeDex.LocalizedText boardLabelHeader;
	EvbeDex.LocalizedText boardLabelDescription;
	UnityEngine.UI.Text priceLabel;
	GameObject purchaseInformation;
	GameObject purchaseRoot;
	GameObject equipRoot;

	System.Action onEquip;
	System.Action onPurchase;
	System.Action onCancel;
	UIButton currentHighlightButton;
	UIButton closeButton;

	float inspectStartTime;
	float delayUntilInteractive;

	Transform inspectItemPreviousParent;
	
	CollectionItemMenuItem inspectItem;

	// Use this for initialization
	void Start()
	{
		boardAnimator = EvbeDex.Find.ComponentOnChild<Animator>(this, "Offsetter/Board");
		boardLabelHeader = EvbeDex.Find.ComponentOnChild<EvbeDex.LocalizedText>(this, "Offsetter/Board/Canvas/ItemName");
		boardLabelDescription = EvbeDex.Find.ComponentOnChild<EvbeDex.LocalizedText>(this, "Offsetter/Board/Canvas/ItemDescription");
		inspectItemTransform = EvbeDex.Find.ChildTransformByName(this, "InspectItemTransform");
		priceLabel = EvbeDex.Find.ComponentOnChild<UnityEngine.UI.Text>(this, "Offsetter/Board/Price Tag Root/Price Tag/Visuals/Canvas/Price Tag Label");
		purchaseInformation = EvbeDex.Find.ChildByName(this, "Offsetter/Board/Price Tag Root/Price Tag/Visuals");
		purchaseRoot = EvbeDex.Find.ChildByName(this, "Offsetter/Board/BuyButton");
		equipRoot = EvbeDex.Find.ChildByName(this, "Offsetter/Board/EquipButton");
		closeButton = EvbeDex.Find.ComponentOnChild<UIButton>(this, "Offsetter/Board/CloseButton");
		currentHighlightButton = null;

		// The inspector starts closed, and Update runs only once Inspect enables the component.
		this.enabled = false;

		// The minigame back button is allowed only while the inspector is closed.
		EvbeDex.SingleInstanceBehavior<MinigameUI>.Instance.isBackButtonEnabled += IsMinigameUIBackButtonEnabled;

		Signals.InventoryItemChanged.Dispatched += OnInventoryItemChanged;
		EvbeDex.SingleInstanceBehavior<GarteTro>.Instance.AddInputEventListener(GarteTro.Button.App, InputPriorities.itemInspectorBack, OnAppButtonPressed);
	}

	public override void OnDestroy()
	{
		Signals.InventoryItemChanged.Dispatched -= OnInventoryItemChanged;

		// GetInstance is used and its result null-checked, so teardown proceeds even when no
		// MinigameUI exists.
		MinigameUI minigameUI = EvbeDex.SingleInstanceBehavior<MinigameUI>.GetInstance();
		if (minigameUI)
		{
			minigameUI.isBackButtonEnabled -= IsMinigameUIBackButtonEnabled;
		}

		GarteTro.RemoveInputEventListener(GarteTro.Button.App, InputPriorities.itemInspectorBack, OnAppButtonPressed);

		base.OnDestroy();
	}

	/// <summary>
	/// Null callbacks are allowed because each one is checked before it is called. The start time
	/// recorded here feeds the inspect_time parameter that Hide sends.
	/// </summary>
	public void Inspect(CollectionItemMenuItem item, System.Action newOnEquip, System.Action newOnPurchase, System.Action newOnCancel)
	{
		var trackingEvent = EvbeDex.SingletonBehavior<CollectionTracking>.Instance.CreateCollectionEvent("rg_collection_inspector_open");
		EvbeDex.SingletonBehavior<CollectionTracking>.Instance.AddItemParameters(trackingEvent, item.itemID);
		trackingEvent.Submit();
		inspectStartTime = Time.realtimeSinceStartup;

		inspectItem = item;

		this.enabled = true;

		MasterAudio.PlaySound3DAtTransformAndForget("AirWhoosh", this.transform);

		onEquip = newOnEquip;
		onPurchase = newOnPurchase;
		onCancel = newOnCancel;

		this.inspectItemPreviousParent = inspectItem.transform.parent;

		// Reparenting first means the zero local position in the tween is the anchor's own
		// position, so the item moves onto the anchor.
		inspectItem.transform.parent = this.inspectItemTransform;
		LeanTween.moveLocal(inspectItem.gameObject, Vector3.zero, appearTime).setEase(LeanTweenType.easeOutCubic);
		
		// $BUGFIX: Add delay so that items are not accidentally purchased/equipped by double clicking. Happens when using look-based clicking.
		delayUntilInteractive = appearTime;

		RefreshUI();
	}

	/// <summary>
	/// Relies on Inspect having run first, since it reads inspectItem; it restores the saved parent
	/// and calls SwipeBack before closing.
	/// </summary>
	public void Hide()
	{
		var trackingEvent = EvbeDex.SingletonBehavior<CollectionTracking>.Instance.CreateCollectionEvent("rg_collection_inspector_close");
		EvbeDex.SingletonBehavior<CollectionTracking>.Instance.AddItemParameters(trackingEvent, inspectItem.itemID);
		trackingEvent.AddParameter("inspect_time", GetTimeSpentInInspector());
		trackingEvent.Submit();

		inspectItem.transform.parent = inspectItemPreviousParent;
		inspectItem.SwipeBack();

		this.enabled = false;
		MasterAudio.PlaySound3DAtTransformAndForget("Blinder", this.transform);
		// Refreshing after disabling sends UIBoardShow false to the board animator.
		RefreshUI();
	}

	/// <summary>
	/// For itemID X this gives "Item/X/Name", the key passed to the localized label.
	/// </summary>
	string GetStringIDForName()
	{
		return string.Format("Item/{0}/Name", inspectItem.itemID);
	}

	string GetStringIDForDescription()
	{
		return string.Format("Item/{0}/Description", inspectItem.itemID);
	}

	/// <summary>
	/// The purchase button and price tag show only when the item is not owned, in-app purchases are
	/// allowed and a price string exists. The equip button shows only for an owned item that is not
	/// already equipped.
	/// </summary>
	void RefreshUI()
	{
		boardAnimator.SetBool("UIBoardShow", this.enabled);
		boardLabelHeader.ShowString(GetStringIDForName());
		boardLabelDescription.ShowString(GetStringIDForDescription());

		var inventory = Inventory.Instance;
		bool showPurchaseButton;
		
		if (inventory.HasItem(inspectItem.itemID) == false && EvbeDex.SingletonBehavior<Progression>.Instance.IsIAPAllowed())
		{
			Purchaser purchaser = EvbeDex.SingleInstanceBehavior<Purchaser>.Instance;
			string priceString = purchaser.GetItemPrice(inspectItem.itemID);
			// A null price hides buying and is logged, rather than showing an empty tag.
			if (priceString != null)
			{
				priceLabel.text = priceString;
				showPurchaseButton = true;
			}
			else
			{
				showPurchaseButton = false;
				Debug.Log("Could not find price for item " + inspectItem.itemID);
			}
		}
		else
		{
			showPurchaseButton = false;
		}

		purchaseRoot.SetActive(showPurchaseButton);
		purchaseInformation.SetActive(showPurchaseButton);

		if (inventory.HasItem(inspectItem.itemID))
		{
			equipRoot.SetActive(!inventory.IsItemEquipped(inspectItem.itemID));
		}
		else
		{
			equipRoot.SetActive(false);
		}
	}

	bool IsMinigameUIBackButtonEnabled()
	{
		return !this.enabled;
	}

	float GetTimeSpentInInspector()
	{
		var currentTime = Time.realtimeSinceStartup;
		return currentTime - inspectStartTime;
	}

	/// <summary>
	/// Refreshes only while the board is open and only when the changed item is the one being
	/// inspected.
	/// </summary>
	void OnInventoryItemChanged(InventoryCatalogue.ItemID itemID)
	{
		if (this.enabled && inspectItem.itemID == itemID)
		{
			RefreshUI();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// Counts down the lockout set by Inspect, and no highlight or click handling happens until
		// it reaches zero.
		if (delayUntilInteractive > 0.0f)
		{
			delayUntilInteractive -= Time.deltaTime;
			return;
		}
		
		var cp = EvbeDex.SingleInstanceBehavior<ControllerPointer>.Instance;
		
		var hoveredButton = cp.GetPointedAtButton();

		//If ControllerPointer can't find any UIButton, use close button as a default
		if (hoveredButton == null)
		{
			hoveredButton = closeButton;
		}

		// Clicks act on whatever button this call reports as highlighted, and the close button is
		// highlighted when nothing is pointed at.
		currentHighlightButton = cp.UpdateAndSetHighlightedButton(hoveredButton);

		if (EvbeDex.SingleInstanceBehavior<GarteTro>.Instance.ButtonWasPressed(GarteTro.Button.Click) && currentHighlightButton != null)
		{
			// Actions are chosen by the button's functionality string. Buy and Equip refresh the
			// board afterwards because ownership or equip state may have changed, while Close
			// leaves any hiding to the cancel callback.
			string fn = currentHighlightButton.functionality;
			if (fn == "Buy")
			{
				if (onPurchase != null) { onPurchase(); }
				RefreshUI();
			}
			else if (fn == "Equip")
			{
				if (onEquip != null) { onEquip(); }
				RefreshUI();
			}
			else if( fn == "Close")
			{
				if (onCancel != null) { onCancel(); }
			}
		}
	}

	/// <summary>
	/// Returns NotConsumed while the board is closed, so other listeners get the App press. During
	/// the lockout the press is swallowed with no action; otherwise cancel runs and the press is
	/// consumed.
	/// </summary>
	GarteTro.CallbackResult OnAppButtonPressed()
	{
		if(!this.enabled)
		{
			return GarteTro.CallbackResult.NotConsumed;
		}

		if(this.delayUntilInteractive > 0.0f)
		{
			return GarteTro.CallbackResult.Consumed;
		}

		if(onCancel != null)
		{
			onCancel();
			return GarteTro.CallbackResult.Consumed;
		}

		return GarteTro.CallbackResult.NotConsumed;
	}
}
