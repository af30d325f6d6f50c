/*
 * Serializable state of items placed in the world, keyed by string, recording each item's
 * worldspace, position, rotation, kinematic flag and whether it has been picked up.
 */
using UnityEngine;

namespace RPGCreationKit.SaveSystem
{
    [System.Serializable]
    public class ItemsInWorldDictionary : SerializableDictionary<string, ItemInWorldSaveData> { }

    [System.Serializable]
    public class ItemInWorldSaveData
    {
        public string worldspaceID;
        public Vector3 position;
        public Quaternion rotation;
        public bool isPickedUp;
        public bool isKinematic;
    }

    [System.Serializable]
    public class ItemsInWorldData
    {
        [SerializeField] public ItemsInWorldDictionary allItemsInWorld = new ItemsInWorldDictionary();
    }
}
