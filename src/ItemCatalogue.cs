/*
 * Static catalogue giving each ItemID its category, whether it is purchasable, its starting amount
 * and its minimum amount. It also maps item categories to minigames. The static constructor builds
 * both dictionaries once, before any member is first used. Inventory reads categories and amounts
 * from here when loading and when deciding equipment. The lookup methods differ on unknown input:
 * category and minigame lookups fall back to None, while GetItemInfo throws.
 */
using System;
using System.Collections.Generic;


public static class ItemCatalogue {
	/// <summary>
	/// Fields left out of an entry keep their defaults, false and 0. So most cosmetics start at 0
	/// with no minimum, and only the standard items get minAmount 1. startAmount applies only to a
	/// first-time player; minAmount is enforced on every load.
	/// </summary>
	public struct ItemInfo{
		public ItemCategory category;
		public bool purchasable;
		public int startAmount;
		public int minAmount;
	}
	/// <summary>
	/// Every ItemID value has an entry, which Inventory's load relies on, since it calls
	/// GetItemInfo for all IDs. A new enum value without an entry would throw there.
	/// </summary>
	static readonly Dictionary<InventoryCatalogue.ItemID, ItemInfo> itemInfoDict;

	/// <summary>
	/// Only the six equipment categories are mapped; Currency, Consumable, Unlockable and
	/// HeadCustomizationItems are not.
	/// </summary>
	static readonly Dictionary<ItemCategory, Minigame.Name> categoryToMinigameDict;


	/// <summary>
	/// IDs without an entry get ItemCategory.None instead of an exception.
	/// </summary>
	public static ItemCategory GetCategory(InventoryCatalogue.ItemID itemID) {
		if (itemInfoDict.ContainsKey(itemID)){
			return itemInfoDict[itemID].category;
		} else {
			return ItemCategory.None;
		}
	}

	/// <summary>
	/// Unmapped categories return Minigame.Name.None.
	/// </summary>
	public static Minigame.Name GetMinigame(ItemCategory category){
		if(categoryToMinigameDict.ContainsKey(category)){
			return categoryToMinigameDict[category];
		} else {
			return Minigame.Name.None;
		}
	}

	/// <summary>
	/// Two steps: item to category, then category to minigame. Example: PidgeyPig becomes
	/// PidgeyCar, then Pidgey. VanityHeadGlasses1 becomes HeadCustomizationItems, then None.
	/// </summary>
	public static Minigame.Name GetMinigame(InventoryCatalogue.ItemID itemID){
		ItemCategory category = GetCategory(itemID);
		return GetMinigame(category);
	}

	/// <summary>
	/// Collects the bundles and every non-standard cosmetic, in the dictionary's enumeration order.
	/// Capacity is the full catalogue size, so the list never grows while filling.
	/// </summary>
	public static List<InventoryCatalogue.ItemID> GetPurchasableItems(){
		List<InventoryCatalogue.ItemID> purchasableItems = new List<InventoryCatalogue.ItemID>(itemInfoDict.Count);
		foreach(KeyValuePair<InventoryCatalogue.ItemID, ItemInfo> kvp in itemInfoDict){
			if(kvp.Value.purchasable){
				purchasableItems.Add(kvp.Key);
			}
		}

		return purchasableItems;
	}

	/// <summary>
	/// Indexes directly, so an ID with no entry throws KeyNotFoundException instead of returning a
	/// default ItemInfo.
	/// </summary>
	public static ItemInfo GetItemInfo(InventoryCatalogue.ItemID itemID){
		return itemInfoDict[itemID];
	}

