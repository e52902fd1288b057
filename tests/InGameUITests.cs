using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Store;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The in-game UI in level 5's scene: the menu and its settings, help and the hint walkthrough,
/// purchases through the store stand-in. Buttons have no click in the stand-in, so a press is a
/// call of the InGameUI method the button is wired to.
/// </summary>
public class InGameUITests : IDisposable
{
    InGameUI ui;

    public InGameUITests()
    {
        Play.start(5);
        ui = SceneBuilder.canvas.GetComponent<InGameUI>();
    }

    public void Dispose() { AppStore.Reset(); }

    static void press(KeyCode key)
    {
        EngineHost.SetKey(key, true);
        EngineHost.Frame();
        EngineHost.SetKey(key, false);
        EngineHost.Frame();
    }

    static PlayerSave saved()
    {
        using (Stream s = File.OpenRead(Path.Combine(Application.persistentDataPath, "save.dat"))) {
            return (PlayerSave)new BinaryFormatter().Deserialize(s);
        }
    }

    static float volume(string name)
    {
        AudioMixer mixer = GameObject.Find("AudioPlayer").GetComponent<AudioSource>().outputAudioMixerGroup.audioMixer;
        Assert.True(mixer.GetFloat(name, out float value));
        return value;
    }

    [Fact]
    public void MenuOpensClosesAndSetsTheSettings()
    {
        GameObject itemCamera = SceneBuilder.mainCamera.transform.Find("ItemCamera").gameObject;
        Assert.True(itemCamera.activeSelf);
        press(KeyCode.Escape);
        Assert.True(ui.menuScreen.activeSelf);
        Assert.False(itemCamera.activeSelf);
        press(KeyCode.Escape);
        Assert.False(ui.menuScreen.activeSelf);
        Play.wait(0.1f);
        Assert.True(itemCamera.activeSelf);

        // Escape opens no menu over a help screen.
        ui.help();
        press(KeyCode.Escape);
        Assert.False(ui.menuScreen.activeSelf);
        ui.buyBack();

        ui.menu();
        Assert.True(ui.menuScreen.activeSelf);
        ui.menuMusic();
        Assert.False(PlayerSave.current.musicEnabled);
        Assert.False(saved().musicEnabled);
        Play.wait(0.1f);
        Assert.Equal("\uF026", ui.musicSetting.text);
        Assert.Equal("\uF028", ui.soundSetting.text);
        Assert.Equal(-144f, volume("MusicVolume"));
        Assert.Equal(0f, volume("SfxVolume"));
        ui.menuSound();
        ui.menuMusic();
        Assert.True(saved().musicEnabled);
        Assert.False(saved().soundEnabled);
        Play.wait(0.1f);
        Assert.Equal("\uF028", ui.musicSetting.text);
        Assert.Equal("\uF026", ui.soundSetting.text);
        Assert.Equal(0f, volume("MusicVolume"));
        Assert.Equal(-144f, volume("SfxVolume"));

        ui.rateNow();
        Assert.Contains(Publisher.rateUrl, EngineHost.OpenedUrls);
        ui.menuBack();
        Assert.False(ui.menuScreen.activeSelf);
        ui.menuExitToMenu();
        Assert.Equal("MainMenu", EngineHost.LoadedScenes[EngineHost.LoadedScenes.Count - 1]);
    }

    [Fact]
    public void AnOpenMenuKeepsTapsFromTheLevel()
    {
        ui.menu();
        Play.tap(LevelBase5.item_bp3);
        Assert.Null(CameraControls.inventory[0]);
        ui.menuBack();
        Play.tap(LevelBase5.item_bp3);
        Assert.NotNull(CameraControls.inventory[0]);
    }

    [Fact]
    public void HelpOpensTheScreenForCoinsAndAds()
    {
        ui.help();
        Assert.True(ui.hintsBuyScreen.activeSelf);
        Assert.False(ui.hintsScreen.activeSelf);
        ui.buyBack();

        PlayerSave.current.coins = 2;
        ui.help();
        Assert.True(ui.hintsScreen.activeSelf);
        EngineHost.Frame();
        Assert.Equal("Coins: 2", ui.coinCount.text);
        ui.hintsBack();

        PlayerSave.current.showAds = false;
        ui.help();
        Assert.True(ui.hintsWatchAllLevels.activeSelf);
        Assert.False(ui.hintsScreen.activeSelf);
        ui.hintsAllLevelsBack();
        Assert.False(ui.hintsWatchAllLevels.activeSelf);
    }

