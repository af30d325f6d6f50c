// The start: does the engine's part for the game's scripts. It builds the objects a scene would
// hold, runs frames, and turns typed commands into the keys and clicks they stand for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CommunityStandIn;
using RPGCreationKit;
using RPGCreationKit.CellsSystem;
using RPGCreationKit.Inventory;
using RPGCreationKit.Player;
using RPGCreationKit.SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

// Exactly four arguments become the calendar; with any other count Build falls back to its default
// date.
Scene scene = Scene.Build(args);
Console.WriteLine("Community gallery replacement: " + scene.community.url + ", images in " + scene.community.folder);
// The first call prints every report line, since nothing has been printed yet.
scene.PrintChanges();
// Stops at end of input or at a line that is quit apart from surrounding spaces; after each
// command only the report lines that changed are printed.
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
    scene.Execute(line);
    scene.PrintChanges();
}

/// <summary>
/// Builds and holds the objects a scene would, drives frames for typed commands and reports state;
/// the public fields are the parts the report reads.
/// </summary>
public class Scene
{
    /// <summary>
    /// One ID shared by the database item, the saved inventory entry and the lockpicking manager,
    /// so all three name the same item.
    /// </summary>
    public const string PickID = "lockpick";

    /// <summary>
    /// Only objects made through Add are roots, and RunFrame reaches only behaviours under them;
    /// behaviours on the light, the stars or the panels are never reached.
    /// </summary>
    public readonly List<GameObject> roots = new List<GameObject>();
    public RckPlayer player;
    public Door door;
    public LockpickingManager lockpicking;
    public SunLightManager sun;
    public Light sunLight;
    public Material starsMaterial;
    public MyGallery gallery;
    public OnlineAccountHandler account;
    public CommunityGallery community;
    public Transform foldersContainer;
    public Transform imagesContainer;
    public TextMeshProUGUI imageTitle, imageDescription, place, time, extension;
    /// <summary>
    /// Maps each report name to the line last printed under it; removing a key makes that line
    /// print again.
    /// </summary>
    readonly Dictionary<string, string> printed = new Dictionary<string, string>();

