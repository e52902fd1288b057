/*
 * Loads every game sound from Resources into static fields once, and defines the Sound and
 * Soundtrack records that AudioPlayer plays. AudioLib.load must run before any field is read:
 * until then each field is null, and a second call does nothing. Each effect field is an array of
 * interchangeable clips, each with its own import volume, and AudioPlayer.play picks one at
 * random. A Sound wraps one such array with its source, loop, distance, volume and delay settings.
 * A Soundtrack wraps one single soundtrack clip with a volume factor.
 */
using UnityEngine;

/**
 * Audio library class, contais all the sounds of the game.
 * Each sounds contains an array of similar variations of a sound.
 */
public static class AudioLib
{
    /// <summary>
    /// Guards load so the Resources lookups and array allocations happen at most once; it is set
    /// only after every field is filled.
    /// </summary>
    private static bool loaded = false;

    /// <summary>
    /// Subfolder names under Audio in a Resources folder; effects use Sfx by default and
    /// soundtracks pass Soundtrack explicitly.
    /// </summary>
    private const string DIRECTORY_SFX = "Sfx";
    private const string DIRECTORY_SOUNDTRACK = "Soundtrack";

    // SFX //
    // Puzzle //
    public static LoadedAudioClip[] stoneSlide;
    public static LoadedAudioClip[] stoneCaseSlide;
    public static LoadedAudioClip[] hugeStoneSlide;
    public static LoadedAudioClip[] jarBreak;
    public static LoadedAudioClip[] stoneClickShort;
    public static LoadedAudioClip[] stoneClick;
    public static LoadedAudioClip[] stoneClickLong;
    public static LoadedAudioClip[] stoneDoor;
    public static LoadedAudioClip[] gateStoneInsert;
    public static LoadedAudioClip[] portalAmbience;
    public static LoadedAudioClip[] portalOpen;
    public static LoadedAudioClip[] stoneScrew;
    public static LoadedAudioClip[] stoneBlockWater;
    public static LoadedAudioClip[] putWoodenLadder;

    public static LoadedAudioClip[] stoneDrop;
    public static LoadedAudioClip[] stoneDrop2;
    public static LoadedAudioClip[] earthquake;
    public static LoadedAudioClip[] stonePillarCrash;
    public static LoadedAudioClip[] stonePillarsHitCrash;
    public static LoadedAudioClip[] stonePillarsHitCrash2;
    public static LoadedAudioClip[] stonePillarsCrashDelayed;

    public static LoadedAudioClip[] stickStoneInsert;

    public static LoadedAudioClip[] lightSignalShort;
    public static LoadedAudioClip[] lightSignalLong;

    public static LoadedAudioClip[] dropMetalBar;
    public static LoadedAudioClip[] putMetalPole;
    public static LoadedAudioClip[] putMetalPlank;
    public static LoadedAudioClip[] putMetalPart;

    public static LoadedAudioClip[] metalPartSlide;
    public static LoadedAudioClip[] lever;
    public static LoadedAudioClip[] hitStonesDrop;
    public static LoadedAudioClip[] smallStoneSwing;
    public static LoadedAudioClip[] smallStoneInsert;

    public static LoadedAudioClip[] ballPlacement;
    public static LoadedAudioClip[] putBall;
    public static LoadedAudioClip[] energy;
    public static LoadedAudioClip[] rocksSink;
    public static LoadedAudioClip[] stoneSmasherStamp;
    public static LoadedAudioClip[] stonePillarDrop;
    public static LoadedAudioClip[] windmillWhoosh;

    // Laser // 
    public static LoadedAudioClip[] laserLoop;
    public static LoadedAudioClip[] laserTurnOn;
    public static LoadedAudioClip[] laserTurnOff;
    public static LoadedAudioClip[] laserDetectOn;
    public static LoadedAudioClip[] laserDetectOff;
    public static LoadedAudioClip[] laserDetect;
    public static LoadedAudioClip[] laserSparkles; // On laser Hit

    // Steps //
    public static LoadedAudioClip[] sandWalk;
    public static LoadedAudioClip[] stoneWalk;
    public static LoadedAudioClip[] sandStoneWalk;

    public static LoadedAudioClip[] sandRun;
    public static LoadedAudioClip[] stoneRun;
    public static LoadedAudioClip[] sandStoneRun;

    // UI //
    public static LoadedAudioClip[] notePickup;
    public static LoadedAudioClip[] noteStore;

    public static LoadedAudioClip[] itemPickup;

    public static LoadedAudioClip[] itemSelect;
    public static LoadedAudioClip[] itemDeselect;

