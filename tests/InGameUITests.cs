using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Store;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The in-game UI in level 5's scene: the menu and its settings, help, the hint walkthrough (in
/// every level's scene), purchases through the store stand-in. Buttons have no click in the stand-in, so a press is a
/// call of the InGameUI method the button is wired to.
/// </summary>
public class InGameUITests : IDisposable
{
    /// <summary>
    /// The canvas's InGameUI. It is fetched again after every Play.start, because each start builds
    /// a new scene.
    /// </summary>
    InGameUI ui;

    public InGameUITests()
    {
        Play.start(5);
        ui = SceneBuilder.canvas.GetComponent<InGameUI>();
    }

    /// <summary>
    /// Runs after every test, so a paid flag or price set on AppStore does not carry into the next
    /// test.
    /// </summary>
    public void Dispose() { AppStore.Reset(); }

    static void press(KeyCode key)
    {
        // The key is held for one frame and released for the next, so each call is one full press
        // and the next press starts from a released key.
        EngineHost.SetKey(key, true);
        EngineHost.Frame();
        EngineHost.SetKey(key, false);
        EngineHost.Frame();
    }

    static PlayerSave saved()
    {
        // Reads the file as written, so a test sees what was flushed and not only
        // PlayerSave.current.
        using (Stream s = File.OpenRead(Path.Combine(Application.persistentDataPath, "save.dat"))) {
            return (PlayerSave)new BinaryFormatter().Deserialize(s);
        }
    }

    static float volume(string name)
    {
        // The mixer comes from the AudioPlayer's output group. GetFloat is asserted because it
        // reports false when the name is not an exposed parameter.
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
        // The item camera comes back only after a short wait, not in the frame the menu closes.
        Play.wait(0.1f);
        Assert.True(itemCamera.activeSelf);

        // Escape opens no menu over a help screen.
        ui.help();
        press(KeyCode.Escape);
        Assert.False(ui.menuScreen.activeSelf);
        // With no coins, help opens the buy screen, and buyBack closes it again.
        ui.buyBack();

        ui.menu();
        Assert.True(ui.menuScreen.activeSelf);
        ui.menuMusic();
        Assert.False(PlayerSave.current.musicEnabled);
        Assert.False(saved().musicEnabled);
        Play.wait(0.1f);
        Assert.Equal("\uF026", ui.musicSetting.text);
        Assert.Equal("\uF028", ui.soundSetting.text);
        // Per these asserts, -144 is the level of a muted group and 0 the level of an enabled one.
        Assert.Equal(-144f, volume("MusicVolume"));
        Assert.Equal(0f, volume("SfxVolume"));
        // Sound goes off and music comes back on, so the labels and mixer levels swap from the
        // previous check.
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

        // With coins, help opens the hint screen instead of the buy screen. The coin label is only
        // updated on the next frame.
        PlayerSave.current.coins = 2;
        ui.help();
        Assert.True(ui.hintsScreen.activeSelf);
        EngineHost.Frame();
        Assert.Equal("Coins: 2", ui.coinCount.text);
        ui.hintsBack();

        // With ads off, help shows the all-levels screen instead of the hint screen.
        PlayerSave.current.showAds = false;
        ui.help();
        Assert.True(ui.hintsWatchAllLevels.activeSelf);
        Assert.False(ui.hintsScreen.activeSelf);
        ui.hintsAllLevelsBack();
        Assert.False(ui.hintsWatchAllLevels.activeSelf);
    }

    [Fact]
    public void WatchingAHintReplaysTheShippedWalkthroughInEveryLevel()
    {
        foreach (int level in new[] { 5, 8, 9, 10, 11, 12, 13, 14, 15, 17 }) {
            Play.start(level);
            ui = SceneBuilder.canvas.GetComponent<InGameUI>();
            // Every open quest in each level must ship a compressed walkthrough resource.
            Assert.All(LevelBase.openQuests, q => Assert.NotNull(Resources.Load("Walkthroughs/Level" + level + "_" + q + "_Compressed")));
            // Setting and flushing 3 coins first means the saved 2 shows that one coin was spent
            // and written to disk.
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

            // Playback and the clone are checked after 3 s of play, not at once.
            Play.wait(3f);
            Assert.True(WalkthroughSystem.isPlaying());
            Assert.NotNull(GameObject.Find("WalkthroughClone"));
            Assert.DoesNotContain(EngineHost.Log, l => l.Contains("Exception"));

            ui.walkthroughClose();
            Assert.True(SceneBuilder.level.activeSelf);
            Assert.Null(GameObject.Find("WalkthroughClone"));
            Assert.True(ui.gameplayScreen.activeSelf);
            Assert.False(WalkthroughSystem.isPlaying());
        }

        // Asking again for the same quest offers the free replay.
        ui.help();
        Assert.True(ui.hintsRewatchScreen.activeSelf);
        ui.hintsReplay();
        Assert.True(WalkthroughSystem.isPlaying());
        Assert.Equal(2, PlayerSave.current.coins);
        ui.walkthroughClose();

        // A quest with no walkthrough replays nothing: not the one watched before.
        LevelBase.openQuests.Insert(0, "NoWalkthrough");
        ui.help();
        ui.hintsWatchHint();
        Play.wait(1f);
        Assert.False(WalkthroughSystem.isPlaying());
        Assert.True(SceneBuilder.level.activeSelf);
        ui.walkthroughClose();
    }

    // ---- Purchases ----

    [Fact]
    public void AnUnpaidPurchaseGrantsNothing()
    {
        ui.help();
        // Without SetPaid, each purchase shows the loading screen for one frame, then ends with
        // nothing granted and the buy screen still open.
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
        // With the store set to pay, the small pack brings coins from 0 to 5.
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
        // 5 + 15 = 20, so the big pack adds 15.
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
        // Before the store reports a price, the label is empty or null. After SetPrice, the next
        // frame fills in the localized text with the price.
        Assert.Equal(string.Empty, price.text ?? string.Empty);
        AppStore.SetPrice("coins_small", "1,99 €");
        EngineHost.Frame();
        Assert.Equal("5 coins\nfor hints (1,99 €)", price.text);
    }
}