    // ---- Walkthrough recordings, written as WalkthroughSystem reads them ----

    static Type type(string name) { return typeof(WalkthroughSystem).GetNestedType(name, BindingFlags.NonPublic); }

    /// <summary>A recording's object (boxed) of the given type, with fields from name, value pairs.</summary>
    static object make(string typeName, params object[] fields)
    {
        object o = Activator.CreateInstance(type(typeName), true);
        for (int i = 0; i < fields.Length; i += 2) {
            FieldInfo f = o.GetType().GetField((string)fields[i]);
            f.SetValue(o, fields[i + 1] is object[] list ? array(f.FieldType.GetElementType(), list) : fields[i + 1]);
        }
        return o;
    }

    static Array array(Type element, object[] items)
    {
        Array a = Array.CreateInstance(element, items.Length);
        for (int i = 0; i < items.Length; i++) {
            a.SetValue(items[i], i);
        }
        return a;
    }

    static ushort stamp(float seconds) { return (ushort)(seconds * 256f); }

    static object track(string typeName, params object[] keys)
    {
        object[] frames = new object[keys.Length / 2];
        for (int i = 0; i < frames.Length; i++) {
            frames[i] = make(typeName, "data", keys[2 * i + 1], "timestamp", stamp((float)keys[2 * i]));
        }
        return frames;
    }