    public static LoadedAudioClip[] portalEnter;
    public static LoadedAudioClip[] portalEnterMenu;
    public static LoadedAudioClip[] buttonClick;
    public static LoadedAudioClip[] levelUnlock;

    // Soundtrack //
    public static LoadedAudioClip menuSoundtrack1;
    /// <summary>
    /// Soundtracks are single clips, not arrays; AudioPlayer.init wraps these three in Soundtrack
    /// objects and cycles through them instead of picking variants.
    /// </summary>
    public static LoadedAudioClip gameSoundtrack1;
    public static LoadedAudioClip gameSoundtrack2;
    public static LoadedAudioClip gameSoundtrack3;

    /// <summary>
    /// Fills every field by loading its clips from Resources. It must run before AudioPlayer.init,
    /// which reads the soundtrack fields. It must also run before any Sound is built from these
    /// arrays, since a Sound stores the array reference it is given and would otherwise store null.
    /// </summary>
    public static void load()
    {
        if(!loaded)
        {
            // SFX //
            // Puzzle //
            stoneSlide = new LoadedAudioClip[] { load("StoneSlide") };
            stoneCaseSlide = new LoadedAudioClip[] { load("StoneCaseSlide") };
            hugeStoneSlide = new LoadedAudioClip[] { load("HugeStoneSlide") };

            // The second argument is the import volume stored with each clip; AudioPlayer
            // multiplies it into the final volume, so 0.4 caps a jar break at 0.4 times the
            // Sound's maxVolume before random variation.
            jarBreak = new LoadedAudioClip[] { load("JarBreak1", 0.4f), load("JarBreak2", 0.4f) };

            // All four variants share one import volume, so the random choice changes which clip
            // plays but not its loudness.
            stoneClickShort = new LoadedAudioClip[] { load("StoneClickShort1", 0.6f), load("StoneClickShort2", 0.6f), load("StoneClickShort3", 0.6f), load("StoneClickShort4", 0.6f) };
            stoneClick = new LoadedAudioClip[] { load("StoneClick1", 0.5f), load("StoneClick2", 0.5f), load("StoneClick3", 0.5f), load("StoneClick4", 0.5f) };
            stoneClickLong = new LoadedAudioClip[] { load("StoneClickLong1", 0.8f), load("StoneClickLong2", 0.8f), load("StoneClickLong3", 0.8f), load("StoneClickLong4", 0.8f) };
            stoneDoor = new LoadedAudioClip[] { load("StoneDoor") };
            gateStoneInsert = new LoadedAudioClip[] { load("GateStoneInsert", 0.8f) };
            portalAmbience = new LoadedAudioClip[] { load("PortalAmbience") };
            portalOpen = new LoadedAudioClip[] { load("PortalOpen", 0.6f) };
            stoneScrew = new LoadedAudioClip[] { load("StoneScrew1", 0.8f), load("StoneScrew2", 0.8f) };
            stoneBlockWater = new LoadedAudioClip[] { load("StoneBlockWater") };
            putWoodenLadder = new LoadedAudioClip[] { load("PutWoodenLadder") };
            laserLoop = new LoadedAudioClip[] { load("LaserLoop") };

            stoneDrop = new LoadedAudioClip[] { load("StoneDrop") };
            stoneDrop2 = new LoadedAudioClip[] { load("StoneDrop2") };
            earthquake = new LoadedAudioClip[] { load("Earthquake") };
            stonePillarCrash = new LoadedAudioClip[] { load("StonePillarCrash") };
            stonePillarsHitCrash = new LoadedAudioClip[] { load("StonePillarsHitCrash") };
            stonePillarsHitCrash2 = new LoadedAudioClip[] { load("StonePillarsHitCrash2") };
            stonePillarsCrashDelayed = new LoadedAudioClip[] { load("StonePillarsCrashDelayed") };

            stickStoneInsert = new LoadedAudioClip[] { load("StickStoneInsert") };

            lightSignalShort = new LoadedAudioClip[] { load("LightSignalShort") };
            lightSignalLong = new LoadedAudioClip[] { load("LightSignalLong") };

            dropMetalBar = new LoadedAudioClip[] { load("DropMetalBar") };
            putMetalPole = new LoadedAudioClip[] { load("PutMetalPole") };
            putMetalPlank = new LoadedAudioClip[] { load("PutMetalPlank") };
            putMetalPart = new LoadedAudioClip[] { load("PutMetalPart") };

            metalPartSlide = new LoadedAudioClip[] { load("MetalPartSlide") };
            lever = new LoadedAudioClip[] { load("Lever") };
            hitStonesDrop = new LoadedAudioClip[] { load("HitStonesDrop") };
            smallStoneSwing = new LoadedAudioClip[] { load("SmallStoneSwing") };
            smallStoneInsert = new LoadedAudioClip[] { load("SmallStoneInsert") };

            ballPlacement = new LoadedAudioClip[] { load("BallPlacement") };
            putBall = new LoadedAudioClip[] { load("PutBall") };
            energy = new LoadedAudioClip[] { load("Energy") };
            // With no volume argument the import volume defaults to 1, so these three variants
            // play at the Sound's full maxVolume before the random reduction of up to 10%.
            rocksSink = new LoadedAudioClip[] { load("RocksSink1"), load("RocksSink2"), load("RocksSink3") };
            stoneSmasherStamp = new LoadedAudioClip[] { load("StoneSmasherStamp") };
            stonePillarDrop = new LoadedAudioClip[] { load("StonePillarDrop") };
            windmillWhoosh = new LoadedAudioClip[] { load("WindmillWhoosh") };

            // Laser //
            laserTurnOn = new LoadedAudioClip[] { load("LaserTurnOn") };
            laserTurnOff = new LoadedAudioClip[] { load("LaserTurnOff") };
            laserDetectOn = new LoadedAudioClip[] { load("LaserDetectOn") };
            laserDetectOff = new LoadedAudioClip[] { load("LaserDetectOff") };
            laserDetect = new LoadedAudioClip[] { load("LaserDetect") };
            laserSparkles = new LoadedAudioClip[] { load("LaserSparkles", 0.7f) };

            // Steps //
            sandWalk = new LoadedAudioClip[] { load("SandWalk", 0.15f) };
            // Footsteps load at 0.15, so with a Sound maxVolume of 1 each step plays at a volume
            // between 0.135 and 0.15.
            stoneWalk = new LoadedAudioClip[] { load("StoneWalk", 0.15f) };
            // Two differently named clips share one field, so a mixed-surface step plays either
            // one at random.
            sandStoneWalk = new LoadedAudioClip[] { load("SandStoneWalk", 0.15f), load("StoneSandWalk", 0.15f) };

            sandRun = new LoadedAudioClip[] { load("SandRun", 0.15f) };
            stoneRun = new LoadedAudioClip[] { load("StoneRun", 0.15f) };
            sandStoneRun = new LoadedAudioClip[] { load("SandStoneRun", 0.15f), load("StoneSandRun", 0.15f) };

            // UI //
            notePickup = new LoadedAudioClip[] { load("NotePickup") };
            noteStore = new LoadedAudioClip[] { load("NoteStore") };

            itemPickup = new LoadedAudioClip[] { load("ItemPickup1", 0.4f), load("ItemPickup2", 0.4f) };

            itemSelect = new LoadedAudioClip[] { load("ItemSelect", 0.3f) };
            itemDeselect = new LoadedAudioClip[] { load("ItemDeselect", 0.3f) };

            portalEnter = new LoadedAudioClip[] { load("PortalEnter") };
            portalEnterMenu = new LoadedAudioClip[] { load("PortalEnterMenu") };
            buttonClick = new LoadedAudioClip[] { load("ButtonClick", 0.5f) };
            levelUnlock = new LoadedAudioClip[] { load("LevelUnlock", 0.6f) };

            // Soundtrack //
            menuSoundtrack1 = load("SoundtrackInspirePiano", 1.0f, DIRECTORY_SOUNDTRACK);

            // The path built here is Audio/Soundtrack/SoundtrackAmbient; the 1.0 import volume is
            // later scaled by AudioPlayer's music modifier of 0.3.
            gameSoundtrack1 = load("SoundtrackAmbient", 1.0f, DIRECTORY_SOUNDTRACK);
            gameSoundtrack2 = load("SoundtrackInspiringAndGentleAmbient", 1.0f, DIRECTORY_SOUNDTRACK);
            gameSoundtrack3 = load("SoundtrackNatureAmbient", 1.0f, DIRECTORY_SOUNDTRACK);

            // Set last, so if anything throws partway through, the flag stays false and a later
            // call reloads everything.
            loaded = true;
        }
    }

