/*
 * An item carries its ItemID; an inventory entry holds an Item, an external ID and an amount.
 */
using UnityEngine;

namespace RPGCreationKit.Inventory
{
    public class Item : ScriptableObject
    {
        public string ItemID;
    }

    [System.Serializable]
    public class ItemInInventory
    {
        public Item item;
        public string externalItemID;
        public int amount;
    }
}
