/*
 * Serializable save records for items created in the world at runtime. They are grouped under
 * string keys, so one key holds a list of records, each with the item ID, metadata, worldspace,
 * stack amount and transform.
 */
using System.Collections.Generic;
using UnityEngine;



namespace RPGCreationKit.SaveSystem
{
    [System.Serializable]
    public class CreatedItemsInWorldDictionary : SerializableDictionary<string, CreatedItemInWorldCollection> { }

    [System.Serializable]
    public class CreatedItemInWorldSaveData
    {
        public string itemID;
        public Metadata Metadata;
        public string WorldspaceID;
        public int amount;
        public Vector3 position;
        public Quaternion rotation;
        public bool isKinematic;
    }
    [System.Serializable]
    public class CreatedItemInWorldCollection
    {
        /// <summary>
        /// Starts empty rather than null, so a new collection can be appended to at once.
        /// </summary>
        public List<CreatedItemInWorldSaveData> itemsInThis = new List<CreatedItemInWorldSaveData>();
    }

    [System.Serializable]
    public class CreatedItemInWorldData
    {
        [SerializeField] public CreatedItemsInWorldDictionary allCreatedItemsInWorld = new CreatedItemsInWorldDictionary();
    }
}
