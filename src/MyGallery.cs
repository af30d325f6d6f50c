/*
 * Builds the screenshot gallery UI from the per-avatar subfolders of a Screenshots folder under
 * the user's Documents. It shows one screenshot enlarged, with details read from its file, and
 * uploads the selected file. The refresh methods add one folder button per subfolder and record it
 * in CreatedFolderPrefab, which ClearAllFolders empties, so clearing before a refresh keeps
 * buttons from piling up. ScreenShotContent.ExpandThisImage fills the enlarged view and sets
 * FileDir, which UploadImage then reads. PostImage encodes the whole file as Base64 and sends it
 * with the title and description as a form POST carrying a bearer token from OAH.
 */
using UnityEngine;
using TMPro;
using System.IO;
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Text;

namespace RPGCreationKit
{
    public class MyGallery : MonoBehaviour
    {
        //Auto fills
        [Header("Auto fills")]
        [SerializeField] private OnlineAccountHandler OAH;
        [SerializeField] private GameObject MyGalleryGO;
        /// <summary>
        /// Full paths of the top-level subfolders, overwritten by each refresh.
        /// </summary>
        [SerializeField] private string[] Folders;
        [SerializeField] private TextMeshProUGUI[] AvatarNames;
        [SerializeField] public GameObject[] Screenshots;


        //Avatar
        [Header("Avatar")]

        [SerializeField] private Transform FoldersContainer;
        [SerializeField] private List<GameObject> CreatedFolderPrefab;

        [SerializeField] public AudioSource source;

        //Screenshots
        [Header("Screenshots")]
        [SerializeField] private GameObject FolderPrefab;
        [SerializeField] private Transform ImagesContainer;
        [SerializeField] public List<GameObject> CreatedImagePrefab;


        //Bigger Screenshot
        [Header("Expanded Screenshot")]
        [SerializeField] public RawImage BigImage;
        [SerializeField] public GameObject BigImageContainer;
        [SerializeField] public GameObject BigImageCloseButton;
        [SerializeField] private TextMeshProUGUI ImageTitle;
        [SerializeField] private TextMeshProUGUI ImageDescription;
        [SerializeField] private TextMeshProUGUI FPlace;
        [SerializeField] private TextMeshProUGUI FTime;
        [SerializeField] private TextMeshProUGUI FExtension;
        [SerializeField] public string FileDir;

        /// <summary>
        /// Resolved on every access, from the current user's Documents folder.
        /// </summary>
        public static string ScreenshotsFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "My Games", "Firstborn", "Screenshots");

        public void RefreshAvatarList()
        {
            // Only direct subfolders are listed, so files placed directly in the screenshots
            // folder get no button; a missing screenshots folder makes GetDirectories throw.
            Folders = Directory.GetDirectories(ScreenshotsFolder, "*", SearchOption.TopDirectoryOnly);
            for (int i = 0; i < Folders.Length; i++)
            {
                GameObject A = Instantiate(FolderPrefab, FoldersContainer);
                CreatedFolderPrefab.Add(A);
                // Takes the first path segment after the screenshots folder. For example,
                // "...\Screenshots\Aria" gives "Aria", with the platform's separator.
                string Avatar = Folders[i].Split(new string[] { Path.Combine("Firstborn", "Screenshots") + Path.DirectorySeparatorChar }, System.StringSplitOptions.None)[1].Split(Path.DirectorySeparatorChar.ToString(), System.StringSplitOptions.None)[0].Trim();
                

                AvatarFolderName VA = A.GetComponent<AvatarFolderName>();
                // Copies the folder path and the shared UI references onto the button's
                // AvatarFolderName component.
                VA.FolderPath = Folders[i];
                VA.ImagesContainer = ImagesContainer;
                VA.MyGalleryGO = MyGalleryGO;
                VA.GetComponent<ButtonSounds>().source = source;
                VA.AvatarName.text = Avatar;
            }
        }
        /// <summary>
        /// Same folder scan as RefreshAvatarList, but each button gets only its name text, without
        /// folder path, containers or sound source.
        /// </summary>
        public void RefreshScreenshotList()
        {
            Folders = Directory.GetDirectories(ScreenshotsFolder, "*", SearchOption.TopDirectoryOnly);
            for (int i = 0; i < Folders.Length; i++)
            {
                GameObject A = Instantiate(FolderPrefab, FoldersContainer);
                CreatedFolderPrefab.Add(A);

                string Avatar = Folders[i].Split(new string[] { Path.Combine("Firstborn", "Screenshots") + Path.DirectorySeparatorChar }, System.StringSplitOptions.None)[1].Split(Path.DirectorySeparatorChar.ToString(), System.StringSplitOptions.None)[0].Trim();
                Debug.Log(Avatar);

                AvatarFolderName VA = A.GetComponent<AvatarFolderName>();
                VA.AvatarName.text = Avatar;
            }
        }
        /// <summary>
        /// Instances are destroyed. The list is emptied so the next refresh starts from zero.
        /// </summary>
        public void ClearAllFolders()
        {
            for (int i = 0; i < CreatedFolderPrefab.Count; i++)
            {
                // Destroy takes effect at the end of the frame, so the objects stay in the scene
                // until then.
                Destroy(CreatedFolderPrefab[i]);
            }
            CreatedFolderPrefab.Clear();
        }

