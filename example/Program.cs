// The start: does the engine's part for the game's scripts. It builds the objects a scene would
// hold, runs frames, and turns typed commands into the keys and clicks they stand for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using RPGCreationKit;
using RPGCreationKit.CellsSystem;
using RPGCreationKit.Inventory;
using RPGCreationKit.Player;
using RPGCreationKit.SaveSystem;
using UnityEngine;
using UnityEngine.InputSystem;

Scene scene = Scene.Build(args);
scene.PrintChanges();
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
    scene.Execute(line);
    scene.PrintChanges();
}

public class Scene
{
    public const string PickID = "lockpick";

    public readonly List<GameObject> roots = new List<GameObject>();
    public RckPlayer player;
    public Door door;
    public LockpickingManager lockpicking;
    public SunLightManager sun;
    public Light sunLight;
    public Material starsMaterial;
    readonly Dictionary<string, string> printed = new Dictionary<string, string>();

    /// <summary>
    /// The scene, with the calendar in the save file given as YEAR MONTH DAY HOUR, after its
    /// first frame.
    /// </summary>
    public static Scene Build(params string[] calendar)
    {
        var scene = new Scene();
        scene.player = scene.Add<RckPlayer>("Player");
        scene.player.input = scene.player.gameObject.AddComponent<PlayerInput>();
        foreach (string map in new[] { "Player", "LockpickingUI" })
        {
            var actions = new[] { "Move", "Attempt", "Close" }.Select(action => new InputAction { name = action });
            scene.player.input.actionMaps.Add(new InputActionMap { name = map, actions = actions.ToList() });
        }
        scene.player.input.SwitchCurrentActionMap("Player");
        scene.door = scene.Add<Door>("Door");

        scene.Add<ItemsDatabase>("ItemsDatabase").items.Add(new Item { name = "Lockpick", ItemID = PickID });
        var savedInventory = new InventorySaveData();
        savedInventory.items.Add(new ItemInInventory { externalItemID = PickID, amount = 3 });
        savedInventory.RetrieveItemsFromDatabase();
        scene.Add<PlayerInventory>("PlayerInventory").items = savedInventory.items;

        scene.lockpicking = scene.Add<LockpickingManager>("LockpickingManager");
        scene.lockpicking.LockpickItemID = PickID;
        scene.lockpicking.backgroundUI = new GameObject("Background");
        scene.lockpicking.lockpickingUI = new GameObject("LockpickingUI");
        scene.lockpicking.backgroundUI.SetActive(false);
        scene.lockpicking.lockpickingUI.SetActive(false);
        scene.lockpicking.PickSprite = (RectTransform)new GameObject("Pick").transform;
        scene.lockpicking.audioSource = scene.lockpicking.gameObject.AddComponent<AudioSource>();
        scene.lockpicking.pickAttempt = new AudioClip { name = "pickAttempt" };
        scene.lockpicking.pickBroke = new AudioClip { name = "pickBroke" };
        scene.lockpicking.pickSuccess = new AudioClip { name = "pickSuccess" };

        string[] date = calendar.Length == 4 ? calendar : new[] { "1", "1", "1", "8" };
        RPGCreationKit.SaveSystem.Environment environment = scene.Add<SaveSystemManager>("SaveSystemManager").saveFile.Environment;
        environment.Year = int.Parse(date[0]);
        environment.Month = int.Parse(date[1]);
        environment.Day = int.Parse(date[2]);
        environment.TimeOfDay = float.Parse(date[3], CultureInfo.InvariantCulture);

        scene.sun = scene.Add<SunLightManager>("SunLightManager");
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
        scene.starsMaterial = stars.AddComponent<Renderer>().sharedMaterial = new Material { color = new Color(1, 1, 1) };
        RenderSettings.skybox = new Material();
        Serialize(scene.sun, "DirectionalLight", scene.sunLight);
        Serialize(scene.sun, "StarsSky", stars.transform);
        Serialize(scene.sun, "Player", scene.player.transform);

        MonoBehaviour.RunFrame(scene.roots);
        return scene;
    }

    T Add<T>(string name) where T : Component, new()
    {
        var gameObject = new GameObject(name);
        roots.Add(gameObject);
        return gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Sets a field as the engine's serializer would from the scene file.
    /// </summary>
    static void Serialize(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    static Gradient NightToDay(Color night, Color day, float nightAlpha, float dayAlpha)
    {
        return new Gradient
        {
            colorKeys = new[] { new GradientColorKey(night, 0), new GradientColorKey(day, 0.5f), new GradientColorKey(night, 1) },
            alphaKeys = new[] { new GradientAlphaKey(nightAlpha, 0), new GradientAlphaKey(dayAlpha, 0.5f), new GradientAlphaKey(nightAlpha, 1) }
        };
    }

    public void Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case "pick":
                    door.lockLevel = Enum.Parse<DoorLockLevel>(words[1], true);
                    lockpicking.StartPicking(door, true);
                    printed.Remove("picking");
                    break;
                case "move":
                    InputAction move = player.input.currentActionMap.FindAction("Move");
                    move.value = new Vector2(Number(words[1]), 0);
                    Wait(Number(words[2]));
                    move.value = null;
                    break;
                case "attempt":
                case "close":
                    InputAction press = player.input.currentActionMap.FindAction(words[0] == "attempt" ? "Attempt" : "Close");
                    press.triggered = true;
                    MonoBehaviour.RunFrame(roots);
                    press.triggered = false;
                    break;
                case "wait":
                    Wait(Number(words[1]));
                    break;
                default:
                    Console.WriteLine("Unknown command '" + line + "'. Commands: pick LEVEL, move X SECONDS, attempt, close, wait SECONDS, quit");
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

    void Wait(float seconds)
    {
        for (int frame = 0; frame < Math.Round(seconds / Time.deltaTime); frame++)
        {
            MonoBehaviour.RunFrame(roots);
        }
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
            ("stars alpha", starsMaterial.color.a.ToString("F2"))
        };
        foreach ((string name, object value) in report)
        {
            string text = name + ": " + value;
            if (!printed.TryGetValue(name, out string before) || before != text) Console.WriteLine(text);
            printed[name] = text;
        }
    }
}
