/*
 * Plays sound effects through a pool of ten 2D sources or through per-object 3D sources, and
 * cycles a list of soundtracks on two music sources that crossfade. init must be called once,
 * after AudioLib.load, to build the pool, the soundtrack lists and the mixer routing. update must
 * then be called each frame: it applies the mute settings and drives both the end-of-track advance
 * and the crossfade. All state is static; the music state goes from STOPPED to PLAYING, to
 * IN_TRANSITION when a track nears its end or playSoundtracks is called, and back to PLAYING when
 * the fade ends.
 */
using UnityEngine;
using UnityEngine.Audio;

/**
 * This script provides functions for loading and playing sound effects
 * and ambient sounds.
 **/
public class AudioPlayer
{
    private static bool initialized = false;

    private const string GROUP_SFX = "Sfx";
    private const string GROUP_MUSIC = "Music";
    
    /// <summary>
    /// Music plays at 30% of a soundtrack's computed level; the effect and overall modifiers
    /// multiply in at 1.
    /// </summary>
    private const float MUSIC_VOL_MOD = 0.3f;
    private const float SFX_VOL_MOD = 1f;
    private const float VOL_MOD = 1f;
    private const float VOLUME_VARIATION_PERCENTAGE = 0.1f;
    /// <summary>
    /// Length of the automatic fade, and also how many seconds before a track's end update starts
    /// it.
    /// </summary>
    private const float DEFAULT_CROSSFADE_TIME = 10f; // In seconds

    private static AudioMixer masterMixer; 
    /// <summary>
    /// Fixed pool used by play2D; a 2D sound is skipped when all ten are playing.
    /// </summary>
    private static AudioSource[] sources2D;

    // Soundtrack state //
    private enum SoundtrackState { STOPPED, PLAYING, IN_TRANSITION }
    private static SoundtrackState soundtrackState;
    private static Soundtrack[] soundtracks; // Current soundtracks
    public static Soundtrack[] menuSoundtracks;
    public static Soundtrack[] gameSoundtracks;
    private static int activeSoundtrack;
    /// <summary>
    /// The two music sources swap roles when a crossfade finishes: the one fading in becomes
    /// active, and the old one is stopped for reuse.
    /// </summary>
    private static AudioSource activeSoundtrackSource;
    private static AudioSource nextSoundtrackSource;
    private static float crossfadeTime;  
    private static float transitionStart;

    /*** PUBLIC FUNCTIONS ***/
    public static void init()
    {
        if(!initialized)
        {
            GameObject go = new GameObject();
            go.name = "AudioPlayer";
            Object.DontDestroyOnLoad(go);

            // Create master mixer
            masterMixer = Resources.Load("Audio/Master") as AudioMixer;

            // Create audio source array
            sources2D = new AudioSource[10];

            for(int i = 0; i < sources2D.Length; i++)
            { 
                sources2D[i] = go.AddComponent<AudioSource>();
                sources2D[i].playOnAwake = false;
                sources2D[i].spatialBlend = 0.0f;
                assignSourceToGroup(sources2D[i], GROUP_SFX);
            }

            // These read AudioLib's soundtrack fields, so they hold loaded clips only if
            // AudioLib.load has already run.
            menuSoundtracks = new Soundtrack[] { new Soundtrack(AudioLib.menuSoundtrack1, 1f) };
            gameSoundtracks = new Soundtrack[] { new Soundtrack(AudioLib.gameSoundtrack1, 1f), new Soundtrack(AudioLib.gameSoundtrack2, 1f), new Soundtrack(AudioLib.gameSoundtrack3, 1f) };

            activeSoundtrackSource = go.AddComponent<AudioSource>();
            activeSoundtrackSource.playOnAwake = false;
            activeSoundtrackSource.spatialBlend = 0.0f;
            assignSourceToGroup(activeSoundtrackSource, GROUP_MUSIC);

            nextSoundtrackSource = go.AddComponent<AudioSource>();
            nextSoundtrackSource.playOnAwake = false;
            nextSoundtrackSource.spatialBlend = 0.0f;
            assignSourceToGroup(nextSoundtrackSource, GROUP_MUSIC);

            soundtrackState = SoundtrackState.STOPPED;

            initialized = true;
        }
    }