        public void ExpandImage(RawImage A)
        {
            BigImage.texture = A.texture;
            // SizeToParent runs after SetNativeSize, so it starts from the texture's pixel
            // dimensions.
            BigImage.SetNativeSize();
            BigImage.SizeToParent();
            BigImageCloseButton.SetActive(true);
            BigImageContainer.SetActive(true);
        }
        public void PostInformation(FileInfo A)
        {
            // Takes the text between the first underscore and the next dot: "shot_Harbor.png"
            // gives "Harbor". A name with no underscore makes the [1] index throw.
            FPlace.text = A.Name.Split("_")[1].Split(".")[0].Trim();

            // Formatted with the current culture's default date and time pattern.
            FTime.text = A.CreationTime.ToString();

            FExtension.text = A.Extension;
        }

        public void UploadImage()
        {
            // Runs as a coroutine so the request does not block the frame.
            StartCoroutine(PostImage());
        }

        IEnumerator PostImage()
        {
            // Reads the file at FileDir as set by ScreenShotContent.ExpandThisImage; an unset or
            // missing path makes File.ReadAllBytes throw before any request is made.
            string A = Base64Encode(FileDir);


            Debug.Log("Image string: " + A);
            Debug.Log("Imape Path: " + FileDir);

            // The title is sent as both caption and filename, and the image value has its '='
            // padding trimmed and '+' and '/' swapped for '-' and '_', the URL-safe Base64
            // alphabet.
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "category", "27" },
                { "image", A.TrimEnd('=').Replace('+', '-').Replace('/', '_') },
                { "caption", ImageTitle.text },
                { "filename", ImageTitle.text },
                { "description", ImageDescription.text }
            };


            // Post with a dictionary sends the values URL-encoded as a form body; the using block
            // disposes the request once the coroutine resumes and finishes.
            using (UnityWebRequest www = UnityWebRequest.Post("https://community.example/api/gallery/images", values))//creates a form web request to the API using the "Post" method
            {
                //sets the header
                www.SetRequestHeader("Authorization", "Bearer " + OAH.BearerID);

                yield return www.SendWebRequest();

                // Only a connection failure is logged as an error; HTTP error statuses reach the
                // else branch and their body is logged as a response.
                if (www.result == UnityWebRequest.Result.ConnectionError)
                {
                    Debug.Log("Error While Sending TEST: " + www.error);
                }
                else
                {
                    // Regex.Unescape turns escape sequences in the body, such as \n, into their
                    // characters before logging.
                    string Response = Regex.Unescape(www.downloadHandler.text);
                    Debug.Log("TEST: " + Response);
                }
            }
        }
        public static string Base64Encode(string FileDirectory)
        {
            byte[] imageBytes = File.ReadAllBytes(FileDirectory);
            // Adds a PNG data-URI header whatever the file's real format.
            return "data:image/png;base64," + Convert.ToBase64String(imageBytes);
        }
        public static string EncodeTo64(string toEncode)
        {
            // ASCII encoding, so any non-ASCII character is encoded as '?'; "ab" gives "YWI=".
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(toEncode));
        }
    }
}
