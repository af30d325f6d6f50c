using UnityEngine;

namespace RPGCreationKit
{
    /// <summary>
    /// The lighting over a day, each gradient read at the time of day from 0 to 1.
    /// </summary>
    public class SunLightPreset : ScriptableObject
    {
        public Gradient DirectionalColor;
        public Gradient AmbientColor;
        public Gradient FogColor;
        public Gradient StarsVisability;
    }
}
