/*
 * Replays a recorded walkthrough. A compressed recording is deserialized, and each frame a hidden
 * clone of the level, the camera, the inventory UI and a finger pointer are posed at the replay
 * time. init must run first to store the live level container, the hidden clone and the clone's
 * LevelObjectId components. loadWalkthrough then fills the static recording, play swaps the live
 * level for the clone and starts the clock, and update samples every track at the looped time. All
 * state is static, so only one walkthrough is loaded or playing at a time; stop restores the live
 * level.
 */
using UnityEngine;
using System.IO;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public struct ObjectFrame
{
    public Vector3 position;

    public Quaternion rotation;

    public Vector3 scale;
}

public enum RepeatMode { Clamp, Repeat, LoopUntilStamped }

public class WalkthroughSystem
{
    /// <summary>
    /// Root object of a recording. data holds per-object tracks, read by the same index as
    /// playbackObjects. camera, inventory and finger are global tracks, and duration in seconds
    /// sets the loop length.
    /// </summary>
    [System.Serializable]
    private class RecordingCompressed
    {
        public ObjectDataCompressed[] data;

        public CameraDataCompressed[] camera;

        public ItemData[] inventory;

        public FingerData[] finger;

        public float duration;
    }

    #region Serialization Wrappers
    // http://answers.unity3d.com/questions/20416/serializing-types-vector3-and-quaternion.html
    // See also http://stackoverflow.com/questions/14319565/serializing-3rd-party-classes
    private sealed class Vector3SerializationSurrogate : ISerializationSurrogate
    {
        // Method called to serialize a Vector3 object
        public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
        {
            Vector3 v3 = (Vector3)obj;
            // Each component is stored under its own key, so stored recordings depend on x, y and
            // z being read back by the same names.
            info.AddValue("x", v3.x);
            info.AddValue("y", v3.y);
            info.AddValue("z", v3.z);
        }

