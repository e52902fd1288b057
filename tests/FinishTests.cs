using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Leaving through the portal: the level is saved as finished, the music stops, the inventory
/// empties, the screen fades and the main menu loads 2 s later.
/// </summary>
public class FinishTests
{
    static int ends() { return EngineHost.AnalyticsEvents.Count(e => e.StartsWith("LevelEnd_")); }

    [Fact]
    public void ThePortalFinishesTheLevel()
    {
        string file = Path.Combine(Application.persistentDataPath, "save.dat");
        File.Delete(file);
        Play.start(9);
        Play.tap(LevelBase9.item_chestKeyPickup);
        Play.tap(LevelBase9.item_doorKey);
        Play.tapAt(InGameUI.slots[0].transform.position);
        Play.tap(LevelBase9.placeKey);
        GameObject doorKey = CameraControls.inventory[1].gameObject;
        Soundtrack[] music = AudioPlayer.gameSoundtracks;
        System.Func<bool> musicPlays = () => Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && music.Any(m => m.loaded.clip == s.clip));
        Assert.True(musicPlays());

        Play.tap(LevelBase9.portal);
        Assert.Equal(1, PlayerSave.current.levelFinished[8]);
        Assert.True(File.Exists(file), "the save is flushed");
        Assert.False(musicPlays());
        Assert.True(InventoryTests.playing(AudioLib.portalEnter));
        Assert.All(CameraControls.inventory, Assert.Null);
        Assert.True(doorKey == null, "its model is destroyed");
        Assert.Equal(new[] { "LevelEnd_9" }, EngineHost.AnalyticsEvents.Where(e => e.StartsWith("LevelEnd_")));

        Play.wait(1f);
        Assert.Equal("camThroughPortal", CameraControls.cameraStack.Last().reference.name);
        Assert.True(InGameUI.screenOverlay.gameObject.activeSelf && InGameUI.screenOverlay.raycastTarget);
        Assert.Equal(new Color(1f, 0.84f, 0.62f, 1f), InGameUI.screenOverlay.color);
        // The fade holds back a second tap on the portal.
        Play.tap(LevelBase9.portal);
        Assert.Equal(1, ends());
        Assert.DoesNotContain("MainMenu", EngineHost.LoadedScenes);
        Play.wait(1f);
        Assert.Equal(new[] { "MainMenu" }, EngineHost.LoadedScenes.Where(s => s != "Level9" && s != "GameUI"));
    }

    [Fact]
    public void FinishingTwiceCountsOnceAndLevel18EndsInTheOutro()
    {
        Play.start(9);
        CameraControls.finishLevel(null);
        float end = CameraControls.levelEndTimestamp;
        Play.wait(1f);
        CameraControls.finishLevel(null);
        Assert.Equal(end, CameraControls.levelEndTimestamp);
        Assert.Equal(1, ends());
        // Level 18 has no script, so no portal or scene of its own: its id stands in.
        Menu.lastLevel = 18;
        Play.wait(1.1f);
        Assert.Contains("Outro", EngineHost.LoadedScenes);
        Assert.DoesNotContain("MainMenu", EngineHost.LoadedScenes);
    }
}