    /// <summary>
    /// The scene, with the calendar in the save file given as YEAR MONTH DAY HOUR, after its
    /// first frame.
    /// </summary>
    public static Scene Build(params string[] calendar)
    {
        var scene = new Scene();
        // Added first, so in each frame the player's behaviours get Start, FixedUpdate and Update
        // before those of the other roots.
        scene.player = scene.Add<RckPlayer>("Player");
        scene.player.input = scene.player.gameObject.AddComponent<PlayerInput>();
        // Both maps get Move, Attempt and Close, so Execute finds them whichever map is current;
        // each map gets its own InputAction objects.
        foreach (string map in new[] { "Player", "LockpickingUI" })
        {
            var actions = new[] { "Move", "Attempt", "Close" }.Select(action => new InputAction { name = action });
            scene.player.input.actionMaps.Add(new InputActionMap { name = map, actions = actions.ToList() });
        }
        // Without a current map, Execute's FindAction and the report's map name would throw
        // NullReferenceException.
        scene.player.input.SwitchCurrentActionMap("Player");
        scene.door = scene.Add<Door>("Door");

        // Added before the saved inventory is read, so ItemsDatabase.instance already holds this
        // database when RetrieveItemsFromDatabase runs.
        scene.Add<ItemsDatabase>("ItemsDatabase").items.Add(new Item { name = "Lockpick", ItemID = PickID });
        var savedInventory = new InventorySaveData();
        savedInventory.items.Add(new ItemInInventory { externalItemID = PickID, amount = 3 });
        // PlayerInventory.HasItem and RemoveItem match on entry.item, not externalItemID, so they
        // never find an entry whose item stays null.
        savedInventory.RetrieveItemsFromDatabase();
        // The inventory takes the save data's list itself, not a copy.
        scene.Add<PlayerInventory>("PlayerInventory").items = savedInventory.items;

        scene.lockpicking = scene.Add<LockpickingManager>("LockpickingManager");
        scene.lockpicking.LockpickItemID = PickID;
        scene.lockpicking.backgroundUI = new GameObject("Background");
        scene.lockpicking.lockpickingUI = new GameObject("LockpickingUI");
        scene.lockpicking.PickSprite = (RectTransform)new GameObject("Pick").transform;
        scene.lockpicking.audioSource = scene.lockpicking.gameObject.AddComponent<AudioSource>();
        scene.lockpicking.pickAttempt = new AudioClip { name = "pickAttempt" };
        scene.lockpicking.pickBroke = new AudioClip { name = "pickBroke" };
        scene.lockpicking.pickSuccess = new AudioClip { name = "pickSuccess" };

        // Any count but four gives year 1, month 1, day 1 and time of day 8. For example, 1200 3
        // 14 20.5 sets year 1200, month 3, day 14 and 20.5. A non-number throws out of Build
        // uncaught.
        string[] date = calendar.Length == 4 ? calendar : new[] { "1", "1", "1", "8" };
        RPGCreationKit.SaveSystem.Environment environment = scene.Add<SaveSystemManager>("SaveSystemManager").saveFile.Environment;
        environment.Year = int.Parse(date[0]);
        environment.Month = int.Parse(date[1]);
        environment.Day = int.Parse(date[2]);
        // Invariant culture, so 20.5 parses the same in every locale; the three int.Parse calls
        // use the current culture.
        environment.TimeOfDay = float.Parse(date[3], CultureInfo.InvariantCulture);

        scene.sun = scene.Add<SunLightManager>("SunLightManager");
        // Each gradient goes from night at 0 to day at 0.5 and back to night at 1 (see
        // NightToDay); the stars gradient fades alpha from 1 at night to 0 by day.
        scene.sun.Preset = new SunLightPreset
        {
            DirectionalColor = NightToDay(new Color(0.1f, 0.1f, 0.3f), new Color(1, 0.95f, 0.85f), 0.05f, 0.3f),
            AmbientColor = NightToDay(new Color(0.05f, 0.05f, 0.1f), new Color(0.6f, 0.6f, 0.6f), 1, 1),
            FogColor = NightToDay(new Color(0.05f, 0.05f, 0.1f), new Color(0.7f, 0.75f, 0.8f), 0.5f, 0.1f),
            StarsVisability = NightToDay(new Color(1, 1, 1), new Color(1, 1, 1), 1, 0)
        };
        scene.sunLight = new GameObject("Directional Light").AddComponent<Light>();
        GameObject stars = new GameObject("Stars");
        stars.AddComponent<ParticleSystem>();
        // One Material serves as both the renderer's sharedMaterial and starsMaterial, so the
        // report sees any colour set through either.
        scene.starsMaterial = stars.AddComponent<Renderer>().sharedMaterial = new Material { color = new Color(1, 1, 1) };
        // GetFloat gives 0 for a name never set, so skybox exposure reads 0 until something sets
        // _Exposure.
        RenderSettings.skybox = new Material();
        Serialize(scene.sun, ("DirectionalLight", scene.sunLight), ("StarsSky", stars.transform), ("Player", scene.player.transform));

        scene.gallery = scene.Add<MyGallery>("MyGallery");
        scene.account = scene.gallery.gameObject.AddComponent<OnlineAccountHandler>();
        // Thirty-two hex digits with no hyphens; the server is started with this same token and
        // answers 401 to any other.
        scene.account.BearerID = Guid.NewGuid().ToString("N");
        scene.community = new CommunityGallery(scene.account.BearerID, Directory.CreateTempSubdirectory("community-gallery-").FullName);
        // The value is FROM and TO separated by a space; UnityWebRequest.Post splits it and sends
        // requests for the community host to the loopback server instead.
        System.Environment.SetEnvironmentVariable("STANDIN_REDIRECT", "https://community.example " + scene.community.url);
        scene.gallery.source = scene.gallery.gameObject.AddComponent<AudioSource>();
        // OpenFolder and the screenshot commands index this list, so it has to exist before any
        // folder opens.
        scene.gallery.CreatedImagePrefab = new List<GameObject>();
        scene.foldersContainer = Panel("Folders", null, 300, 600).transform;
        scene.imagesContainer = Panel("Images", null, 900, 600).transform;
        // SizeToParent fits a texture inside this 640x360 rect, so 1280x720 becomes 640x360 and
        // 800x800 becomes 360x360.
        scene.gallery.BigImageContainer = Panel("BigImageContainer", null, 640, 360);
        // Hidden at the start; the report's expanded line shows details only while this is active.
        scene.gallery.BigImageContainer.SetActive(false);
        // A child of the container, since SizeToParent reads the parent's rect.
        scene.gallery.BigImage = Panel("BigImage", scene.gallery.BigImageContainer, 0, 0).AddComponent<RawImage>();
        scene.gallery.BigImageCloseButton = new GameObject("Close");
        // The five labels have no parent; Serialize hands them to MyGallery and the report reads
        // their text.
        TextMeshProUGUI[] labels = new[] { "Title", "Description", "Place", "Time", "Extension" }.Select(name => new GameObject(name).AddComponent<TextMeshProUGUI>()).ToArray();
        (scene.imageTitle, scene.imageDescription, scene.place, scene.time, scene.extension) = (labels[0], labels[1], labels[2], labels[3], labels[4]);

        // A template outside the roots; Instantiate copies it with its children and points
        // Screenshot, Image and DeleteButton at the copy's own parts.
        GameObject screenshotPrefab = Panel("Screenshot", null, 160, 90);
        ScreenShotContent content = screenshotPrefab.AddComponent<ScreenShotContent>();
        content.Screenshot = Panel("Image", screenshotPrefab, 0, 0);
        content.Screenshot.AddComponent<RawImage>();
        content.Image = content.Screenshot.AddComponent<ButtonSounds>();
        content.DeleteButton = Panel("Delete", screenshotPrefab, 0, 0).AddComponent<ButtonSounds>();
        GameObject folderPrefab = new GameObject("Folder");
        folderPrefab.AddComponent<ButtonSounds>();
        AvatarFolderName folderButton = folderPrefab.AddComponent<AvatarFolderName>();
        folderButton.AvatarName = Panel("Name", folderPrefab, 0, 0).AddComponent<TextMeshProUGUI>();
        // The screenshot template is not a child of the folder, so every copy of the folder still
        // points at this one template.
        folderButton.ScreenshotPrefab = screenshotPrefab;
        // Sets MyGallery's fields by name, private ones included; CreatedFolderPrefab starts as an
        // empty list.
        Serialize(scene.gallery, ("OAH", scene.account), ("MyGalleryGO", scene.gallery.gameObject), ("FoldersContainer", scene.foldersContainer),
            ("CreatedFolderPrefab", new List<GameObject>()), ("FolderPrefab", folderPrefab), ("ImagesContainer", scene.imagesContainer),
            ("ImageTitle", scene.imageTitle), ("ImageDescription", scene.imageDescription), ("FPlace", scene.place), ("FTime", scene.time), ("FExtension", scene.extension));

        // Runs one frame before returning, so every behaviour under the roots has had Start,
        // FixedUpdate and Update before the first report.
        MonoBehaviour.RunFrame(scene.roots);
        return scene;
    }

