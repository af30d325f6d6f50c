/*
 * Serializable inventory contents saved as a list of ItemInInventory entries.
 */
using RPGCreationKit.Inventory;
using System.Collections.Generic;

namespace RPGCreationKit.SaveSystem
{
    [System.Serializable]
    public class InventorySaveData
    {
        public List<ItemInInventory> items = new List<ItemInInventory>();
        /// <summary>
        /// Re-links each entry's item by looking up its stored externalItemID in ItemsDatabase, in
        /// list order.
        /// </summary>
        public void RetrieveItemsFromDatabase()
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].item = ItemsDatabase.GetItem(items[i].externalItemID);
            }
        }
    }
}
