/*
 * Backs one screenshot entry in the gallery: it loads the image file into its RawImage, opens it
 * in MyGallery's enlarged view and deletes its file. ExpandThisImage passes the texture and file
 * info to MyGallery and sets MyGallery.FileDir, which the upload later reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace RPGCreationKit
{
    public class ScreenShotContent : MonoBehaviour
    {
        [SerializeField] public GameObject Screenshot;
        [SerializeField] public GameObject MyGalleryGO;

        [SerializeField] public string FileDir;
        [SerializeField] public ButtonSounds Image;
        [SerializeField] public ButtonSounds DeleteButton;

        public void LoadCurrentImage(string imagePath)
        {
            StartCoroutine(LoadCurrentImageX(imagePath));
        }
        private IEnumerator LoadCurrentImageX(string imagePath)
        {
            UnityWebRequest WWW = UnityWebRequestTexture.GetTexture(imagePath);

            yield return WWW.SendWebRequest();
            
            // On any other result the RawImage keeps its previous texture; Dispose runs in both
            // cases.
            if (WWW.result == UnityWebRequest.Result.Success)
            {
                Screenshot.GetComponent<RawImage>().texture = DownloadHandlerTexture.GetContent(WWW);
                Screenshot.GetComponent<RawImage>().SetNativeSize();
                Screenshot.GetComponent<RawImage>().SizeToParent();
            }
            WWW.Dispose();
        }

        public void ExpandThisImage()
        {
            MyGallery MG = MyGalleryGO.GetComponent<MyGallery>();
            MG.ExpandImage(Screenshot.GetComponent<RawImage>());

            FileInfo FI = new FileInfo(FileDir);
            MG.PostInformation(FI);
            MG.FileDir = FileDir;
        }
        public void DeleteMe()
        {
            FileInfo FI = new FileInfo(FileDir);

            // Removes only the file on disk; this entry's UI object stays in place.
            FI.Delete();
        }
        static String BytesToString(long byteCount)
        {
            string[] suf = { " B", " KB", " MB", " GB", " TB", " PB", " EB" };
            // Zero returns early because Math.Log(0, 1024) is negative infinity.
            if (byteCount == 0)
                return "0" + suf[0];
            long bytes = Math.Abs(byteCount);
            // place is the power of 1024 below the value: 1536 bytes gives place 1, then 1.5,
            // shown as "1.5 KB".
            int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double num = Math.Round(bytes / Math.Pow(1024, place), 1);
            return (Math.Sign(byteCount) * num).ToString() + suf[place];
        }
    }
}
