/*
 * Serializable record of which mutables are mutated, as a string-keyed dictionary of MutableData
 * flags.
 */
using UnityEngine;

namespace RPGCreationKit.SaveSystem
{
    [System.Serializable]
    public class MutableIDMutableDictionary : SerializableDictionary<string, MutableData>
    {
        
    }

    [System.Serializable]
    public class MutableData
    {
        public bool isMutated;

        /// <summary>
        /// Takes the flag so an entry can be created and added in one expression.
        /// </summary>
        public MutableData(bool isMutated)
        {
            this.isMutated = isMutated;
        }
    }
    
    [System.Serializable]
    public class MutablesData
    {
        public MutableIDMutableDictionary allMutables = new MutableIDMutableDictionary();
    }
}
