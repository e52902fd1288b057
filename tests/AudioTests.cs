/*
 * Tests the game's audio (AudioLib, AudioPlayer, Sound) by resetting the engine and save, then
 * driving time with EngineHost.Frame, EngineHost.Run or Play.wait and checking the AudioSource
 * state that results. Each test calls start or Play.start first. The AudioPlayer object survives
 * resets, so start stops whatever an earlier test left playing on it. Soundtrack fades and mixer
 * volumes that rely on AudioPlayer.update move only in tests that add an AudioUpdater object,
 * which runs that update once a frame. The music and playingMusic helpers pick the AudioPlayer's
 * sources routed to the Music mixer group, which keeps the pooled Sfx sources out of soundtrack
 * checks.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class AudioTests
{
    /// <summary>Calls AudioPlayer.update from the frame loop, as CameraControls.Update does.</summary>
    private class AudioUpdater : MonoBehaviour
    {
        void Update() { AudioPlayer.update(); }
    }

    /// <summary>
    /// A fresh engine and save, and the game's audio start. The AudioPlayer object outlives the
    /// reset (DontDestroyOnLoad), so what earlier tests left playing on it is stopped.
    /// </summary>
    private static void start(int seed = 1)
    {
        SceneBuilder.reset();
        // Seeding the engine's random generator makes clip variations, volume jitter and the first
        // soundtrack repeatable for a given seed. The soundtrack test passes seeds 1 to 8 to get
        // different first tracks.
        Random.InitState(seed);
        AudioLib.load();
        AudioPlayer.init();
        AudioPlayer.stopSoundtrack();
        foreach (AudioSource source in GameObject.Find("AudioPlayer").GetComponents<AudioSource>())
        {
            source.Stop();
        }
    }

    private static AudioSource[] music()
    {
        // Sources are told apart only by their mixer group's name, so a test counts only the
        // soundtrack sources and not the 2D effect pool.
        return GameObject.Find("AudioPlayer").GetComponents<AudioSource>().Where(s => s.outputAudioMixerGroup.name == "Music").ToArray();
    }

    private static AudioSource playingMusic(AudioClip clip)
    {
        // Gives null when no music source is playing the clip, which the tests use to prove a
        // track has stopped. It throws if two playing sources hold the same clip.
        return music().SingleOrDefault(s => s.isPlaying && s.clip == clip);
    }

    [Fact]
    public void ResourcesHoldEveryClipLongSoundtracksAndTheMixer()
    {
        start();
        foreach (FieldInfo field in typeof(AudioLib).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            // Expects every public static field of AudioLib to be a LoadedAudioClip or an array of
            // them: an array is checked element by element, and anything else is cast to a single
            // clip.
            LoadedAudioClip[] clips = field.GetValue(null) as LoadedAudioClip[] ?? new[] { (LoadedAudioClip)field.GetValue(null) };
            Assert.All(clips, c => Assert.True(c.clip != null, field.Name));
        }
        // Soundtracks must be longer than 10 s because the cross-fade starts 10 s before a track
        // ends.
        Assert.All(AudioPlayer.gameSoundtracks.Concat(AudioPlayer.menuSoundtracks), s => Assert.True(s.loaded.clip.length > 10f));

        AudioMixer mixer = Resources.Load("Audio/Master") as AudioMixer;
        Assert.Single(mixer.FindMatchingGroups("Sfx"));
        Assert.Single(mixer.FindMatchingGroups("Music"));
        // SetFloat must accept both volume names, because AudioPlayer mutes a channel through
        // them.
        Assert.True(mixer.SetFloat("MusicVolume", 0) && mixer.SetFloat("SfxVolume", 0));
    }

    [Fact]
    public void SettingsMuteTheMixerGroups()
    {
        start();
        new GameObject("updater").AddComponent<AudioUpdater>();
        // Reaching the mixer through a music source's group gives the instance AudioPlayer routes
        // to. Resources caches each loaded path, so it is also the object that
        // Load("Audio/Master") returns.
        AudioMixer mixer = music()[0].outputAudioMixerGroup.audioMixer;
        PlayerSave.current.musicEnabled = false;
        // One frame lets AudioUpdater run AudioPlayer.update, which reads the save's flags and
        // writes the exposed volumes.
        EngineHost.Frame();
        mixer.GetFloat("MusicVolume", out float musicVolume);
        mixer.GetFloat("SfxVolume", out float sfxVolume);
        // A disabled channel reads -144 and an enabled one reads 0, and each flag acts only on its
        // own parameter.
        Assert.Equal((-144f, 0f), (musicVolume, sfxVolume));
        (PlayerSave.current.musicEnabled, PlayerSave.current.soundEnabled) = (true, false);
        EngineHost.Frame();
        mixer.GetFloat("MusicVolume", out musicVolume);
        mixer.GetFloat("SfxVolume", out sfxVolume);
        Assert.Equal((0f, -144f), (musicVolume, sfxVolume));
    }

    [Fact]
    public void Play2DTakesAFreePooledSourceAtAVariationAndNinetyToHundredPercentVolume()
    {
        start();
        // The asserts bound the volume to 0.4 × 0.5 × 0.9 up to 0.4 × 0.5, that is 0.18 to 0.2:
        // the base level of 0.4, scaled by the 0.5 given here, is cut by a random factor between
        // 0.9 and 1.
        Sound sound = new Sound(AudioLib.jarBreak, 0.5f);
        bool[] picked = new bool[2];
        for (int i = 0; i < 20; i++)
        {
            AudioPlayer.play2D(sound);
            Assert.True(sound.source.isPlaying);
            Assert.Same(AudioLib.jarBreak[sound.clipIndex].clip, sound.source.clip);
            Assert.Equal("Sfx", sound.source.outputAudioMixerGroup.name);
            Assert.Equal(0f, sound.source.spatialBlend);
            Assert.InRange(sound.source.volume, 0.4f * 0.5f * 0.9f, 0.4f * 0.5f);
            picked[sound.clipIndex] = true;
            EngineHost.Run(0.5f);
        }
        // With seed 1 and twenty plays, both of jarBreak's first two variations must come up at
        // least once.
        Assert.True(picked[0] && picked[1]);
    }

    [Fact]
    public void ThePoolOfTenRunsOutWhileAllPlayAndFreesWhenOneEnds()
    {
        start();
        // Eleven sounds share one clip, one more than the ten pooled 2D sources.
        Sound[] sounds = Enumerable.Range(0, 11).Select(i => new Sound(AudioLib.stoneSlide)).ToArray();
        for (int i = 0; i < 10; i++)
        {
            AudioPlayer.play2D(sounds[i]);
        }
        Assert.Equal(10, sounds.Take(10).Select(s => s.source).Distinct().Count());
        Assert.All(sounds.Take(10), s => Assert.True(s.isPlaying()));

        Assert.Null(AudioPlayer.getFree2DSource());
        AudioPlayer.play2D(sounds[10]);
        // When the pool is empty, play2D leaves the sound without a source rather than taking one
        // from a sound that is still playing.
        Assert.Null(sounds[10].source);
        Assert.False(sounds[10].isPlaying());

        // Waiting the clip's length plus 0.05 s lets the first ten plays end, which frees their
        // sources for the eleventh.
        EngineHost.Run(AudioLib.stoneSlide[0].clip.length + 0.05f);
        AudioPlayer.play2D(sounds[10]);
        Assert.True(sounds[10].isPlaying());
    }

    [Fact]
    public void Create3DSourcePlaysOnTheElementWithItsDistancesAndLinearRolloff()
    {
        start();
        GameObject element = new GameObject("element");
        Sound sound = new Sound(AudioLib.stoneDoor, true, 5f, 20f, 0.8f);
        AudioPlayer.create3DSource(sound, element);
        AudioSource source = element.GetComponent<AudioSource>();
        Assert.Same(source, sound.source);
        // The constructor's 5 and 20 become the minimum and maximum distances. Spatial blend 1
        // makes the source fully 3D, and the Doppler effect is turned off.
        Assert.Equal((5f, 20f, 1f, 0f, AudioRolloffMode.Linear, "Sfx"), (source.minDistance, source.maxDistance, source.spatialBlend, source.dopplerLevel, source.rolloffMode, source.outputAudioMixerGroup.name));

        AudioPlayer.play(sound);
        Assert.True(source.isPlaying && source.loop);
        // Volume 0.8 with the 0.9 to 1 jitter gives 0.72 to 0.8.
        Assert.InRange(source.volume, 0.72f, 0.8f);
        EngineHost.Run(2f);
        Assert.True(source.isPlaying);

        // On an inactive element the clip and volume are set but nothing plays.
        source.Stop();
        element.SetActive(false);
        // Clearing the clip shows that play assigns it again even on an inactive element.
        source.clip = null;
        AudioPlayer.play(sound);
        Assert.NotNull(source.clip);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void ADelayedSoundStartsWithinItsDelayRange()
    {
        start();
        // The two numbers give a start delay of 0.5 to 1 s. The sound counts as playing at once,
        // but its time does not move until the delay has passed.
        Sound sound = new Sound(new[] { AudioLib.gameSoundtrack1 }, 0.5f, 1f);
        AudioPlayer.play2D(sound);
        Assert.True(sound.isPlaying());
        EngineHost.Run(0.45f);
        // After 0.45 s, which is short of the earliest start at 0.5 s, the clip position is still
        // 0. After 1.05 s in all, which is past the 1 s maximum, it has moved on.
        Assert.Equal(0f, sound.source.time);
        EngineHost.Run(0.6f);
        Assert.True(sound.source.time > 0f);
    }

    [Fact]
    public void SoundtracksStartAtARandomTrackAndCrossFadeTenSecondsBeforeTheEnd()
    {
        var first = Enumerable.Range(1, 8).Select(seed =>
        {
            start(seed);
            AudioPlayer.playSoundtracks(AudioPlayer.gameSoundtracks);
            return music().Single(s => s.isPlaying).clip;
        }).ToList();
        AudioClip[] tracks = { AudioLib.gameSoundtrack1.clip, AudioLib.gameSoundtrack2.clip, AudioLib.gameSoundtrack3.clip };
        Assert.True(first.Distinct().Count() > 1);

        new GameObject("updater").AddComponent<AudioUpdater>();
        // The last seed's track is still the one playing, because no reset follows it.
        AudioClip current = first.Last();
        // The next track is the following index, wrapping around: for example, track 3 at index 2
        // gives (2 + 1) % 3 = 0, which is track 1.
        AudioClip next = tracks[(System.Array.IndexOf(tracks, current) + 1) % 3];
        float length = current.length;
        AudioSource active = playingMusic(current);
        Assert.Equal(0.3f, active.volume, 4);

        // At 0.1 s before the fade point only one music source plays. At 0.1 s after it, the next
        // track has started below 0.01.
        EngineHost.Run(length - 10f - 0.1f);
        Assert.Single(music(), s => s.isPlaying);

        EngineHost.Run(0.2f);
        AudioSource incoming = playingMusic(next);
        Assert.NotNull(incoming);
        Assert.True(incoming.volume < 0.01f);

        EngineHost.Run(5f);
        // At 5.1 s into the fade, both tracks sit near 0.15, half of the full 0.3.
        Assert.InRange(active.volume, 0.14f, 0.16f);
        Assert.InRange(incoming.volume, 0.14f, 0.16f);

        // Done when the outgoing track is below 15% of its level: it stops and the incoming one is at
        // full level (and, 8.5 s into a 12 s placeholder, at once starts its own fade).
        EngineHost.Run(3.6f);
        Assert.Null(playingMusic(current));
        Assert.InRange(incoming.volume, 0.29f, 0.3f);
    }

    [Fact]
    public void PlayingOtherSoundtracksCrossFadesOverThreeSecondsAndStopEndsBoth()
    {
        start();
        new GameObject("updater").AddComponent<AudioUpdater>();
        AudioPlayer.playSoundtracks(AudioPlayer.gameSoundtracks);
        AudioSource game = music().Single(s => s.isPlaying);
        AudioClip gameClip = game.clip;
        EngineHost.Run(1f);

        // Switching playlists cross-fades over about 3 s. At 1.5 s both tracks are near half
        // level, and at 2.7 s the game track has stopped while the menu track is at full level.
        AudioPlayer.playSoundtracks(AudioPlayer.menuSoundtracks);
        AudioSource menu = playingMusic(AudioLib.menuSoundtrack1.clip);
        EngineHost.Run(1.5f);
        Assert.InRange(game.volume, 0.14f, 0.16f);
        Assert.InRange(menu.volume, 0.14f, 0.16f);
        EngineHost.Run(1.2f);
        Assert.Null(playingMusic(gameClip));
        Assert.InRange(menu.volume, 0.29f, 0.3f);

        AudioPlayer.stopSoundtrack();
        // A second after stopSoundtrack, no music source is playing.
        EngineHost.Run(1f);
        Assert.DoesNotContain(music(), s => s.isPlaying);

        // Stopped, the next playlist starts at once at full level instead of cross-fading.
        AudioPlayer.playSoundtracks(AudioPlayer.menuSoundtracks);
        Assert.Equal(0.3f, playingMusic(AudioLib.menuSoundtrack1.clip).volume, 4);
    }

    static float cameraToMain()
    {
        // The distance from the main camera to the camMain reference of level 5.
        return (SceneBuilder.mainCamera.transform.position - LevelBase5.camMain.gameObject.transform.position).magnitude;
    }

    [Fact]
    public void TheMovementSoundPlaysWhileTheCameraWalksToItsViewAndFadesOutOnArrival()
    {
        // Every camera reference stands at one pose, so the opening walk (30 units onto camMain,
        // the pair null-camMain) is the one move that travels; Play.start would wait it out.
        SceneBuilder.reset();
        EngineHost.EchoLog = false;
        SceneBuilder.load(5);
        EngineHost.Frame();
        Sound walk = LevelBase.movementSounds[0].sound;
        Play.wait(0.05f);
        float max = AudioPlayer.getSoundMaxVolume(walk, walk.clipIndex);
        // While the camera is more than 5 units from its view, the walk sound plays at its full
        // computed level every frame.
        while (cameraToMain() > 5f) {
            Assert.True(walk.source.isPlaying);
            Assert.Equal(max, walk.source.volume, 4);
            EngineHost.Frame();
        }
        Play.wait(0.15f);
        // At 0.15 s after arrival the walk sound is partly faded, and at 0.3 s it is silent and
        // stopped.
        Assert.InRange(walk.source.volume, 0.01f, max - 0.01f);
        Play.wait(0.15f);
        Assert.Equal(0f, walk.source.volume);
        Assert.False(walk.source.isPlaying);
    }

    [Fact]
    public void ASlideSoundFadesInWhileTheDraggedElementMovesAndOutWhenItStops()
    {
        Play.start(5);
        Element lever = LevelBase5.leverFive;
        Sound slide = lever.soundSlide;
        Assert.Equal(0f, slide.source.volume);
        Assert.False(slide.source.isPlaying);

        // Dragging the lever 15 units down must move it past 0.1 so that the slide sound starts.
        Play.drag(lever, new Vector2(0f, -15f));
        Assert.True(lever.current > 0.1f);
        float max = AudioPlayer.getSoundMaxVolume(slide, slide.clipIndex);
        Assert.True(slide.source.isPlaying);
        // Right after the drag the slide sound is at 80 to 100 % of its maximum. At 0.3 s it has
        // dropped to 20 to 80 %, and by 0.7 s it is silent.
        Assert.InRange(slide.source.volume, 0.8f * max, max);
        Play.wait(0.3f);
        Assert.InRange(slide.source.volume, 0.2f * max, 0.8f * max);
        Play.wait(0.4f);
        Assert.Equal(0f, slide.source.volume);
    }

    [Fact]
    public void AOneShotAfterACameraMoveKeepsItsVolumeAndNoWalkStarts()
    {
        Play.start(5);
        Sound walk = LevelBase.movementSounds[0].sound;
        Sound pickup = new Sound(AudioLib.notePickup);
        AudioPlayer.play2D(pickup);
        float volume = pickup.source.volume;
        Play.wait(0.1f);
        // A one-shot keeps its volume after 0.1 s, unlike the movement sounds, which fade.
        Assert.Equal(volume, pickup.source.volume);
        Play.wait(1f);
        Assert.False(walk.isPlaying());
    }

    [Fact]
    public void ASecondLevelInOneRunCrossFadesToItsSoundtrack()
    {
        Play.start(5);
        Play.wait(20f);
        Play.start(8);
        for (int i = 0; i < 10; i++) {
            Play.wait(1f);
            // Over ten seconds after level 8 starts, some music source stays above 0.1 (a third of
            // full level), so the change of soundtrack never drops to silence.
            Assert.Contains(music(), s => s.isPlaying && s.volume > 0.1f);
        }
    }
}