    // Manages cross fading from one soundtrack to another
    public static void update()
    {
        // Update sound
        if (PlayerSave.current != null)
        {
            // 0 dB leaves a group at its level and -144 dB mutes it. Both are set on every call,
            // so a settings change takes effect on the next update.
            masterMixer.SetFloat("MusicVolume", PlayerSave.current.musicEnabled ? 0 : -144);
            masterMixer.SetFloat("SfxVolume", PlayerSave.current.soundEnabled ? 0 : -144);
        }

        // Only non-looping tracks advance. A crossfade starts once fewer than 10 seconds remain,
        // for example at 170.5 s of a 180 s clip.
        if(soundtrackState == SoundtrackState.PLAYING && !activeSoundtrackSource.loop)
        {
            // Check if the song is about to end
            if(activeSoundtrackSource.clip.length - activeSoundtrackSource.time < DEFAULT_CROSSFADE_TIME)
            {
                // Next song
                activeSoundtrack++;
                // Wraps around: with three game soundtracks, index 2 advances to 3 and is reset to
                // 0.
                if(activeSoundtrack >= soundtracks.Length)
                {
                    activeSoundtrack = 0;
                }

                // Crossfade to the next song
                transitionToSoundtrack(soundtracks[activeSoundtrack], DEFAULT_CROSSFADE_TIME);
                transitionStart = Time.time;
            }
        }
        else if(soundtrackState == SoundtrackState.IN_TRANSITION)
        {
            // Looks the soundtracks up by clip, because the sources' clips are the only record of
            // which tracks are playing.
            Soundtrack activeSoundtrack = getSoundtrackWithClip(activeSoundtrackSource.clip);
            Soundtrack nextSoundtrack = getSoundtrackWithClip(nextSoundtrackSource.clip);

            float activeMaxVol = getSoundtrackMaxVolume(activeSoundtrack);
            float nextMaxVol = getSoundtrackMaxVolume(nextSoundtrack);
            // Fraction of the fade that has elapsed. Mathf.Lerp clamps it to 0..1, so running past
            // crossfadeTime holds the end volumes.
            float progress = (Time.time - transitionStart) / crossfadeTime;

            activeSoundtrackSource.volume = Mathf.Lerp(activeMaxVol, 0.0f, progress);
            nextSoundtrackSource.volume = Mathf.Lerp(0.0f, nextMaxVol, progress);

            // Transition is finished
            if (activeSoundtrackSource.volume < 0.15f * activeMaxVol)
            {
                // Reached once the old track drops below 15% of its maximum, which is at 85%
                // progress, for example 8.5 s into a 10 s fade. The sources then swap, and the new
                // track jumps from 85% to full volume.
                AudioSource temp = activeSoundtrackSource;

                activeSoundtrackSource = nextSoundtrackSource;
                nextSoundtrackSource = temp;

                nextSoundtrackSource.Stop();
                nextSoundtrackSource.volume = 0;

                activeSoundtrackSource.volume = nextMaxVol;

                soundtrackState = SoundtrackState.PLAYING;
            }
        }
    }

    // Play a sound effect
    public static void play(Sound sound)
    {
        if(sound == null)
        {
            return;
        }

        // The int Random.Range excludes its upper bound, so any index from 0 to Length-1 can be
        // picked; an empty array yields 0, which is out of range.
        int clipIndex = Random.Range(0, sound.loaded.Length);
        sound.source.clip = sound.loaded[clipIndex].clip;
        sound.source.loop = sound.loop;
        sound.clipIndex = clipIndex;
        
        float maxVolume = getSoundMaxVolume(sound, clipIndex);
        // For example, a stoneClickShort variant with import volume 0.6 and Sound maxVolume 1
        // plays at a volume between 0.54 and 0.6.
        float minVolume = maxVolume - maxVolume * VOLUME_VARIATION_PERCENTAGE;
        sound.source.volume = Random.Range(minVolume, maxVolume);

        // Clip and volume are set even when the source is disabled or its object is inactive, but
        // nothing plays then.
        if (sound.source.enabled && sound.source.gameObject.activeInHierarchy)
        {
            // The default delays of -1 skip this branch; otherwise the float Random.Range picks a
            // delay between both bounds, inclusive.
            if (sound.randomDelayStart > 0)
            {
                sound.source.PlayDelayed(Random.Range(sound.randomDelayStart, sound.randomDelayEnd));
            }
            else
            {
                sound.source.Play();
            }
        }
    }

    public static void play2D(Sound sound)
    {
        // Reassigns the Sound's source on every call.
        sound.source = getFree2DSource();
        if (sound.source == null)
        {
            return;
        }
        play(sound);
    }

