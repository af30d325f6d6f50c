/*
 * A list of items reached through the static instance that Awake sets; GetItem returns the first
 * with a matching ItemID, or null.
 */
using System.Collections.Generic;
using RPGCreationKit.Inventory;
using UnityEngine;

namespace RPGCreationKit
{
    public class ItemsDatabase : MonoBehaviour
    {
        public static ItemsDatabase instance;

        public List<Item> items = new List<Item>();

        private void Awake()
        {
            instance = this;
        }

        public static Item GetItem(string itemID)
        {
            return instance.items.Find(item => item.ItemID == itemID);
        }
    }
}