        // Method called to deserialize a Vector3 object
        public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // Vector3 is a struct, so unboxing makes a copy; the filled copy has to be boxed back
            // into obj and returned, because setting fields on v3 alone never reaches the caller.
            Vector3 v3 = (Vector3)obj;
            v3.x = (float)info.GetValue("x", typeof(float));
            v3.y = (float)info.GetValue("y", typeof(float));
            v3.z = (float)info.GetValue("z", typeof(float));
            obj = v3;
            return obj;   // Formatters ignore this return value //Seems to have been fixed!
        }
    }

    private sealed class QuaternionSerializationSurrogate : ISerializationSurrogate
    {
        // Method called to serialize a Quaternion object
        public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
        {
            Quaternion v4 = (Quaternion)obj;
            info.AddValue("w", v4.w);
            info.AddValue("x", v4.x);
            info.AddValue("y", v4.y);
            info.AddValue("z", v4.z);
        }

        // Method called to deserialize a Quaternion object
        public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // Same boxing pattern as for Vector3; values are fetched by name, so the read order
            // need not match the write order.
            Quaternion v4 = (Quaternion)obj;
            v4.w = (float)info.GetValue("w", typeof(float));
            v4.x = (float)info.GetValue("x", typeof(float));
            v4.y = (float)info.GetValue("y", typeof(float));
            v4.z = (float)info.GetValue("z", typeof(float));
            obj = v4;
            return obj;   // Formatters ignore this return value //Seems to have been fixed!
        }
    }

    /// <summary>
    /// Builds the selector that loadWalkthrough gives to BinaryFormatter, so every Vector3 and
    /// Quaternion in the recording, at any nesting depth, goes through the surrogates above.
    /// </summary>
    private static SurrogateSelector surrogateForVectorsQuaternions()
    {
        // Make Formatter aware of surrogates
        SurrogateSelector surrogateSelector = new SurrogateSelector();


        Vector3SerializationSurrogate vector3SerializationSurrogate = new Vector3SerializationSurrogate();
        // StreamingContextStates.All makes the surrogate apply whatever context the formatter runs
        // with.
        surrogateSelector.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), vector3SerializationSurrogate);


        QuaternionSerializationSurrogate quaternionSerializationSurrogate = new QuaternionSerializationSurrogate();
        surrogateSelector.AddSurrogate(typeof(Quaternion), new StreamingContext(StreamingContextStates.All), quaternionSerializationSurrogate);


        return surrogateSelector;
    }
    #endregion


    #region Compressed Datatypes
    /// <summary>
    /// One keyframe: a value plus its time in 1/256 s units, as written by timestampToUShort.
    /// </summary>
    [System.Serializable]
    struct Vector3Compressed
    {
        public Vector3 data;

        public ushort timestamp;
    }

    [System.Serializable]
    struct QuaternionCompressed
    {
        public Quaternion data;

        public ushort timestamp;
    }

    /// <summary>
    /// Visibility and highlight at one time. animateMaterialTo is fixed point in 1/128 steps, and
    /// current is a 0–1 fraction in 1/255 steps.
    /// </summary>
    [System.Serializable]
    struct MetaCompressed
    {
        public short animateMaterialTo;

        public byte current;

        public bool visible;

        public ushort timestamp;
    }

    /// <summary>
    /// Each channel keeps its own keyframe list, with its own count and times. An empty list leaves
    /// that channel of the object untouched during playback.
    /// </summary>
    [System.Serializable]
    struct ObjectDataCompressed
    {
        public Vector3Compressed[] position;

        public QuaternionCompressed[] rotation;

        public Vector3Compressed[] scale;

        public MetaCompressed[] meta;
    }

    [System.Serializable]
    struct CameraDataCompressed
    {
        public Vector3 position;

        public Quaternion rotation;

        public ushort timestamp;
    }

    /// <summary>
    /// Unlike the object tracks, inventory and finger keyframes keep float timestamps in plain
    /// seconds. items is packed as in itemArrayToUlong, and a selected value of 255 means nothing
    /// is selected.
    /// </summary>
    [System.Serializable]
    struct ItemData
    {
        public ulong items;

        public byte selected;

        public float timestamp;
    }

    /// <summary>
    /// state holds a FingerState value cast to byte.
    /// </summary>
    [System.Serializable]
    struct FingerData
    {
        public Vector3 position;

        public byte state;

        public float timestamp;
    }


    #endregion


    /// <summary>
    /// Multiplies elapsed time in update; 2 would play the recording twice as fast.
    /// </summary>
    static float replaySpeed = 1;


    /// <summary>
    /// Samples per second and the matching interval, 1/30 ≈ 0.0333 s.
    /// </summary>
    const int SAMPLES_PER_SECOND = 30;

    const float SAMPLE_RATE = 1.0f / SAMPLES_PER_SECOND;


    /// <summary>
    /// Stores seconds in 1/256 s units: 1.5 s becomes 384. The cast truncates, so 0.003 s becomes
    /// 0, and times must stay under about 256 s to fit a ushort.
    /// </summary>
    private static ushort timestampToUShort(float timestamp)
    {
        return (ushort)(timestamp * 256.0f);
    }

    private static float timestampFromUShort(ushort timestamp)
    {
        return (float)timestamp / 256.0f;
    }


    /// <summary>
    /// Fixed point in 1/128 steps: 1.0 becomes 128 and −0.5 becomes −64. Values must stay within
    /// about ±256 to fit a short.
    /// </summary>
    private static short animateToToShort(float animateTo)
    {
        return (short)(animateTo * 128.0f);
    }

    private static float animateToFromShort(short animateTo)
    {
        return (float)animateTo / 128.0f;
    }

    /// <summary>
    /// Clamps to 0–1 before scaling, so 1.2 stores 255. 0.5 stores 127 after truncation and reads
    /// back as about 0.498.
    /// </summary>
    private static byte currentToByte(float current)
    {
        return (byte)(Mathf.Clamp01(current) * 255.0f);
    }

    private static float currentFromByte(byte current)
    {
        return (float)current / 255.0f;
    }


    /// <summary>
    /// The loaded recording, or null when none is loaded, in which case play does nothing.
    /// </summary>
    static RecordingCompressed recordingCompressed;

    /// <summary>
    /// Time.time when play started. update and isPlaying treat any value above zero as playing, and
    /// stop sets it to −1.
    /// </summary>
    static float preview;

    static LevelContainer levelContainer;

    static GameObject hiddenClone;

    /// <summary>
    /// Index i is driven by recordingCompressed.data[i], so the clone's child order must match the
    /// order used when recording.
    /// </summary>
    static LevelObjectId[] playbackObjects;

    /// <summary>
    /// Must run before loadWalkthrough, play or stop, which all read these references.
    /// </summary>
    public static void init(LevelContainer containerObject, GameObject hiddenCloneObject)
    {
        levelContainer = containerObject;

        hiddenClone = hiddenCloneObject;

        // Passing true also collects components on inactive children, which matters because stop
        // deactivates the clone.
        playbackObjects = hiddenClone.GetComponentsInChildren<LevelObjectId>(true);
    }

    /// <summary>
    /// Packs up to eight inventory slots into one ulong, one byte per slot, storing itemId + 1 so
    /// that 0 marks an empty slot. For example, item 3 in slot 0, null in slot 1 and item 0 in slot
    /// 2 give 4 | 0 &lt;&lt; 8 | 1 &lt;&lt; 16 = 0x010004. itemId + 1 must fit in a byte, or it
    /// spills into the next slot.
    /// </summary>
    private static ulong itemArrayToUlong(Item[] inventory)
    {
        // I'm slaloming with the number 8 here. If we really need to support walkthroughs
        // with more items I can remove this hack, but only with 0.2.dev13 does the savegame
        // format store 40 items (she also slaloms with the 8)

        ulong packed = 0;

        // Only logged. Each item takes 8 bits, so a ulong holds at most 8 slots; slots from index 8
        // onward are left out.
        if (inventory.Length > 8)
        {
            UnityEngine.Debug.LogError("We don't support walkthroughs for more than 8 items currently!");
        }

        for (int i = 0; i < Mathf.Min(inventory.Length, 8); i++)
        {
            if (inventory[i] != null)
            {
                packed |= (ulong)(inventory[i].itemId + 1) << (8 * i);
            }
        }

        return packed;
    }

    /// <summary>
    /// Reverses the packing for the first six slots by subtracting one from each byte, so empty
    /// slots read as −1. 0x010004 decodes to 3, −1, 0, −1, −1, −1.
    /// </summary>
    private static int[] ulongToItemArray(ulong packed)
    {
        int[] unpacked = new int[6];

        for (int i = 0; i < unpacked.Length; i++)
        {
            unpacked[i] = (int)((packed >> (8 * i)) & 255) - 1;
        }

        return unpacked;
    }

    /// <summary>
    /// Called each frame and idle unless play has set preview. Otherwise it computes one replay
    /// time and poses the clone objects, the given camera transform, the inventory UI and the
    /// pointer from the tracks at that time.
    /// </summary>
    public static void update(Transform cameraTransform, Item[] inventory, int selectedItemIndex, FingerState fingerState, Vector3 fingerWorld, bool guiConsumesEvents)
    {
        // Mathf.Repeat wraps elapsed time into [0, duration). With duration 10 and 12.5 s elapsed
        // at speed 1, the replay time is 2.5.
        if (preview > 0)
        {
            // I expect I can spoil the replay from here
            float timestamp = Mathf.Repeat((Time.time - preview) * replaySpeed, recordingCompressed.duration);

            // Expects recordingCompressed.data to hold at least one entry per playback object, in
            // the same order.
            for (int i = 0; i < playbackObjects.Length; i++)
            {
                // This is very ugly! It's also very fast compared to a move tool using DoTrapsAffect - so I'm keeping it!

                ObjectDataCompressed data = recordingCompressed.data[i];

                // Position
                if (data.position.Length > 0)
                {
                    // Find the neighboring keyframes
                    int nextKeyframe = 0;

                    float nextTimestamp = 0;

                    // A linear scan for the first keyframe at or after the replay time; if every
                    // keyframe is earlier, the scan ends on the last one. Keyframes must be sorted
                    // by timestamp.
                    for (int j = 0; j < data.position.Length; j++)
                    {
                        nextKeyframe = j;

                        if (timestampFromUShort(data.position[j].timestamp) >= timestamp)
                        {
                            break;
                        }
                    }

                    nextTimestamp = timestampFromUShort(data.position[nextKeyframe].timestamp);

                    // Before the first keyframe, both indices are 0 and the zero-length span gives
                    // ratio 0, which holds the first value. Past the last keyframe, the ratio
                    // exceeds 1 and Vector3.Lerp clamps it, which holds the last value.
                    int previousKeyframe = Mathf.Max(0, nextKeyframe - 1);

                    float previousTimestamp = timestampFromUShort(data.position[previousKeyframe].timestamp);

                    // Keyframes at 0.5 s and 1.0 s with replay time 0.75 s give (0.75 − 0.5) / 0.5
                    // = 0.5, the midpoint.
                    playbackObjects[i].gameObject.transform.position = Vector3.Lerp(
                        data.position[previousKeyframe].data,
                        data.position[nextKeyframe].data,
                        nextTimestamp == previousTimestamp ? 0 : (timestamp - previousTimestamp) / (nextTimestamp - previousTimestamp)
                    );
                }


                // Rotation
                if (data.rotation.Length > 0)
                {
                    // Find the neighboring keyframes
                    int nextKeyframe = 0;

                    float nextTimestamp = 0;

                    // Same search as for position; Quaternion.Slerp also clamps its ratio, so
                    // rotation holds at both ends too.
                    for (int j = 0; j < data.rotation.Length; j++)
                    {
                        nextKeyframe = j;

                        if (timestampFromUShort(data.rotation[j].timestamp) >= timestamp)
                        {
                            break;
                        }
                    }

                    nextTimestamp = timestampFromUShort(data.rotation[nextKeyframe].timestamp);

                    int previousKeyframe = Mathf.Max(0, nextKeyframe - 1);

                    float previousTimestamp = timestampFromUShort(data.rotation[previousKeyframe].timestamp);

                    playbackObjects[i].gameObject.transform.rotation = Quaternion.Slerp(
                        data.rotation[previousKeyframe].data,
                        data.rotation[nextKeyframe].data,
                        nextTimestamp == previousTimestamp ? 0 : (timestamp - previousTimestamp) / (nextTimestamp - previousTimestamp)
                    );
                }

                
                // Scale
                if (data.scale.Length > 0)
                {
                    // Find the neighboring keyframes
                    int nextKeyframe = 0;

                    float nextTimestamp = 0;

                    for (int j = 0; j < data.scale.Length; j++)
                    {
                        nextKeyframe = j;

                        if (timestampFromUShort(data.scale[j].timestamp) >= timestamp)
                        {
                            break;
                        }
                    }

                    nextTimestamp = timestampFromUShort(data.scale[nextKeyframe].timestamp);

                    int previousKeyframe = Mathf.Max(0, nextKeyframe - 1);

                    float previousTimestamp = timestampFromUShort(data.scale[previousKeyframe].timestamp);

                    // Scale is written as localScale, while position and rotation above are set in
                    // world space.
                    playbackObjects[i].gameObject.transform.localScale = Vector3.Lerp(
                        data.scale[previousKeyframe].data,
                        data.scale[nextKeyframe].data,
                        nextTimestamp == previousTimestamp ? 0 : (timestamp - previousTimestamp) / (nextTimestamp - previousTimestamp)
                    );
                }


                // Meta
                if (data.meta.Length > 0)
                {
                    // Find the neighboring keyframes
                    int previousKeyframe = 0;

                    // Meta is stepped rather than interpolated. The loop scans the whole list and
                    // keeps the last keyframe at or before the replay time, falling back to index
                    // 0 when every keyframe is later.
                    for (int j = 0; j < data.meta.Length; j++)
                    {
                        if (timestampFromUShort(data.meta[j].timestamp) <= timestamp)
                        {
                            previousKeyframe = j;
                        }
                    }

                    MetaCompressed meta = data.meta[previousKeyframe];

                    playbackObjects[i].gameObject.SetActive(meta.visible);

                    // A stored 0 skips the material write, so the highlight keeps its previous
                    // value. Otherwise _Highlight gets current × target: byte 255 with short 64
                    // gives 1.0 × 0.5 = 0.5. Reading renderer.material gives the object its own
                    // material instance.
                    if (meta.animateMaterialTo != 0)
                    {
                        MeshRenderer renderer = playbackObjects[i].gameObject.GetComponent<MeshRenderer>();

                        renderer.material.SetFloat("_Highlight", currentFromByte(meta.current) * animateToFromShort(meta.animateMaterialTo));
                    }
                    
                }
            }


            // Camera
            int nextKeyframe_camera = 0;

            // Same forward scan as the object tracks. The camera track needs at least one
            // keyframe, because index 0 is read without a check.
            for (int i = 0; i < recordingCompressed.camera.Length; i++)
            {
                nextKeyframe_camera = i;

                if (timestampFromUShort(recordingCompressed.camera[i].timestamp) >= timestamp)
                {
                    break;
                }
            }


            // Find the neighboring keyframe for camera
            int previousKeyframe_camera = Mathf.Max(0, nextKeyframe_camera - 1);

            float nextTimestamp_camera = timestampFromUShort(recordingCompressed.camera[nextKeyframe_camera].timestamp);

            float previousTimestamp_camera = timestampFromUShort(recordingCompressed.camera[previousKeyframe_camera].timestamp);

            CameraDataCompressed c1_camera = recordingCompressed.camera[previousKeyframe_camera];

            CameraDataCompressed c2_camera = recordingCompressed.camera[nextKeyframe_camera];

            // Keyframes more than 4 units apart are treated as a cut: the camera snaps to the
            // earlier keyframe instead of sliding across the gap.
            if (Vector3.Distance(c1_camera.position, c2_camera.position) > 4)
            {
                cameraTransform.transform.position = c1_camera.position;
                
                cameraTransform.transform.rotation = c1_camera.rotation;
            }
            else
            {
                // Interpolate between last and next
                cameraTransform.transform.position = Vector3.Lerp(
                    c1_camera.position,
                    c2_camera.position,
                    nextTimestamp_camera == previousTimestamp_camera ? 0 : (timestamp - previousTimestamp_camera) / (nextTimestamp_camera - previousTimestamp_camera)
                );

                cameraTransform.transform.rotation = Quaternion.Slerp(
                    c1_camera.rotation,
                    c2_camera.rotation,
                    nextTimestamp_camera == previousTimestamp_camera ? 0 : (timestamp - previousTimestamp_camera) / (nextTimestamp_camera - previousTimestamp_camera)
                );
            }

            // Inventory UI items
            int lastItemFrame = -1;

            // Get the last item frame before timestamp, including timestamp
            for (int i = 0; i < recordingCompressed.inventory.Length; i++)
            {
                // No unit conversion is needed here. The scan stops at the first later frame, so
                // the list must be sorted, and nothing is synced until the first frame's time is
                // reached.
                if (recordingCompressed.inventory[i].timestamp <= timestamp)
                {
                    lastItemFrame = i;
                }
                else
                {
                    break;
                }
            }

            if (lastItemFrame != -1)
            {
                ItemData lastItemData = recordingCompressed.inventory[lastItemFrame];

                int[] decodedItems = ulongToItemArray(lastItemData.items);

                int selectedItemId;

                // 255 is passed on as −1; any other value goes through unchanged.
                if (lastItemData.selected == 255)
                {
                    selectedItemId = -1;
                }
                else
                {
                    selectedItemId = (int)lastItemData.selected;
                }

                CameraControls.syncWalkthroughItems(decodedItems, selectedItemId);
            }


            // Finger Tip Debug Visualization
            int lastFingerFrame = -1;

            // Get the last finger before timestamp
            for (int i = 0; i < recordingCompressed.finger.Length; i++)
            {
                // Strict < here, unlike the inventory's <=, so a frame stamped exactly at the
                // replay time is applied only once the time has moved past it.
                if (recordingCompressed.finger[i].timestamp < timestamp)
                {
                    lastFingerFrame = i;
                }
                else
                {
                    break;
                }
            }

            if (lastFingerFrame != -1)
            {
                FingerData lastFingerData = recordingCompressed.finger[lastFingerFrame];

                // The byte is cast back to FingerState, so recorded values follow the enum order:
                // Down 0, Up 1, Moving 2, None 3.
                CameraControls.syncWalkthroughPointer(lastFingerData.position, (FingerState)lastFingerData.state);
            }
        }
    }
    
    /// <summary>
    /// A successful load replaces any previous recording, and a failed one clears it. The path
    /// comes from levelContainer.levelId and quest.
    /// </summary>
    public static void loadWalkthrough(int level, string quest)
    {
        // If the asset is missing or the data is corrupt, the exception is swallowed and
        // recordingCompressed is null, so play() starts no replay.
        try
        {
            // With levelId 3 and quest "A", this loads Walkthroughs/Level3_A_Compressed.
            TextAsset data = Resources.Load("Walkthroughs/Level" + levelContainer.levelId + "_" + quest + "_Compressed") as TextAsset;

            Stream stream = new MemoryStream(data.bytes);

            BinaryFormatter binaryFormatter = new BinaryFormatter();

            // The selector must be set before Deserialize so the Vector3 and Quaternion fields are
            // read through the surrogates.
            binaryFormatter.SurrogateSelector = surrogateForVectorsQuaternions();

            recordingCompressed = (RecordingCompressed)binaryFormatter.Deserialize(stream);
        }
        catch
        {
            // No walkthrough
            recordingCompressed = null;
        }
    }

    /// <summary>
    /// Shows the replay in place of the live level, so update only ever moves the clone's copies.
    /// When nothing is loaded, it returns without changing anything.
    /// </summary>
    public static void play()
    {
        if (recordingCompressed == null)
        {
            return;
        }

        levelContainer.gameObject.SetActive(false);

        hiddenClone.SetActive(true);

        // Replay time is measured from this value, so playback starts at time 0 on this frame.
        preview = Time.time;
    }

    /// <summary>
    /// Can be called without play. It always re-shows the live level and hides the clone, and
    /// preview −1 makes isPlaying false and update idle.
    /// </summary>
    public static void stop()
    {
        preview = -1;

        levelContainer.gameObject.SetActive(true);

        hiddenClone.SetActive(false);
    }

    public static bool isPlaying()
    {
        return preview > 0;
    }

    public static void gui()
    {

    }
}
