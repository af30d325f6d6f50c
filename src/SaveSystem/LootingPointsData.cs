/*
 * Serializable state of looting points keyed by string; each record keeps its ID, its lock level
 * as an int, a lock flag and the items inside.
 */
using System.Collections.Generic;
using RPGCreationKit.Inventory;
using UnityEngine;

namespace RPGCreationKit.SaveSystem
{
    [System.Serializable]
    public class LootingPointsDictionary : SerializableDictionary<string, LootingPointSaveData> { }

    [System.Serializable]
    public class LootingPointSaveData
    {
        public string lootingID;
        public int ContainerLockLevel;
        public bool isLocked;
        public List<ItemInInventory> allItems = new List<ItemInInventory>();

        /// <summary>
        /// Same re-linking as InventorySaveData.RetrieveItemsFromDatabase: each entry's item is
        /// looked up again from its externalItemID.
        /// </summary>
        public void RetrieveItemsFromDatabase()
        {
            for (int i = 0; i < allItems.Count; i++)
            {
                allItems[i].item = ItemsDatabase.GetItem(allItems[i].externalItemID);
            }
        }
    }

    [System.Serializable]
    public class LootingPointsData
    {
        [SerializeField] public LootingPointsDictionary allLootingPoints = new LootingPointsDictionary();
    }
}
