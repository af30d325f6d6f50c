using TMPro;
using UnityEngine;

namespace RPGCreationKit
{
    /// <summary>
    /// One avatar folder button in the gallery.
    /// </summary>
    public class AvatarFolderName : MonoBehaviour
    {
        public string FolderPath;
        public Transform ImagesContainer;
        public GameObject MyGalleryGO;
        public TextMeshProUGUI AvatarName;
        public GameObject ScreenshotPrefab;
    }
}
