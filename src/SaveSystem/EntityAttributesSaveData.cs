/*
 * Serializable snapshot of an entity's base attributes, derived attributes and active effects,
 * filled through the constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace RPGCreationKit.SaveSystem
{
    [System.Serializable]
    public class EffectOnEntitySaveData
    {
    }
    [System.Serializable]
    public class EntityAttributesSaveData
    {
        public BaseAttributes attributes;
        public EntityDerivedAttributes derivedAttributes;
        public List<EffectOnEntity> activeEffects = new List<EffectOnEntity>();

        /// <summary>
        /// Stores the given references as they are; the constructor replaces the field
        /// initializer's empty list, so a null activeEffects argument leaves the field null.
        /// </summary>
        public EntityAttributesSaveData(BaseAttributes attributes, EntityDerivedAttributes derivedAttributes, List<EffectOnEntity> activeEffects)
        {
            this.attributes = attributes;
            this.derivedAttributes = derivedAttributes;
            this.activeEffects = activeEffects;
        }
    }
}
