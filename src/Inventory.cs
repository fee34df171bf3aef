/*
 * Holds the player's item counts and equipped items as a lazily created singleton, saved in
 * PlayerPrefs. Construction loads every catalogue item, then the equipment, then fills empty
 * categories with the standard items. Each item's count is its free quantity plus one if it is
 * marked bought. Every change is written back at once: item data as JSON under one key per item,
 * and equipment as the item's enum number under one key per category. Changes made through
 * AddItem, MarkAsBought, MarkAsNotBought and TryRemoveItem also dispatch
 * Signals.InventoryItemChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Inventory {
	/// <summary>
	/// Saved with JsonUtility, so only these public fields round-trip. "bought" counts as one extra
	/// item on top of freeQuantity.
	/// </summary>
	[Serializable]
	private class PersistentItemData {
		public int freeQuantity;
		public bool bought;
		public bool newInCollection;

		public PersistentItemData() {
			freeQuantity = 0;
			newInCollection = false;
		}
	}

	static Inventory instance;
	private Dictionary<InventoryCatalogue.ItemID, PersistentItemData> items;
	private Dictionary<ItemCategory, InventoryCatalogue.ItemID> equippedItems;

	/// <summary>
	/// Keys are a prefix followed by the enum's integer value, so renumbering an ItemID or
	/// ItemCategory orphans saved data.
	/// </summary>
	const string playerInventoryItemKeyPrefix = "Universe_Inventory";
	const string playerEquipmentKeyPrefix = "Universe_Equipment";

	/// <summary>
	/// Items must load before equipment, because the equipment load calls HasItem, which looks up
	/// the items dictionary.
	/// </summary>
	Inventory() {
		items = new Dictionary<InventoryCatalogue.ItemID, PersistentItemData>();
		equippedItems = new Dictionary<ItemCategory, InventoryCatalogue.ItemID>();
		ReadInventoryFromPersistentMemory();
		ReadEquipmentFromPersistentMemory();
	}

	/// <summary>
	/// Created on first access. After that, the dictionaries hold an entry for every ItemID, so the
	/// item indexers elsewhere never miss.
	/// </summary>
	public static Inventory Instance {
		get {
			if (instance == null) {
				instance = new Inventory();
			}
			return instance;
		}
	}

	public void AddItem(InventoryCatalogue.ItemID itemID, int quantity = 1){
		PersistentItemData itemData = items[itemID];
		// Runs before the quantity is raised; afterwards HasItem would be true and the flag could
		// never be set. It is ORed, so an existing new flag is kept.
		itemData.newInCollection |= ShouldBeMarkedAsNew(itemID);
		itemData.freeQuantity += quantity;
		Signals.InventoryItemChanged.Dispatch(itemID);
		WriteInventoryToPersistentMemory();
	}

	/// <summary>
	/// Only an item the player does not yet hold can become new, and the currency and
	/// Consumable-category items never do.
	/// </summary>
	private bool ShouldBeMarkedAsNew(InventoryCatalogue.ItemID itemId) {
		bool shouldBeMarkedAsNew;
		if(HasItem(itemId)){
			shouldBeMarkedAsNew = false;    //player already has item
		} else if(itemId == InventoryCatalogue.ItemID.UniverseCurrencyA){
			shouldBeMarkedAsNew = false;  //we don't want to be marked as new for the currency
		} else {
			shouldBeMarkedAsNew = itemId != InventoryCatalogue.ItemID.UniverseCurrencyA && ItemCatalogue.GetCategory(itemId) != ItemCategory.Consumable;
		}

		return shouldBeMarkedAsNew;
	}

	public bool HasBoughtItem(InventoryCatalogue.ItemID itemId) {
		return items[itemId].bought;
	}

	public bool HasBoughtHammerGame() {
		return HasItem(InventoryCatalogue.ItemID.UniverseHammerGameUnlock) ||
				(HasItem(InventoryCatalogue.ItemID.UniversePidgeyGolfHammerBundle));
	}

	public bool HasBoughtPidgeyLevelPack() {
		return HasItem(InventoryCatalogue.ItemID.UniversePidgeyLevelPackA) ||
			(HasItem(InventoryCatalogue.ItemID.UniversePidgeyGolfHammerBundle));
	}

	public bool HasBoughtGolfLevelPack() {
		return  HasItem(InventoryCatalogue.ItemID.UniverseGolfLevelPackA) ||
				(HasItem(InventoryCatalogue.ItemID.UniversePidgeyGolfHammerBundle));
	}

	/// <summary>
	/// The new flag is set only if the item was not held before. It is set before bought becomes
	/// true, which would make HasItem true.
	/// </summary>
	public void MarkAsBought(InventoryCatalogue.ItemID itemId, bool newInCollection) {
		PersistentItemData itemData = items[itemId];
		if (!HasItem(itemId)) {
			itemData.newInCollection |= newInCollection;
		}
		itemData.bought = true;

        Signals.InventoryItemChanged.Dispatch(itemId);
		WriteInventoryToPersistentMemory();
	}

	public void MarkAsNotBought(InventoryCatalogue.ItemID itemId) {
		PersistentItemData itemData = items[itemId];
		itemData.bought = false;
		itemData.newInCollection = false;
		WriteInventoryToPersistentMemory();

		// If no free copies remain and the item was equipped, its category is cleared and refilled
		// with the standard item, which stays held through its minimum amount.
		if (!HasItem(itemId) && IsItemEquipped(itemId)) {
			ItemCategory category = ItemCatalogue.GetCategory(itemId);
			equippedItems.Remove(category);
			EnsureDefaultEquipmentSetup();
			WriteEquipmentToPersistentMemory();
		}
		Signals.InventoryItemChanged.Dispatch(itemId);
	}

	/// <summary>
	/// Only free copies can be removed; a bought copy is never consumed. Example: freeQuantity 2
	/// and bought gives a count of 3, but removing 3 returns false.
	/// </summary>
	public bool TryRemoveItem(InventoryCatalogue.ItemID itemID, int quantity){
		PersistentItemData itemData = items[itemID];
		if (itemData.freeQuantity < quantity) {
			return false;
		} else {
			itemData.freeQuantity -= quantity;
			Signals.InventoryItemChanged.Dispatch(itemID);
			WriteInventoryToPersistentMemory();
			return true;
		}
	}

	public bool HasItem(InventoryCatalogue.ItemID itemID){
		return GetNumItems(itemID) > 0;
	}

	/// <summary>
	/// Sets the value as given, with no minimum check, and, unlike AddItem, dispatches no change
	/// signal.
	/// </summary>
	public void SetItemQuantity(InventoryCatalogue.ItemID itemID, int freeQuantity) {
		items[itemID].freeQuantity = freeQuantity;
		WriteInventoryToPersistentMemory();
	}

	public int GetNumItems(InventoryCatalogue.ItemID itemID){
		PersistentItemData itemData = items[itemID];
		return GetNumItems(itemData);
	}

	/// <summary>
	/// Example: freeQuantity 0 and bought gives 1, so HasItem is true.
	/// </summary>
	private int GetNumItems(PersistentItemData itemData) {
		return itemData.freeQuantity + (itemData.bought ? 1 : 0);
	}

	public bool IsItemNewInCollection(InventoryCatalogue.ItemID itemID){
		return items[itemID].newInCollection;
	}

	public void SetItemAsOldInCollection(InventoryCatalogue.ItemID itemID){
		items[itemID].newInCollection = false;
		WriteInventoryToPersistentMemory();
	}

	public bool HaveAnyNewItemInCollection(){
		foreach (KeyValuePair<InventoryCatalogue.ItemID, PersistentItemData> kvp in items){

			// These two level packs are skipped and never report as new. Other entries, such as
			// the bundle, are still checked.
			if (kvp.Key == InventoryCatalogue.ItemID.UniversePidgeyLevelPackA ||
				kvp.Key == InventoryCatalogue.ItemID.UniverseGolfLevelPackA )
				{
			}//shouldn't show up in the collection anyway
			else if (kvp.Value.newInCollection){
				return true;
			}
		}
		return false;
	}

	public void SetAllHeldItemsAsOldInCollection(){
		foreach (KeyValuePair<InventoryCatalogue.ItemID, PersistentItemData> kvp in items){
			kvp.Value.newInCollection = false;
		}
		WriteInventoryToPersistentMemory();
	}

	/// <summary>
	/// One item per category; equipping replaces whatever that category held. Ownership is not
	/// checked here.
	/// </summary>
	public void EquipItem(InventoryCatalogue.ItemID itemID, bool writeToPersistent=true){
		ItemCategory category = ItemCatalogue.GetCategory(itemID);
		equippedItems[category] = itemID;

		if(writeToPersistent){
			WriteEquipmentToPersistentMemory();
		}
	}

	public bool IsItemEquippedInCategory(ItemCategory itemCategory){
		return equippedItems.ContainsKey(itemCategory);
	}

	public InventoryCatalogue.ItemID GetEquippedItem(ItemCategory itemCategory){
		return equippedItems[itemCategory];
	}

	public bool IsItemEquipped(InventoryCatalogue.ItemID itemID){
		ItemCategory category = ItemCatalogue.GetCategory(itemID);
		if (IsItemEquippedInCategory(category)){
			return GetEquippedItem(category) == itemID;
		} else {
			return false;
		}
	}
 
	#region "Persistence"

	/// <summary>
	/// Rewrites every item's key on each change, not only the one that changed.
	/// </summary>
	private void WriteInventoryToPersistentMemory(){
		foreach (InventoryCatalogue.ItemID itemID in InventoryCatalogue.GetAllItemIds()){
			string itemPlayerKey = GeneratePlayerPrefKey(playerInventoryItemKeyPrefix, itemID);
			PersistentItemData itemData = items[itemID];
			PlayerPrefs.SetString(itemPlayerKey, JsonUtility.ToJson(itemData));
		}

		PlayerPrefs.Save();
	}

	private void ReadInventoryFromPersistentMemory(){
		bool isFirstTimePlayer = true;
		// A missing currency key marks a first-time player. That one check decides how every
		// item's starting quantity is set below.
		string currencyPlayerKey = GeneratePlayerPrefKey(playerInventoryItemKeyPrefix, InventoryCatalogue.ItemID.UniverseCurrencyA);
		if(PlayerPrefs.HasKey(currencyPlayerKey)){
			isFirstTimePlayer = false;
		}

		foreach (InventoryCatalogue.ItemID itemID in InventoryCatalogue.GetAllItemIds()){
			string itemPlayerKey = GeneratePlayerPrefKey(playerInventoryItemKeyPrefix, itemID);
			PersistentItemData itemData = null;
			if(PlayerPrefs.HasKey(itemPlayerKey)){
				itemData = JsonUtility.FromJson<PersistentItemData>(PlayerPrefs.GetString(itemPlayerKey));
				// Clears a leftover new flag on an item whose count dropped to zero.
				if(GetNumItems(itemData) == 0) {
					//item was set as new, but was consumed and now is 0.
					//don't show new icon
					itemData.newInCollection = false;
				}
			} else {
				itemData = new PersistentItemData();
			}

			ItemCatalogue.ItemInfo itemInfo = ItemCatalogue.GetItemInfo(itemID);
			// A first-time player gets max(startAmount, minAmount), for example 30 currency or 1
			// standard hose. A returning player's stored quantity is raised to minAmount if it is
			// lower.
			if(isFirstTimePlayer){
				itemData.freeQuantity = Math.Max(itemInfo.startAmount, itemInfo.minAmount);	//initial amout
			} else {
				itemData.freeQuantity = Math.Max(itemInfo.minAmount, itemData.freeQuantity);				//minimum amount
			}

			items.Add(itemID, itemData);
		}
	}

	private void WriteEquipmentToPersistentMemory(){
		foreach(ItemCategory itemCategory in Enum.GetValues(typeof(ItemCategory))){
			string categoryPlayerKey = GeneratePlayerPrefKey(playerEquipmentKeyPrefix, itemCategory);
			if(IsItemEquippedInCategory(itemCategory)){
				PlayerPrefs.SetInt(categoryPlayerKey, (int)GetEquippedItem(itemCategory));
			}
		}
		PlayerPrefs.Save();
	}

	private void ReadEquipmentFromPersistentMemory(){
		foreach(ItemCategory itemCategory in Enum.GetValues(typeof(ItemCategory))){
			string categoryPlayerKey = GeneratePlayerPrefKey(playerEquipmentKeyPrefix, itemCategory);
			// GetInt returns 0 for a missing key, which casts to UniverseCurrencyA. The HasKey
			// check discards that value, and HasItem drops saved equipment the player no longer
			// holds.
			InventoryCatalogue.ItemID itemID = (InventoryCatalogue.ItemID)PlayerPrefs.GetInt(categoryPlayerKey);
			if(PlayerPrefs.HasKey(categoryPlayerKey) && HasItem(itemID)) {
				EquipItem(itemID, false); //no need to write to persistent memory since we are reading from it
			}
		}

		// Fills any empty category, then saves, so defaults chosen here persist.
		EnsureDefaultEquipmentSetup();
		WriteEquipmentToPersistentMemory(); //ensure save (in case there was a default written)
	}

	/// <summary>
	/// Each default here has minAmount 1 in ItemCatalogue, so the player always holds it after
	/// loading.
	/// </summary>
	private void EnsureDefaultEquipmentSetup(){
		EnsureCategoryIsEquipped(InventoryCatalogue.ItemID.TinderTownStandardHose);
		EnsureCategoryIsEquipped(InventoryCatalogue.ItemID.PidgeyCow);
		EnsureCategoryIsEquipped(InventoryCatalogue.ItemID.SlowpokeStandardWand);
		EnsureCategoryIsEquipped(InventoryCatalogue.ItemID.GolfatchuStandard);
		EnsureCategoryIsEquipped(InventoryCatalogue.ItemID.BasketStandard);
		EnsureCategoryIsEquipped(InventoryCatalogue.ItemID.HammerStandard);
		EnsureCategoryIsEquipped(InventoryCatalogue.ItemID.VanityHeadNone);
	}

	private void EnsureCategoryIsEquipped(InventoryCatalogue.ItemID defaultItem) {
		if(!IsItemEquippedInCategory(ItemCatalogue.GetCategory(defaultItem))){
			EquipItem(defaultItem, false);
		}
	}

	/// <summary>
	/// The boxed enum is unboxed to its integer value. Example: UniverseCurrencyA with the
	/// inventory prefix gives "Universe_Inventory0".
	/// </summary>
	private string GeneratePlayerPrefKey(string keyPrefix, object enumObject) {
		int enumIntValue = (int)enumObject;
		return keyPrefix + enumIntValue.ToString();
	}

	#endregion
}
