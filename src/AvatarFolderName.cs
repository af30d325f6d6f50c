/*
 * Each folder button replaces the gallery's screenshot list with one copy of the screenshot
 * template per file in its folder. OpenFolder empties MyGallery's CreatedImagePrefab, then fills
 * it in the order Directory.GetFiles returns, so the host's screenshot indexes follow that order.
 */
using System.IO;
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

        /// <summary>
        /// The click: shows this folder's screenshots in place of the ones shown before.
        /// </summary>
        public void OpenFolder()
        {
            MyGallery MG = MyGalleryGO.GetComponent<MyGallery>();
            for (int i = 0; i < MG.CreatedImagePrefab.Count; i++)
            {
                // Old screenshots are destroyed and the list is cleared before new ones are added,
                // so indexes restart at 0.
                Destroy(MG.CreatedImagePrefab[i]);
            }
            MG.CreatedImagePrefab.Clear();

            string[] Files = Directory.GetFiles(FolderPath);
            for (int i = 0; i < Files.Length; i++)
            {
                GameObject A = Instantiate(ScreenshotPrefab, ImagesContainer);
                MG.CreatedImagePrefab.Add(A);

                ScreenShotContent SC = A.GetComponent<ScreenShotContent>();
                SC.FileDir = Files[i];
                SC.MyGalleryGO = MyGalleryGO;
                SC.Image.source = MG.source;
                SC.DeleteButton.source = MG.source;
                SC.LoadCurrentImage(Files[i]);
            }
        }
    }
}
