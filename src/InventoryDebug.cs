using UnityEngine;

/// <summary>
/// Shows the current inventory and worn items on the top-left corner of the screen when the I key is pressed.
/// </summary>
public class InventoryDebug : MonoBehaviour
{
    private bool debugShowInventory;

    private void Start()
    {
        debugShowInventory = false;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.I))
        {
            debugShowInventory = !debugShowInventory;
        }
    }

    private void OnGUI()
    {
        if (debugShowInventory)
        {
            GUILayout.Label("Inventory:");
            // Items the inventory does not hold are skipped.
            foreach (InventoryCatalogue.ItemID itemID in InventoryCatalogue.GetAllItemIds())
            {
                if (Inventory.Instance.HasItem(itemID))
                {
                    int count = Inventory.Instance.GetNumItems(itemID);
                    bool isNewItem = Inventory.Instance.IsItemNewInCollection(itemID);
                    GUILayout.Label(itemID.ToString() + ", qty=" + count + ", nc=" + isNewItem);
                }
            }

            GUILayout.Label("Equipped:");
            // Goes through every value of the ItemCategory enum, so new categories show up without
            // changes here.
            foreach (var category in System.Enum.GetValues(typeof(ItemCategory)))
            {
                ItemCategory c = (ItemCategory)category;
                string labelText = c.ToString() + ": ";
                if (Inventory.Instance.IsItemEquippedInCategory(c))
                {
                    labelText += Inventory.Instance.GetEquippedItem(c).ToString();
                }
                else
                {
                    labelText += "<no item equipped>";
                }

                GUILayout.Label(labelText);
            }
        }
    }
}
