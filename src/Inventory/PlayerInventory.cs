/*
 * Gives static access to the item list of the inventory that woke last; lookups match
 * entry.item.ItemID, so entries whose item is null are never found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RPGCreationKit.Inventory
{
    public class PlayerInventory : MonoBehaviour
    {
        public static PlayerInventory instance;

        public List<ItemInInventory> items = new List<ItemInInventory>();

        private void Awake()
        {
            instance = this;
        }

        public static bool HasItem(string itemID)
        {
            return Find(itemID) != null;
        }

        /// <summary>
        /// Lowers the entry's amount; an entry that reaches 0 leaves the inventory.
        /// </summary>
        public static void RemoveItem(string itemID, int amount, bool shouldUpdateUI)
        {
            ItemInInventory entry = Find(itemID);
            if (entry == null) return;

            entry.amount -= amount;
            // Removing 5 from 3 gives -2, which also removes the entry; an ID that is not found
            // changes nothing.
            if (entry.amount <= 0) instance.items.Remove(entry);
        }

        static ItemInInventory Find(string itemID)
        {
            return instance.items.Find(entry => entry.item != null && entry.item.ItemID == itemID);
        }
    }
}