    [Fact]
    public void WatchingAHintReplaysTheWalkthroughOnTheHiddenCopy()
    {
        GameObject clone = (GameObject)typeof(CameraControls).GetField("hiddenClone", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Equal("WalkthroughClone", clone.name);
        LevelObjectId[] objects = clone.GetComponentsInChildren<LevelObjectId>(true);
        int moved = Array.FindIndex(objects, o => o.name == "b1"), hidden = Array.FindIndex(objects, o => o.name == "b2");
        Vector3 from = new Vector3(1f, 2f, 10f), to = new Vector3(3f, 2f, 10f), finger = new Vector3(0f, 1f, 12f);
        Vector3 camFrom = new Vector3(0f, 0f, -1f), camTo = new Vector3(2f, 0f, -1f);
        object[] data = new object[objects.Length];
        for (int i = 0; i < data.Length; i++) {
            object[] none = new object[0];
            data[i] = make("ObjectDataCompressed", "position", i == moved ? track("Vector3Compressed", 0f, from, 2f, to) : none,
                "rotation", none, "scale", none,
                "meta", i == hidden ? new[] { make("MetaCompressed", "visible", false) } : none);
        }
        object recording = make("RecordingCompressed", "data", data, "duration", 4f,
            "camera", new[] { make("CameraDataCompressed", "position", camFrom, "rotation", Quaternion.identity),
                make("CameraDataCompressed", "position", camTo, "rotation", Quaternion.identity, "timestamp", stamp(2f)) },
            "inventory", new[] { make("ItemData", "items", 1UL, "selected", (byte)0) },
            "finger", new[] { make("FingerData", "position", finger, "state", (byte)FingerState.Down) });

        BinaryFormatter formatter = new BinaryFormatter();
        formatter.SurrogateSelector = (ISurrogateSelector)typeof(WalkthroughSystem).GetMethod("surrogateForVectorsQuaternions", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        string file = Path.Combine(EngineHost.ResourcesPath, "Walkthroughs", "Level5_OpenBridge_Compressed.bytes");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        using (Stream s = File.Create(file)) {
            formatter.Serialize(s, recording);
        }

        try {
            PlayerSave.current.coins = 3;
            PlayerSave.flush();
            ui.help();
            ui.hintsWatchHint();
            Assert.Equal(2, PlayerSave.current.coins);
            Assert.Equal(2, saved().coins);
            Assert.False(ui.hintsScreen.activeSelf);
            Assert.False(ui.gameplayScreen.activeSelf);
            Assert.True(ui.walkthroughScreen.activeSelf);
            Assert.False(SceneBuilder.level.activeSelf);
            Assert.True(clone.activeSelf);

            Play.wait(1f);
            Assert.True(WalkthroughSystem.isPlaying());
            Assert.True((objects[moved].transform.position - (from + to) / 2f).magnitude < 0.05f);
            Assert.False(objects[hidden].gameObject.activeSelf);
            Assert.True((SceneBuilder.mainCamera.transform.position - (camFrom + camTo) / 2f).magnitude < 0.05f);
            Transform slot = SceneBuilder.mainCamera.transform.Find("ItemsWalkthrough/Slot0");
            Assert.Equal(1, slot.childCount);
            Assert.StartsWith(LevelBase.itemAltObjects[0].gameObject.name, slot.GetChild(0).name);
            Assert.Equal(0, CameraControls.walkthroughSelectedItem);
            Assert.Equal(Color.white, InGameUI.pointer.color);
            Vector3 screen = Camera.main.WorldToScreenPoint(finger);
            Vector3 at = InGameUI.pointer.transform.position;
            Assert.True(Mathf.Abs(at.x - screen.x) + Mathf.Abs(at.y - screen.y) < 1f, "pointer at " + at + ", finger at " + screen);

            ui.walkthroughClose();
            Assert.True(SceneBuilder.level.activeSelf);
            Assert.False(clone.activeSelf);
            Assert.True(ui.gameplayScreen.activeSelf);
            Assert.False(WalkthroughSystem.isPlaying());

            // Asking again for the same quest offers the free replay.
            ui.help();
            Assert.True(ui.hintsRewatchScreen.activeSelf);
            ui.hintsReplay();
            Assert.True(WalkthroughSystem.isPlaying());
            Assert.Equal(2, PlayerSave.current.coins);
            ui.walkthroughClose();
        }
        finally {
            File.Delete(file);
        }
    }

    // ---- Purchases ----

    [Fact]
    public void AnUnpaidPurchaseGrantsNothing()
    {
        ui.help();
        foreach (Action buy in new Action[] { ui.buyCoinsSmall, ui.buyAllLevels }) {
            buy();
            Assert.True(InGameUI.loading.activeSelf);
            EngineHost.Frame();
            Assert.False(InGameUI.loading.activeSelf);
            Assert.True(ui.hintsBuyScreen.activeSelf);
            Assert.False(ui.hintsScreen.activeSelf || ui.hintsWatchAllLevels.activeSelf);
            Assert.Equal(0, PlayerSave.current.coins);
            Assert.True(PlayerSave.current.showAds);
        }
    }

    [Fact]
    public void APaidPurchaseGrantsAndSwapsTheScreens()
    {
        AppStore.SetPaid(true);
        ui.help();
        ui.buyCoinsSmall();
        EngineHost.Frame();
        Assert.False(InGameUI.loading.activeSelf);
        Assert.Equal(5, PlayerSave.current.coins);
        Assert.Equal(5, saved().coins);
        Assert.False(ui.hintsBuyScreen.activeSelf);
        Assert.True(ui.hintsScreen.activeSelf);

        ui.buyCoinsBig();
        EngineHost.Frame();
        Assert.Equal(20, PlayerSave.current.coins);

        ui.buyAllLevels();
        EngineHost.Frame();
        Assert.False(PlayerSave.current.showAds);
        Assert.False(saved().showAds);
        Assert.True(ui.hintsWatchAllLevels.activeSelf);
    }

    [Fact]
    public void SyncPriceShowsTheLocalizedTextAndPrice()
    {
        ui.help();
        Text price = ui.hintsBuyScreen.transform.Find("uiPriceCoinsSmall").GetComponent<Text>();
        EngineHost.Frame();
        Assert.Equal(string.Empty, price.text ?? string.Empty);
        AppStore.SetPrice("coins_small", "1,99 €");
        EngineHost.Frame();
        Assert.Equal("5 coins\nfor hints (1,99 €)", price.text);
    }
}
