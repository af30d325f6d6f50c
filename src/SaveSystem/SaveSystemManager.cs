/*
 * The manager owns one SaveFile with a ready Environment and shares it through the static instance
 * that Awake sets.
 */
using UnityEngine;

namespace RPGCreationKit.SaveSystem
{
    public class SaveSystemManager : MonoBehaviour
    {
        public static SaveSystemManager instance;

        public SaveFile saveFile = new SaveFile();

        private void Awake()
        {
            instance = this;
        }
    }

    [System.Serializable]
    public class SaveFile
    {
        public Environment Environment = new Environment();
    }
}