    /// <summary>
    /// Builds the path with forward slashes, which Resources.Load takes on every platform, e.g.
    /// "Audio/Sfx/StoneSlide" for StoneSlide.
    /// </summary>
    private static LoadedAudioClip load(string name, float volume = 1f, string directory = DIRECTORY_SFX)
    {
        string fullPath = "Audio/" + directory + "/" + name;

        // Resources.Load returns null for a missing path, and the as cast gives null for an asset
        // that is not an AudioClip; in either case a null clip is stored here without an error.
        return new LoadedAudioClip { clip = Resources.Load(fullPath) as AudioClip, importVolume = volume };
    }
}

/**
 * Sound class related to Audio functions in the AudioPlayer class.
 */
public class Sound
{
    /// <summary>
    /// Defaults shared by the constructors. The -1 delays mean no delay, since AudioPlayer.play
    /// delays only when randomDelayStart is above zero.
    /// </summary>
    private const bool DEFAULT_LOOP = false;
    /// <summary>
    /// AudioPlayer.create3DSource uses these as the linear rolloff range: full volume within 50
    /// units and silent at 70.
    /// </summary>
    private const float DEFAULT_MIN_DISTANCE = 50f;
    private const float DEFAULT_MAX_DISTANCE = 70f;
    private const float DEFAULT_MAX_VOLUME = 1f;
    private const float DEFAULT_DELAY_START = -1;
    private const float DEFAULT_DELAY_END = -1;

