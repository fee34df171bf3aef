using UnityEngine;
using EvbeDex;

/// <summary>
/// Object containing all of the vanity item definitions.
/// </summary>
public class VanityItemsList : SingletonBehavior<VanityItemsList>
{
    public VanityItemsCategory[] vanityItemCategories;

    /// <summary>
    /// Find vanity item definition based on itemID (brute force).
    /// </summary>
    /// <param name="itemID">Item ID part of the vanity item prefab definition.</param>
    /// <returns>VanityItemPrefabDefinition with provided itemID OR null if nothing with provided itemID was found.</returns>
    public VanityItemPrefabDefinition GetVanityItemPrefabDefinition(InventoryCatalogue.ItemID itemID)
    {
        return GetVanityItemPrefabDefinitionBruteForce(itemID);
    }

    /// <summary>
    /// Find vanity item definition based on itemID (brute force).
    /// </summary>
    /// <param name="itemID">Item ID part of the vanity item prefab definition.</param>
    /// <returns>VanityItemPrefabDefinition with provided itemID OR null if nothing with provided itemID was found.</returns>
    private VanityItemPrefabDefinition GetVanityItemPrefabDefinitionBruteForce(InventoryCatalogue.ItemID itemID)
    {
        for (int categoryIndex = 0; categoryIndex < vanityItemCategories.Length; categoryIndex++)
        {
            // Find category
            VanityItemsCategory vanityItemsCategory = vanityItemCategories[categoryIndex];

            for (int itemIndex = 0; itemIndex < vanityItemsCategory.vanityItemPrefabDefinitions.Length; itemIndex++)
            {
                // Find item
                VanityItemPrefabDefinition vanityItemPrefabDefinition = vanityItemsCategory.vanityItemPrefabDefinitions[itemIndex];

                // If we find the item...
                if (vanityItemPrefabDefinition.itemID == itemID)
                {
                    // ... update the item category
                    vanityItemPrefabDefinition.ItemCategory = vanityItemsCategory.itemCategory;

                    // ... and return it!
                    return vanityItemPrefabDefinition;
                }
            }
        }

        // If we didn't find it, return null
        return null;
    }

}

/// <summary>
/// User definable object that orders the vanity items in the list.
/// </summary>
[System.Serializable]
public class VanityItemsCategory
{
    public string name;
    public ItemCategory itemCategory;
    public VanityItemPrefabDefinition[] vanityItemPrefabDefinitions;
}

/// <summary>
/// User definable object that defines the properties of a vanity item.
/// </summary>
[System.Serializable]
public class VanityItemPrefabDefinition
{
    public InventoryCatalogue.ItemID itemID;
    public GameObject spawnablePrefab;

    private ItemCategory itemCategory;
    public ItemCategory ItemCategory
    {
        get
        {
            return itemCategory;
        }
        set
        {
            itemCategory = value;
        }
    }
}