	/// <summary>
	/// A collection initializer calls Add for each pair, so a repeated key throws during type
	/// initialization and makes the whole class unusable.
	/// </summary>
	static ItemCatalogue() {
		itemInfoDict = new Dictionary<InventoryCatalogue.ItemID, ItemInfo>() {
			{InventoryCatalogue.ItemID.None, new ItemInfo()},
			//UNIVERSE
			{InventoryCatalogue.ItemID.UniverseCurrencyA, new ItemInfo(){
				category = ItemCategory.Currency,
				purchasable = false,
				startAmount = 30,
				minAmount = 0
			}},
			{InventoryCatalogue.ItemID.UniverseTicketFrenzy, new ItemInfo(){
				category = ItemCategory.Consumable,
				purchasable = false
			}},
			{InventoryCatalogue.ItemID.UniversePidgeyLevelPackA, new ItemInfo(){
				category = ItemCategory.Unlockable,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.UniverseGolfLevelPackA, new ItemInfo(){
				category = ItemCategory.Unlockable,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.UniverseHammerGameUnlock, new ItemInfo(){
				category = ItemCategory.Unlockable,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.UniversePidgeyGolfHammerBundle, new ItemInfo(){
				category = ItemCategory.Unlockable,
				purchasable = true
			}},

			//HOSE
			{InventoryCatalogue.ItemID.TinderTownStandardHose, new ItemInfo(){
				category = ItemCategory.TinderTownHose,
				purchasable = false,
				minAmount = 1
			}},
			{InventoryCatalogue.ItemID.TinderTownTrumpetHose, new ItemInfo(){
				category = ItemCategory.TinderTownHose,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.TinderTownUnicornHose, new ItemInfo(){
				category = ItemCategory.TinderTownHose,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.TinderTownDragonHose, new ItemInfo(){
				category = ItemCategory.TinderTownHose,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.TinderTownFruitHose, new ItemInfo(){
				category = ItemCategory.TinderTownHose,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.TinderTownExtinguisherHose, new ItemInfo(){
				category = ItemCategory.TinderTownHose,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.TindertownAlienHose, new ItemInfo(){
				category = ItemCategory.TinderTownHose,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.TinderTownGuitarHose, new ItemInfo(){
				category = ItemCategory.TinderTownHose,
				purchasable = true
			}},

			//CAR
			{InventoryCatalogue.ItemID.PidgeyCow, new ItemInfo(){
				category = ItemCategory.PidgeyCar,
				purchasable = false,
				minAmount = 1
			}},
			{InventoryCatalogue.ItemID.PidgeyPig, new ItemInfo(){
				category = ItemCategory.PidgeyCar,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.PidgeyChicken, new ItemInfo(){
				category = ItemCategory.PidgeyCar,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.PidgeyDragodile, new ItemInfo(){
				category = ItemCategory.PidgeyCar,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.PidgeyFrog, new ItemInfo(){
				category = ItemCategory.PidgeyCar,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.PidgeyUnicorn, new ItemInfo(){
				category = ItemCategory.PidgeyCar,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.PidgeyLion, new ItemInfo(){
				category = ItemCategory.PidgeyCar,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.PidgeyDuck, new ItemInfo(){
				category = ItemCategory.PidgeyCar,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.PidgeyAlien, new ItemInfo(){
				category = ItemCategory.PidgeyCar,
				purchasable = true
			}},

			//WAND
			{InventoryCatalogue.ItemID.SlowpokeStandardWand, new ItemInfo(){
				category = ItemCategory.SlowpokeWand,
				purchasable = false,
				minAmount = 1
			}},
			{InventoryCatalogue.ItemID.SlowpokeCutifyWand, new ItemInfo(){
				category = ItemCategory.SlowpokeWand,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.SlowpokeStarWand, new ItemInfo(){
				category = ItemCategory.SlowpokeWand,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.SlowpokeLavaWand, new ItemInfo(){
				category = ItemCategory.SlowpokeWand,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.SlowpokeFlowerWand, new ItemInfo(){
				category = ItemCategory.SlowpokeWand,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.SlowpokeMushroomWand, new ItemInfo(){
				category = ItemCategory.SlowpokeWand,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.SlowpokeCookieWand, new ItemInfo(){
				category = ItemCategory.SlowpokeWand,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.SlowpokeSockWand, new ItemInfo(){
				category = ItemCategory.SlowpokeWand,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.SlowpokeFlyWand, new ItemInfo(){
				category = ItemCategory.SlowpokeWand,
				purchasable = true
			}},

			//CLUB
			{InventoryCatalogue.ItemID.GolfatchuStandard, new ItemInfo(){
				category = ItemCategory.GolfatchuClub,
				purchasable = false,
				minAmount = 1
			}},
			{InventoryCatalogue.ItemID.GolfatchuCutify, new ItemInfo(){
				category = ItemCategory.GolfatchuClub,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.GolfatchuMedieval, new ItemInfo(){
				category = ItemCategory.GolfatchuClub,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.GolfatchuFish, new ItemInfo(){
				category = ItemCategory.GolfatchuClub,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.GolfatchuGuitar, new ItemInfo(){
				category = ItemCategory.GolfatchuClub,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.GolfatchuHockey, new ItemInfo(){
				category = ItemCategory.GolfatchuClub,
				purchasable = true
			}},


			//BALL
			{InventoryCatalogue.ItemID.BasketStandard, new ItemInfo(){
				category = ItemCategory.BasketBall,
				purchasable = false,
				minAmount = 1
			}},
			{InventoryCatalogue.ItemID.BasketHarlem, new ItemInfo(){
				category = ItemCategory.BasketBall,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.BasketTennis, new ItemInfo(){
				category = ItemCategory.BasketBall,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.BasketSkull, new ItemInfo(){
				category = ItemCategory.BasketBall,
				purchasable = true
			}},

			//HAMMER
			{InventoryCatalogue.ItemID.HammerStandard, new ItemInfo(){
				category = ItemCategory.Hammer,
				purchasable = false,
				minAmount = 1
			}},
			{InventoryCatalogue.ItemID.HammerJewel, new ItemInfo(){
				category = ItemCategory.Hammer,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.HammerRubber, new ItemInfo(){
				category = ItemCategory.Hammer,
				purchasable = true
			}},

			//HEAD CUSTOMIZATION
			{InventoryCatalogue.ItemID.VanityHeadNone, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = false,
				minAmount = 1
			}},
			{InventoryCatalogue.ItemID.VanityHeadGlasses1, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadGlasses2, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadGlasses3, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadGlasses4, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadMustache1, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadMustache2, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadMustache3, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadMustache4, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadMustache5, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadMustache6, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},

			{InventoryCatalogue.ItemID.VanityHeadNose1, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadHat1, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadEars1, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadRoyal1, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
			{InventoryCatalogue.ItemID.VanityHeadSanta1, new ItemInfo(){
				category = ItemCategory.HeadCustomizationItems,
				purchasable = true
			}},
		};

		// Equipment categories map one to one onto minigames; each category appears once.
		categoryToMinigameDict = new Dictionary<ItemCategory, Minigame.Name>() {
			{ItemCategory.TinderTownHose, Minigame.Name.TinderTown},
			{ItemCategory.PidgeyCar, Minigame.Name.Pidgey},
			{ItemCategory.SlowpokeWand, Minigame.Name.Slowpoke},
			{ItemCategory.GolfatchuClub, Minigame.Name.Golfatchu},
			{ItemCategory.BasketBall, Minigame.Name.Basket},
			{ItemCategory.Hammer, Minigame.Name.Hammer},
		};
	}

}
