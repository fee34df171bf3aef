/*
 * Scene-wide lookup from a car item ID to its definition, with the list filled in the inspector.
 */
using EvbeDex;
using UnityEngine;

public class PidgeyCarList : SingleInstanceBehavior<PidgeyCarList>
{
    [SerializeField]
    PidgeyCarDefinition[] carDefinitions;

    /// <summary>
    /// Linear search that returns the first definition whose ID matches, or null when none does.
    /// </summary>
    public PidgeyCarDefinition GetCarDefinition(InventoryCatalogue.ItemID carItemID)
    {
        foreach (PidgeyCarDefinition def in carDefinitions)
        {
            if (def.itemID == carItemID)
            {
                return def;
            }
        }
        return null;
    }
}
