/*
 * Serializable save container mapping string keys to DoorSaveData, with the dictionary created
 * empty on construction.
 */
using UnityEngine;

namespace RPGCreationKit.SaveSystem
{
    [System.Serializable]
    public class DoorsDataDictionary : SerializableDictionary<string, DoorSaveData> { }

    [System.Serializable]
    public class DoorsData
    {
        [SerializeField] public DoorsDataDictionary allDoors = new DoorsDataDictionary();
    }
}
