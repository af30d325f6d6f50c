/*
 * Serializable save containers for AI state: AIDictionary maps a string key to each AI's save
 * data, AICellDictionary maps a string key to an AIIDList of ID strings, and AIData holds one of
 * each.
 */
using System.Collections.Generic;
using UnityEngine;
using static RPGCreationKit.Dice_System.DiceSystem;



namespace RPGCreationKit.SaveSystem
{
    [System.Serializable]
    public class AIDictionary : SerializableDictionary<string, AISaveData> { }

    [System.Serializable]
    public class AICellDictionary : SerializableDictionary<string, AIIDList> { }
    [System.Serializable]
    public class AIIDList
    {
        [SerializeField] public List<string> allIDs = new List<string>();
    }


    [System.Serializable]
    public class AIData
    {
        [SerializeField] public AIDictionary aiDictionary = new AIDictionary();
        [SerializeField] public AICellDictionary aiCellDictionary = new AICellDictionary();
    }
}