    public static void playSoundtracks(Soundtrack[] soundtracks)
    {
        AudioPlayer.soundtracks = soundtracks;
        activeSoundtrack = Random.Range(0, soundtracks.Length);

        if(soundtrackState == SoundtrackState.STOPPED)
        {
            activeSoundtrackSource.clip = soundtracks[activeSoundtrack].loaded.clip;
            activeSoundtrackSource.volume = getSoundtrackMaxVolume(soundtracks[activeSoundtrack]);
            activeSoundtrackSource.time = 0;

            activeSoundtrackSource.Play();
            soundtrackState = SoundtrackState.PLAYING;
        }
        else if(soundtrackState == SoundtrackState.PLAYING)
        {
            // Crossfade to the next
            transitionToSoundtrack(soundtracks[activeSoundtrack], 3.0f);
            transitionStart = Time.time;
        }
        else if (soundtrackState == SoundtrackState.IN_TRANSITION)
        {
            // Cut the current and crossfade to the next
            transitionToSoundtrack(soundtracks[activeSoundtrack], 3.0f);
            // Loading a new clip on nextSoundtrackSource cuts the track that was fading in.
            // Resetting transitionStart restarts progress at 0, so on the next update the active
            // track's volume returns to its maximum.
            transitionStart = Time.time;
        }
    }

    // Start transitioning to a new soundtrack
    private static void transitionToSoundtrack(Soundtrack soundtrack, float crossfadeTime)
    {
        // Each caller sets transitionStart right after this call, since update measures fade
        // progress from it.
        nextSoundtrackSource.clip = soundtrack.loaded.clip;
        nextSoundtrackSource.volume = 0;
        nextSoundtrackSource.time = 0;
        nextSoundtrackSource.Play();
        AudioPlayer.crossfadeTime = crossfadeTime;

        soundtrackState = SoundtrackState.IN_TRANSITION;
    }

    public static void stopSoundtrack()
    {
        activeSoundtrackSource.Stop();
        nextSoundtrackSource.Stop();
        soundtrackState = SoundtrackState.STOPPED;
    }

    public static AudioSource getFree2DSource()
    {
        for (int i = 0; i < sources2D.Length; i++)
        {
            // Returns the first idle source in pool order, or null when all are playing.
            if (!sources2D[i].isPlaying) { return sources2D[i]; }
        }

        return null;
    }

    public static void create3DSource(Sound sound, GameObject go)
    {
        // Adds a new component on each call, so repeated calls for one object stack sources on it.
        AudioSource newSource = go.AddComponent<AudioSource>();
        newSource.playOnAwake = false;
        newSource.minDistance = sound.minDistance;
        newSource.maxDistance = sound.maxDistance;
        // Fully 3D with linear rolloff: full volume within minDistance and silent at maxDistance;
        // Doppler is off.
        newSource.spatialBlend = 1;
        newSource.dopplerLevel = 0; // Wonky anyway
        newSource.rolloffMode = AudioRolloffMode.Linear;

        assignSourceToGroup(newSource, GROUP_SFX);

        sound.source = newSource;
    }

    /// <summary>
    /// Matches by clip reference, checking the menu list first. An unmatched clip, null included,
    /// falls back to the first game soundtrack, so update always gets a volume.
    /// </summary>
    private static Soundtrack getSoundtrackWithClip(AudioClip clip)
    {
        for(int i = 0; i < menuSoundtracks.Length; i++)
        {
            if(menuSoundtracks[i].loaded.clip == clip)
            {
                return menuSoundtracks[i];
            }
        }

        for (int i = 0; i < gameSoundtracks.Length; i++)
        {
            if (gameSoundtracks[i].loaded.clip == clip)
            {
                return gameSoundtracks[i];
            }
        }

        // Return a default soundtrack
        return gameSoundtracks[0];
    }

    public static float getSoundtrackMaxVolume(Soundtrack soundtrack)
    {
        // For example, import volume 1.0 and maxVolume 1 give 1 × 1 × 0.3 × 1 = 0.3.
        float maxVolume = soundtrack.loaded.importVolume * soundtrack.maxVolume * MUSIC_VOL_MOD * VOL_MOD;
        return maxVolume;
    }

    public static float getSoundMaxVolume(Sound sound, int clipIndex)
    {
        float maxVolume = sound.loaded[clipIndex].importVolume * sound.maxVolume * SFX_VOL_MOD * VOL_MOD;
        return maxVolume;
    }

    private static void assignSourceToGroup(AudioSource source, string group = GROUP_SFX)
    {
        // The first group whose path matches is used, so the group name must exist in the Master
        // mixer; otherwise indexing the empty result throws.
        AudioMixerGroup mixerGroup = masterMixer.FindMatchingGroups(group)[0];
        source.outputAudioMixerGroup = mixerGroup;
    }
}