    /// <summary>
    /// Each object made here becomes a root; AddComponent sends Awake at once, so static instance
    /// fields are set by the time this returns.
    /// </summary>
    T Add<T>(string name) where T : Component, new()
    {
        var gameObject = new GameObject(name);
        roots.Add(gameObject);
        return gameObject.AddComponent<T>();
    }

    static GameObject Panel(string name, GameObject parent, float width, float height)
    {
        var panel = new GameObject(name);
        panel.transform.parent = parent?.transform;
        ((RectTransform)panel.transform).sizeDelta = new Vector2(width, height);
        return panel;
    }

    /// <summary>
    /// Sets fields as the engine's serializer would from the scene file.
    /// </summary>
    static void Serialize(object target, params (string Field, object Value)[] fields)
    {
        foreach ((string field, object value) in fields)
        {
            // Private fields of base classes are not found; an unknown name makes GetField return
            // null and SetValue throw NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }

    /// <summary>
    /// Gives one entry per child of the folders container, in child order; these are the indexes
    /// that open takes and the report prints, and a child without AvatarFolderName gives null.
    /// </summary>
    public List<AvatarFolderName> Folders()
    {
        return foldersContainer.Cast<Transform>().Select(folder => folder.GetComponent<AvatarFolderName>()).ToList();
    }

    /// <summary>
    /// An index outside CreatedImagePrefab throws ArgumentOutOfRangeException, which Execute
    /// prints.
    /// </summary>
    ScreenShotContent Screenshot(string index)
    {
        return gallery.CreatedImagePrefab[int.Parse(index)].GetComponent<ScreenShotContent>();
    }

    /// <summary>
    /// Night sits at 0 and 1 and day at 0.5, blended linearly: the directional alpha at 0.25 is
    /// 0.05 + (0.3 - 0.05) × 0.5 = 0.175.
    /// </summary>
    static Gradient NightToDay(Color night, Color day, float nightAlpha, float dayAlpha)
    {
        return new Gradient
        {
            colorKeys = new[] { new GradientColorKey(night, 0), new GradientColorKey(day, 0.5f), new GradientColorKey(night, 1) },
            alphaKeys = new[] { new GradientAlphaKey(nightAlpha, 0), new GradientAlphaKey(dayAlpha, 0.5f), new GradientAlphaKey(nightAlpha, 1) }
        };
    }

    /// <summary>
    /// Splits on spaces with empty entries dropped, and the first word picks the command. A blank
    /// line has no first word and reaches default. Any exception, such as a missing word or a bad
    /// number, is printed without ending the loop.
    /// </summary>
    public void Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case "pick":
                    // Level names ignore case, so pick hard gives Hard; an unknown name throws
                    // ArgumentException.
                    door.lockLevel = Enum.Parse<DoorLockLevel>(words[1], true);
                    lockpicking.StartPicking(door, true);
                    // Forces the picking line to print again even if it is unchanged.
                    printed.Remove("picking");
                    break;
                case "move":
                    // Found in the current map, so the same command drives whichever of Player or
                    // LockpickingUI is active.
                    InputAction move = player.input.currentActionMap.FindAction("Move");
                    // For example, move 1 0.5 holds the horizontal axis at 1 for 0.5 seconds,
                    // which Wait runs as 25 frames.
                    move.value = new Vector2(Number(words[1]), 0);
                    Wait(Number(words[2]));
                    move.value = null;
                    break;
                case "attempt":
                case "close":
                    InputAction press = player.input.currentActionMap.FindAction(words[0] == "attempt" ? "Attempt" : "Close");
                    // Triggered for exactly one frame, like a single press.
                    press.triggered = true;
                    MonoBehaviour.RunFrame(roots);
                    press.triggered = false;
                    break;
                case "wait":
                    Wait(Number(words[1]));
                    break;
                case "gallery":
                    gallery.ClearAllFolders();
                    gallery.RefreshAvatarList();
                    break;
                case "open":
                    Folders()[int.Parse(words[1])].OpenFolder();
                    break;
                case "expand":
                    Screenshot(words[1]).ExpandThisImage();
                    break;
                case "delete":
                    Screenshot(words[1]).DeleteMe();
                    break;
                case "upload":
                    // Takes the text after the first upload and splits it on the bar into title
                    // and description: upload Sunset | Over the hills gives Sunset and Over the
                    // hills. Without a bar, typed[1] throws and nothing is uploaded.
                    string[] typed = line.Substring(line.IndexOf("upload") + 6).Split('|');
                    imageTitle.text = typed[0].Trim();
                    imageDescription.text = typed[1].Trim();
                    gallery.UploadImage();
                    break;
                default:
                    Console.WriteLine("Unknown command '" + line + "': the README lists the commands.");
                    break;
            }
        }
        catch (Exception exception)
        {
            Console.WriteLine("Cannot do '" + line + "': " + exception.Message);
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Runs round(seconds / 0.02) frames with banker's rounding: 1 gives 50 frames, 0.01 is half a
    /// frame and rounds to 0, and a negative time runs none.
    /// </summary>
    void Wait(float seconds)
    {
        for (int frame = 0; frame < Math.Round(seconds / Time.deltaTime); frame++)
        {
            MonoBehaviour.RunFrame(roots);
        }
    }

    /// <summary>
    /// Gives the file name, then the texture size or no texture, then (deleted) once the file is
    /// gone, for example image_1.png 640x360.
    /// </summary>
    static string Describe(ScreenShotContent shot)
    {
        Texture texture = shot.Screenshot.GetComponent<RawImage>().texture;
        return Path.GetFileName(shot.FileDir) + (texture == null ? " no texture" : " " + texture.width + "x" + texture.height) + (File.Exists(shot.FileDir) ? "" : " (deleted)");
    }

    public void PrintChanges()
    {
        var report = new (string Name, object Value)[]
        {
            ("picking", player.isPickingLock ? "yes" : "no"),
            ("pick angle", lockpicking.PickSprite.rotation.eulerAngles.z.ToString("F1")),
            ("door", door.lockLevel + (door.isLocked ? ", locked" : ", unlocked")),
            ("picks held", PlayerInventory.instance.items.Where(entry => entry.externalItemID == PickID).Sum(entry => entry.amount)),
            ("action map", player.input.currentActionMap.name),
            ("controls", player.controlsEnabled ? "on" : "off"),
            ("date", "day " + sun.Day + " of " + sun.GetMonth(sun.Month - 1) + ", year " + sun.Year),
            ("time of day", sun.TimeOfDay.ToString("F2")),
            ("sun pitch", sunLight.transform.localRotation.eulerAngles.x.ToString("F1")),
            ("light colour", sunLight.color),
            ("fog density", RenderSettings.fogDensity.ToString("F3")),
            ("skybox exposure", RenderSettings.skybox.GetFloat("_Exposure").ToString("F2")),
            ("stars alpha", starsMaterial.color.a.ToString("F2")),
            ("folders", string.Join(", ", Folders().Select((folder, index) => index + " " + folder.AvatarName.text))),
            ("screenshots", string.Join(", ", gallery.CreatedImagePrefab.Select((shot, index) => index + " " + Describe(shot.GetComponent<ScreenShotContent>())))),
            ("expanded", gallery.BigImageContainer.activeSelf ? place.text + ", " + time.text + ", " + extension.text + ", big image " + gallery.BigImage.rectTransform.sizeDelta : "none")
        };
        foreach ((string name, object value) in report)
        {
            string text = name + ": " + value;
            // New names and changed text print; the text is stored either way.
            if (!printed.TryGetValue(name, out string before) || before != text) Console.WriteLine(text);
            printed[name] = text;
        }
    }
}