    /// <summary>
    /// The variant array from AudioLib. AudioPlayer.play indexes it at random, so it must not be
    /// empty.
    /// </summary>
    public LoadedAudioClip[] loaded;
    /// <summary>
    /// No constructor sets this. AudioPlayer.create3DSource or play2D must assign it before
    /// AudioPlayer.play, which dereferences it.
    /// </summary>
    public AudioSource source;
    public bool loop;
    public float minDistance;
    public float maxDistance;
    public float maxVolume;
    /// <summary>
    /// When randomDelayStart is above zero, play draws a start delay in seconds between these two
    /// bounds.
    /// </summary>
    public float randomDelayStart;
    public float randomDelayEnd;
    /// <summary>
    /// Index of the variant chosen by the last AudioPlayer.play call, or -1 before the first call.
    /// </summary>
    public int clipIndex;

    public Sound (LoadedAudioClip[] loaded, bool loop = DEFAULT_LOOP, 
                  float minDistance = DEFAULT_MIN_DISTANCE, 
                  float maxDistance = DEFAULT_MAX_DISTANCE, float maxVolume = DEFAULT_MAX_VOLUME)
    {
        this.loaded = loaded;
        this.loop = loop;
        this.minDistance = minDistance;
        this.maxDistance = maxDistance;
        this.maxVolume = maxVolume;
        randomDelayStart = DEFAULT_DELAY_START;
        randomDelayEnd = DEFAULT_DELAY_END;
        clipIndex = -1;
    }

    /// <summary>
    /// A call with one float argument resolves here rather than to the first constructor, because a
    /// float does not convert to its bool loop parameter.
    /// </summary>
    public Sound(LoadedAudioClip[] loaded, float maxVolume)
    {
        this.loaded = loaded;
        loop = DEFAULT_LOOP;
        minDistance = DEFAULT_MIN_DISTANCE;
        maxDistance = DEFAULT_MAX_DISTANCE;
        this.maxVolume = maxVolume;
        randomDelayStart = DEFAULT_DELAY_START;
        randomDelayEnd = DEFAULT_DELAY_END;
        clipIndex = -1;
    }

    /// <summary>
    /// A call with two floats resolves here. play then waits a random time between them; for
    /// example, 0.5 and 2 give a delay anywhere from 0.5 to 2 seconds.
    /// </summary>
    public Sound(LoadedAudioClip[] loaded, float randomDelayStart, float randomDelayEnd)
    {
        this.loaded = loaded;
        loop = DEFAULT_LOOP;
        minDistance = DEFAULT_MIN_DISTANCE;
        maxDistance = DEFAULT_MAX_DISTANCE;
        maxVolume = DEFAULT_MAX_VOLUME;
        this.randomDelayStart = randomDelayStart;
        this.randomDelayEnd = randomDelayEnd;
        clipIndex = -1;
    }

    /// <summary>
    /// True only while an assigned source is playing. After play2D the source is a shared pool
    /// source, which a later play2D call can take over once it stops.
    /// </summary>
    public bool isPlaying()
    {
        return source != null && source.isPlaying;
    }
}

/**
 * Soundtrack class related to Audio functions in the AudioPlayer class.
 */
public class Soundtrack
{
    public LoadedAudioClip loaded;
    /// <summary>
    /// Multiplied with the clip's import volume and the 0.3 music modifier in
    /// AudioPlayer.getSoundtrackMaxVolume; the default of 1 with a clip loaded at 1.0 plays at 0.3.
    /// </summary>
    public float maxVolume;

    public Soundtrack (LoadedAudioClip loaded, float maxVolume = 1f) {
        this.loaded = loaded;
        this.maxVolume = maxVolume;
    }
}
