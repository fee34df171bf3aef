/*
 * Inspector data for one prize: item ID, texts, image, and a display prefab that still loads data
 * saved as coinPrefab.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class PrizeDefinition : MonoBehaviour
{
    public InventoryCatalogue.ItemID itemID = InventoryCatalogue.ItemID.None;
    public string displayName = "";
    public string description = "";
    public Texture image = null;

    [FormerlySerializedAs("coinPrefab")]public GameObject visualPrefab = null;
}
