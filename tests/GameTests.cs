/*
 * These tests build a game Scene, drive it with text commands such as pick, move, attempt, wait,
 * gallery, open, expand, delete and upload, and then check lockpicking, the calendar and lighting,
 * inventory restoration, the screenshot gallery and community uploads. Helpers read the lock's
 * private target through reflection, count picks in the inventory and capture console output. The
 * assembly attribute turns off parallel runs because tests share process-wide state:
 * PlayerInventory.instance, Console.Out, the HOME variable and RenderSettings.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Reflection;
using RPGCreationKit;
using RPGCreationKit.Inventory;
using RPGCreationKit.SaveSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Reads the private instance field "target" of the scene's LockpickingManager. If that field
    /// is renamed, GetField returns null and the call throws NullReferenceException.
    /// </summary>
    static float Target(Scene scene)
    {
        return (float)typeof(LockpickingManager).GetField("target", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene.lockpicking);
    }

    /// <summary>
    /// Sums amounts over every inventory entry, so it counts picks only while picks are the sole
    /// item, which a fresh scene starts with.
    /// </summary>
    static int Picks()
    {
        return PlayerInventory.instance.items.Sum(entry => entry.amount);
    }

    /// <summary>
    /// Swaps Console.Out for a StringWriter while the action runs, so the result holds only what
    /// that action printed; the previous writer is put back afterwards.
    /// </summary>
    static string Output(Action action)
    {
        TextWriter before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        action();
        Console.SetOut(before);
        return output.ToString();
    }

    /// <summary>
    /// Checks that picking has fully ended: the flag is cleared, the "Player" action map is active
    /// again and controls are back on.
    /// </summary>
    static void AssertStopped(Scene scene)
    {
        Assert.False(scene.player.isPickingLock);
        Assert.Equal("Player", scene.player.input.currentActionMap.name);
        Assert.True(scene.player.controlsEnabled);
    }

    /// <summary>
    /// Starts picking a VeryHard lock whose target is at least 5 degrees from the pick, and
    /// attempts at once.
    /// </summary>
    static string Miss(Scene scene)
    {
        // The loop only ends if each pick command draws a fresh target, so an attempt made without
        // moving is far enough off to fail.
        do
        {
            scene.Execute("pick VeryHard");
        }
        while (Math.Abs(Target(scene)) < 5);
        return Output(() => scene.Execute("attempt"));
    }

    [Fact]
    public void TurningThePickToTheTargetUnlocksTheDoor()
    {
        Scene scene = Scene.Build();
        for (int lockNumber = 0; lockNumber < 12; lockNumber++)
        {
            scene.door.isLocked = true;
            scene.Execute("pick VeryHard");
            Assert.False(scene.player.controlsEnabled);
            float target = Target(scene);
            // Moves in the direction opposite to the target's sign for |target|/16; a target of 40
            // gives "move -1 2.5". Invariant formatting keeps '.' as the decimal separator
            // whatever the culture.
            scene.Execute(FormattableString.Invariant($"move {-Math.Sign(target)} {Math.Abs(target) / 16}"));

            Assert.Contains("pickSuccess", Output(() => scene.Execute("attempt")));
            Assert.False(scene.door.isLocked);
        }
        // All twelve locks were opened, yet three picks remain, so a successful attempt uses none.
        Assert.Equal(3, Picks());
        AssertStopped(scene);
    }

    [Fact]
    public void AnImpossibleLockIsRefusedAndCloseStopsPicking()
    {
        Scene scene = Scene.Build();
        scene.Execute("pick Impossible");
        // An Impossible lock is refused at once, so the player never leaves normal control.
        AssertStopped(scene);
        scene.Execute("pick Medium");
        Assert.Equal("LockpickingUI", scene.player.input.currentActionMap.name);
        scene.Execute("close");
        // Closing ends picking without opening the door.
        Assert.True(scene.door.isLocked);
        AssertStopped(scene);
    }

    [Fact]
    public void EachPickHasFiveUsesAndTheLastFailingOneBreaksIt()
    {
        Scene scene = Scene.Build();
        // Spends the first pick by missing until the count drops, with a second's wait between
        // misses.
        while (Picks() == 3)
        {
            Miss(scene);
            scene.Execute("wait 1");
        }
        AssertStopped(scene);

        // Each of the remaining two picks survives four misses and breaks on the fifth.
        for (int pick = 2; pick > 0; pick--)
        {
            for (int use = 1; use < 5; use++)
            {
                Assert.Contains("pickAttempt", Miss(scene));
                scene.Execute("wait 0.5");
                // Halfway through the wait after a miss, the pick sprite is still rotated away
                // from zero.
                Assert.NotEqual(0, scene.lockpicking.PickSprite.rotation.eulerAngles.z);
                Assert.True(scene.player.isPickingLock);
                Assert.Equal(pick, Picks());
                scene.Execute("wait 0.5");
            }
            Assert.Contains("pickBroke", Miss(scene));
            Assert.Equal(pick - 1, Picks());
            AssertStopped(scene);
        }
        Assert.Empty(PlayerInventory.instance.items);
        // With no picks left, picking is refused.
        scene.Execute("pick VeryEasy");
        AssertStopped(scene);
    }

    [Fact]
    public void SixtySecondsPastTheYearsLastHourStartAries()
    {
        // Build's arguments are year, month, day and hour. Month 13 and day 28 are the last of
        // each, so one wait reaches day 1 of month 1 in year 4.
        Scene scene = Scene.Build("3", "13", "28", "23.9");
        scene.Execute("wait 60");
        Assert.Equal((1, 1, 4), (scene.sun.Day, scene.sun.Month, scene.sun.Year));
        // GetMonth takes a zero-based index while Month is one-based, hence Month - 1.
        Assert.Equal("Aries", scene.sun.GetMonth(scene.sun.Month - 1));
        Assert.InRange(scene.sun.TimeOfDay, 0.23f, 0.24f);
    }

    [Fact]
    public void TheCalendarRollsOverAndNamesItsMonths()
    {
        Scene scene = Scene.Build("1", "5", "10", "23.99");
        scene.Execute("wait 2");
        // Day 10 simply advances to day 11; day 28 in the next case rolls into month 6.
        Assert.Equal((11, 5, 1), (scene.sun.Day, scene.sun.Month, scene.sun.Year));

        scene = Scene.Build("1", "5", "28", "23.99");
        scene.Execute("wait 2");
        Assert.Equal((1, 6, 1), (scene.sun.Day, scene.sun.Month, scene.sun.Year));

        Assert.Equal(new[] { "Aries", "Aquarius", "Pisces" }, new[] { 0, 11, 12 }.Select(scene.sun.GetMonth));
    }

    [Fact]
    public void TheLightingFollowsThePreset()
    {
        Scene scene = Scene.Build("1", "1", "1", "6");
        // The third argument to Assert.Equal is the number of decimal places compared.
        Assert.Equal(0, scene.sunLight.transform.localRotation.eulerAngles.x, 2);
        Assert.Equal(0.3f * 0.2f, RenderSettings.fogDensity, 3);
        Assert.Equal(0.175f * 5, RenderSettings.skybox.GetFloat("_Exposure"), 3);
        Assert.Equal(0.5f, scene.starsMaterial.color.a, 3);
        Assert.Equal(0.55f, scene.sunLight.color.r, 3);
    }

    [Fact]
    public void SavedItemsAreRestoredFromTheDatabase()
    {
        Scene scene = Scene.Build();
        // A fresh scene holds exactly one inventory entry, for the pick ID.
        ItemInInventory entry = Assert.Single(PlayerInventory.instance.items);
        Assert.Equal(Scene.PickID, entry.item.ItemID);
        Assert.True(PlayerInventory.HasItem(Scene.PickID));

        var lootingPoint = new LootingPointSaveData();
        lootingPoint.allItems.Add(new ItemInInventory { externalItemID = Scene.PickID, amount = 1 });
        // The save data holds only the external ID. Retrieval resolves it to the same item
        // instance that the inventory uses.
        lootingPoint.RetrieveItemsFromDatabase();
        Assert.Same(entry.item, lootingPoint.allItems[0].item);
    }

    /// <summary>
    /// A scene whose HOME holds the avatar folders Aria, with shot_Harbor.png at 64x32, and Bram,
    /// empty; the gallery is listed and Aria opened.
    /// </summary>
    static Scene OpenedGallery(out string harbor)
    {
        // HOME is pointed at a fresh temporary directory with a Documents folder before
        // ScreenshotsFolder is read. The variable stays set for the rest of the process.
        string home = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        System.Environment.SetEnvironmentVariable("HOME", home);
        Directory.CreateDirectory(Path.Combine(MyGallery.ScreenshotsFolder, "Bram"));
        harbor = Path.Combine(Directory.CreateDirectory(Path.Combine(MyGallery.ScreenshotsFolder, "Aria")).FullName, "shot_Harbor.png");
        // Builds a 24-byte file: a fixed 16-byte header, then width 64 and height 32 as big-endian
        // ints at offsets 16 and 20. This is what the gallery later reports as the texture size.
        var png = new byte[24];
        new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.CopyTo(png, 0);
        BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(16), 64);
        BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(20), 32);
        File.WriteAllBytes(harbor, png);

        Scene scene = Scene.Build();
        scene.Execute("gallery");
        // Open takes the folder's position in the listed buttons, found by name, because listing
        // order is not fixed.
        scene.Execute("open " + scene.Folders().FindIndex(folder => folder.AvatarName.text == "Aria"));
        return scene;
    }

    [Fact]
    public void TheGalleryListsOneWiredButtonPerAvatarFolder()
    {
        Scene scene = OpenedGallery(out string harbor);
        Assert.Equal(new[] { "Aria", "Bram" }, scene.Folders().Select(folder => folder.AvatarName.text).OrderBy(name => name));
        AvatarFolderName aria = scene.Folders().Single(folder => folder.AvatarName.text == "Aria");
        Assert.Equal(Path.GetDirectoryName(harbor), aria.FolderPath);
        Assert.Same(scene.imagesContainer, aria.ImagesContainer);
        Assert.Same(scene.gallery.gameObject, aria.MyGalleryGO);
        Assert.Same(scene.gallery.source, aria.GetComponent<ButtonSounds>().source);

        scene.Execute("gallery");
        // Listing the gallery again still gives two buttons rather than duplicates.
        Assert.Equal(2, scene.Folders().Count);
        scene.gallery.ClearAllFolders();
        Assert.Empty(scene.Folders());
        scene.gallery.RefreshScreenshotList();
        Assert.Equal(new[] { "Aria", "Bram" }, scene.Folders().Select(folder => folder.AvatarName.text).OrderBy(name => name));
        // Buttons rebuilt by RefreshScreenshotList alone carry no folder path.
        Assert.All(scene.Folders(), folder => Assert.Null(folder.FolderPath));
    }

    [Fact]
    public void OpeningAFolderShowsItsScreenshotsInPlaceOfTheOthers()
    {
        Scene scene = OpenedGallery(out string harbor);
        GameObject entry = Assert.Single(scene.gallery.CreatedImagePrefab);
        ScreenShotContent shot = entry.GetComponent<ScreenShotContent>();
        Assert.Equal(harbor, shot.FileDir);
        Assert.Same(scene.imagesContainer, entry.transform.parent);
        Assert.Same(scene.gallery.source, shot.DeleteButton.source);
        RawImage image = shot.Screenshot.GetComponent<RawImage>();
        Assert.Equal((64, 32), (image.texture.width, image.texture.height));
        // The thumbnail is 160x80, keeping the 2:1 ratio of the 64x32 image.
        Assert.Equal((160f, 80f), (image.rectTransform.sizeDelta.x, image.rectTransform.sizeDelta.y));

        scene.Execute("open " + scene.Folders().FindIndex(folder => folder.AvatarName.text == "Bram"));
        // Opening another folder detaches the earlier entry and empties the created list.
        Assert.Null(entry.transform.parent);
        Assert.Empty(scene.gallery.CreatedImagePrefab);
    }

    [Fact]
    public void ExpandingAScreenshotShowsItBigWithItsPlaceAndExtension()
    {
        Scene scene = OpenedGallery(out string harbor);
        scene.Execute("expand 0");
        Assert.Equal(("Harbor", ".png"), (scene.place.text, scene.extension.text));
        // The big view is 640x320, the same 2:1 ratio at ten times the image size.
        Assert.Equal((640f, 320f), (scene.gallery.BigImage.rectTransform.sizeDelta.x, scene.gallery.BigImage.rectTransform.sizeDelta.y));
        Assert.Equal(harbor, scene.gallery.FileDir);
    }

    [Fact]
    public void DeletingRemovesTheFileAndAMissingFileLoadsNoTexture()
    {
        Scene scene = OpenedGallery(out string harbor);
        scene.Execute("delete 0");
        Assert.False(File.Exists(harbor));

        ScreenShotContent shot = scene.gallery.CreatedImagePrefab[0].GetComponent<ScreenShotContent>();
        RawImage image = shot.Screenshot.GetComponent<RawImage>();
        // The texture is cleared first, so a null after reloading shows that the deleted file
        // loaded nothing.
        image.texture = null;
        shot.LoadCurrentImage(harbor);
        Assert.Null(image.texture);
    }

    [Fact]
    public void UploadingSendsTheScreenshotWithTitleAndDescription()
    {
        Scene scene = OpenedGallery(out string harbor);
        scene.Execute("expand 0");
        // The text is split at " | " into the caption and description that are checked below.
        string log = Output(() => scene.Execute("upload Dawn | First light"));

        // The logged byte count of 24 matches the written file, and the stored copy must equal it
        // byte for byte.
        Assert.Contains("TEST: {\"id\":1,\"fileName\":\"image_1.png\",\"bytes\":24}", log);
        Assert.Equal(File.ReadAllBytes(harbor), File.ReadAllBytes(Path.Combine(scene.community.folder, "image_1.png")));
        var post = Assert.Single(scene.community.posts);
        Assert.Equal(("Dawn", "First light"), (post["caption"], post["description"]));
    }

    [Fact]
    public void AnUploadWithAWrongTokenIsRefusedAndTheRefusalLogged()
    {
        Scene scene = OpenedGallery(out string harbor);
        scene.Execute("expand 0");
        // Replacing the account's bearer token makes the service answer with an error, and no post
        // is stored.
        scene.account.BearerID = "wrong";
        string log = Output(() => scene.Execute("upload Dawn | First light"));

        Assert.Contains("TEST: {\"error\":\"invalid token\"}", log);
        Assert.Empty(scene.community.posts);
    }
}
