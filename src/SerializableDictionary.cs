/*
 * A Dictionary subclass marked Serializable that adds no members.
 */
using System.Collections.Generic;

namespace RPGCreationKit
{
    [System.Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
