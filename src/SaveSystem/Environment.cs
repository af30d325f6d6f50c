/*
 * Serializable in-game date and time of day, which SunLightManager.Start reads back into its
 * calendar.
 */
using UnityEngine;


namespace RPGCreationKit.SaveSystem
{
    [System.Serializable]
    public class Environment
    {
        public int Year;
        public int Month;
        public int Day;
        public float TimeOfDay;
    }
}
