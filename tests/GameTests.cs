using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RPGCreationKit;
using RPGCreationKit.Inventory;
using RPGCreationKit.SaveSystem;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static float Target(Scene scene)
    {
        return (float)typeof(LockpickingManager).GetField("target", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene.lockpicking);
    }

    static int Picks()
    {
        return PlayerInventory.instance.items.Sum(entry => entry.amount);
    }

    static string Output(Action action)
    {
        TextWriter before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(before);
        }
        return output.ToString();
    }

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
        do
        {
            scene.Execute("pick VeryEasy");
        }
        while (Math.Abs(Target(scene)) > 100);
        Assert.False(scene.player.controlsEnabled);
        float target = Target(scene);
        scene.Execute(FormattableString.Invariant($"move {-Math.Sign(target)} {Math.Abs(target) / 16}"));

        Assert.Contains("pickSuccess", Output(() => scene.Execute("attempt")));
        Assert.False(scene.door.isLocked);
        Assert.Equal(3, Picks());
        AssertStopped(scene);
    }

    [Fact]
    public void PickingIsRefusedForAnImpossibleLock()
    {
        Scene scene = Scene.Build();
        scene.Execute("pick Impossible");
        AssertStopped(scene);
    }

    [Fact]
    public void CloseStopsPicking()
    {
        Scene scene = Scene.Build();
        scene.Execute("pick Medium");
        Assert.Equal("LockpickingUI", scene.player.input.currentActionMap.name);
        scene.Execute("close");
        Assert.True(scene.door.isLocked);
        AssertStopped(scene);
    }

    [Fact]
    public void EachPickHasFiveUsesAndTheLastFailingOneBreaksIt()
    {
        Scene scene = Scene.Build();
        while (Picks() == 3)
        {
            Miss(scene);
            scene.Execute("wait 1");
        }
        AssertStopped(scene);

        for (int pick = 2; pick > 0; pick--)
        {
            for (int use = 1; use < 5; use++)
            {
                Assert.Contains("pickAttempt", Miss(scene));
                scene.Execute("wait 0.5");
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
        scene.Execute("pick VeryEasy");
        AssertStopped(scene);
    }

    [Fact]
    public void SixtySecondsPastTheYearsLastHourStartAries()
    {
        Scene scene = Scene.Build("3", "13", "28", "23.9");
        scene.Execute("wait 60");
        Assert.Equal((1, 1, 4), (scene.sun.Day, scene.sun.Month, scene.sun.Year));
        Assert.Equal("Aries", scene.sun.GetMonth(scene.sun.Month - 1));
        Assert.InRange(scene.sun.TimeOfDay, 0.23f, 0.24f);
    }

    [Fact]
    public void TheCalendarRollsOverAndNamesItsMonths()
    {
        Scene scene = Scene.Build("1", "5", "10", "23.99");
        scene.Execute("wait 2");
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
        ItemInInventory entry = Assert.Single(PlayerInventory.instance.items);
        Assert.Equal(Scene.PickID, entry.item.ItemID);
        Assert.True(PlayerInventory.HasItem(Scene.PickID));

        var lootingPoint = new LootingPointSaveData();
        lootingPoint.allItems.Add(new ItemInInventory { externalItemID = Scene.PickID, amount = 1 });
        lootingPoint.RetrieveItemsFromDatabase();
        Assert.Same(entry.item, lootingPoint.allItems[0].item);
    }
}
