/*
 * Runs one level scene from the main camera: Awake resets the shared static state, loads the
 * GameUI scene if needed, keeps an inactive clone of the level for the walkthrough and tints
 * water; Start then runs the level's init delegate and binds notes and audio. Level scripts call
 * static methods such as registerElement, pushCamera, popCamera, showActionCamera, takeItem and
 * finishLevel. Most of these only set signals (a queue, a counter or a field), and Update consumes
 * them once per frame. Each frame, Update turns mouse input into Down, Drag, Up and DragEnd events
 * and routes them through processEvent to the level delegate. It also syncs element visibility,
 * animation, sounds and lasers, plays action-camera cuts, moves the camera along its path and
 * animates the inventory.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Nearly all state is static, so level scripts can call the API without holding a reference. Only
/// drag bookkeeping, fly-mode and debug flags belong to the instance.
/// </summary>
public class CameraControls : MonoBehaviour {
    /// <summary>
    /// Look offset on one axis: updateRotationAxis adds drag changes to current, eases current back
    /// to start once input stops, and moves currentSmooth toward current soft-limited by logClamp
    /// to min..max.
    /// </summary>
    public class CameraAxisRotation {
        public float start;
        public float current;
        public float currentSmooth;
        public float min = -0.25f;
        public float max = 0.25f;
    }

    /// <summary>
    /// One camera stop on cameraStack, also used as the record for an action-camera request.
    /// axisX/axisY are live look offsets in degrees, and the commited values hold the offset as of
    /// the last DragEnd. via is the path travelled to reach reference and always ends with
    /// reference. viaBack keeps the outbound path so a pop can reverse it, and distance is the path
    /// length divided by the push speed.
    /// </summary>
    public class EscapeCamera {
        public float axisX;
        public float axisY;
        public float commitedAxisX;
        public float commitedAxisY;
        public float timestamp;
        public float duration;
        public float delay;
        public float transition;
        public bool recenter;
        public float distance;
        public float distanceOriginal;
        public Element reference;
        public Element[] via;
        public Element[] viaBack;
    }

    /// <summary>
    /// Each public connector is assigned in the Inspector and copied into its static twin in Awake,
    /// so static methods can reach these objects without an instance.
    /// </summary>
    public GameObject[] inventorySlotsConnector;
    private static GameObject[] inventorySlotPositions;

    public GameObject[] inventorySlotsConnectorWalkthrough;
    private static GameObject[] inventorySlotPositionsWalkthrough;

    public GameObject screenQuadConnector;
    private static GameObject screenQuad;

    public GameObject itemsGameConnector;
    private static GameObject itemsGame;

    public GameObject itemsWalkthroughConnector;
    private static GameObject itemsWalkthrough;

    public GameObject itemCameraConnector;
    private static GameObject itemCamera;

    public static int inventoryMode = 1; // 0: drag to inventory, 1: drag to move camera
    public static Item[] inventory;
    /// <summary>
    /// Inventory slot indices use -1 for none; selection is used in inventoryMode 1 and dragging in
    /// mode 0.
    /// </summary>
    public static int draggingItemIndex;
    public static int selectedItemIndex;
    public static int walkthroughSelectedItem;

    /// <summary>
    /// Time the rotation hint was last armed or refreshed; a negative value means it is not armed
    /// yet, and Update arms it half a second after arriving at a rotatable camera.
    /// </summary>
    private static float rotationHintTimestamp;
    /// <summary>
    /// escapeCamera is the current top of the stack; actionCamera is the stack entry frozen during
    /// a cut, actionCameraTarget the cut itself, and actionCameraSignal a request that waits for
    /// the next Update.
    /// </summary>
    private static EscapeCamera escapeCamera;
    private static EscapeCamera actionCamera;
    private static EscapeCamera actionCameraTarget;
    private static EscapeCamera actionCameraSignal;
    /// <summary>
    /// Number of back requests still to be handled; pushCamera refuses new pushes while this is
    /// above zero.
    /// </summary>
    private static int cameraSignalPop = 0;
    private static CameraPairSound movementSound;
    public static PlayerSave save = new PlayerSave();
    /// <summary>
    /// Placeholder focus used when a press starts over the UI, so level code sees no real element
    /// and processEvent skips camera dragging for that press.
    /// </summary>
    private static Element fakeGuiElement = new Element();
    /// <summary>
    /// cameraStack holds visited stops with the current one last; cameraSignalPush queues pushes
    /// that Update applies only when no transition or action camera is running.
    /// </summary>
    public static List<EscapeCamera> cameraStack = new List<EscapeCamera>(100);
    private static Queue<EscapeCamera> cameraSignalPush = new Queue<EscapeCamera>(100);
    public static int elementCount;
    /// <summary>
    /// Only the first elementCount slots are filled, and every per-element loop reads just that
    /// range.
    /// </summary>
    public static Element[] elements = new Element[1024];
    public static LevelContainer levelContainer;
    public static Element focusObject;
    public static Element hitObject;
    /// <summary>
    /// Drag values in screen-quad units (local hit point times 40): difference is the offset from
    /// the press point, differenceFrame the step since the last update, and differenceDistance the
    /// summed path length that decides whether a release counts as a tap.
    /// </summary>
    public static Vector3 downPosition = new Vector3();
    public static Vector3 difference = new Vector3();
    public static Vector3 differenceFrame = new Vector3();
    public static float differenceDistance;
    private static GameObject hiddenClone;
    public static float levelStartTimestamp;
    public static float levelEndTimestamp;

    public class LevelDelegates {
        public delegate void InitDelegate();
        public delegate void ProcessEventDelegate(InteractionEventType type);

        public InitDelegate init;
        public ProcessEventDelegate processEvent;

        public LevelDelegates(InitDelegate init, ProcessEventDelegate processEvent) {
            this.init = init;
            this.processEvent = processEvent;
        }
    }

    /// <summary>
    /// Indexed by levelContainer.levelId - 1; ids past the 18 entries, such as 102, get no init or
    /// event calls.
    /// </summary>
    private static LevelDelegates[] levelDelegates = {
        new LevelDelegates(Level1.init, Level1.processEvent),
        new LevelDelegates(Level2.init, Level2.processEvent),
        new LevelDelegates(Level3.init, Level3.processEvent),
        new LevelDelegates(Level4.init, Level4.processEvent),
        new LevelDelegates(Level5.init, Level5.processEvent),
        new LevelDelegates(Level6.init, Level6.processEvent),
        new LevelDelegates(Level7.init, Level7.processEvent),
        new LevelDelegates(Level8.init, Level8.processEvent),
        new LevelDelegates(Level9.init, Level9.processEvent),
        new LevelDelegates(Level10.init, Level10.processEvent),
        new LevelDelegates(Level11.init, Level11.processEvent),
        new LevelDelegates(Level12.init, Level12.processEvent),
        new LevelDelegates(Level13.init, Level13.processEvent),
        new LevelDelegates(Level14.init, Level14.processEvent),
        new LevelDelegates(Level15.init, Level15.processEvent),
        new LevelDelegates(Level16.init, Level16.processEvent),
        new LevelDelegates(Level17.init, Level17.processEvent),
        new LevelDelegates(Level18.init, Level18.processEvent),
    };

    /// <summary>
    /// Back and pop are allowed only while cameraStack.Count is greater than this value; 1 keeps
    /// the first camera as the floor.
    /// </summary>
    private static int cameraStackLockIndex = 1;

    /// <summary>
    /// Position of the level id in Menu.levelMapping plus one, so 0 when the id is missing and -1
    /// before Awake runs.
    /// </summary>
    public static int levelNumber = -1;
    private static Element[] notes = new Element[3];

    /// <summary>
    /// originalPosition/originalRotation are the start pose of the path segment being travelled,
    /// originalVia its index, and cameraInTransition stays true until the camera is within 5 units
    /// of the final stop or a recenter finishes.
    /// </summary>
    private static Vector3 originalPosition;
    private static Quaternion originalRotation;
    private static int originalVia;
    private static bool cameraInTransition;
    /// <summary>
    /// Last laser target per element index; a laser is raycast again only when its target moves or
    /// something invalidates it.
    /// </summary>
    private static Dictionary<int, Vector3> elementCache;
    private static Camera mainCamera;

    /// <summary>
    /// While activeNote is set, Update flies the note from these recorded start values to the
    /// screen quad.
    /// </summary>
    private static Element activeNote;
    private static Vector3 activeNotePosition;
    private static Quaternion activeNoteRotation;
    private static Vector3 activeNoteScale;
    private static Vector3 activeNoteScaleTarget;
    private static float activeNoteTimestamp;
    /// <summary>
    /// Time at which the shake ends; -1 means no shake.
    /// </summary>
    private static float shakeTimestamp;

    /// <summary>
    /// The hint glow shows while the time since hintHintTimestamp lies between hintDurationMin and
    /// hintDurationMax, that is 60 to 90 seconds after the last reset.
    /// </summary>
    public static float hintHintTimestamp;
    public static float cameraDistanceThreshold = 60f;
    public const float hintDurationMin = 60f;
    public const float hintDurationMax = 90f;

    /// <summary>
    /// Sorts by distance so the nearest filtered hit becomes hitObject.
    /// </summary>
    private class RaycastHitComparer : IComparer<RaycastHit> {
        public int Compare(RaycastHit a, RaycastHit b) {
            return a.distance.CompareTo(b.distance);
        }
    }
    
    /// <summary>
    /// Reused buffers keep raycasts from allocating. At most 100 hits are read per cast, while
    /// filterActive still returns a new array each call.
    /// </summary>
    private static RaycastHitComparer raycastHitComparer = new RaycastHitComparer();
    private static List<RaycastHit> staticFilteredList = new List<RaycastHit>(100);
    private static RaycastHit[] sharedHits = new RaycastHit[100];

    /// <summary>
    /// Once a drag starts moving the camera it stays true until release, so the level stops
    /// receiving that gesture's drag events midway.
    /// </summary>
    private bool cameraMovementActive = false;

    private bool drawDebugLevelSelect = false;
    private bool drawDebugItems = false;
    private Vector2 flyModeLook = new Vector2(180f, 0f);
    private Vector2 flyGoalRotation = new Vector2(180f, 0f);
    private Vector3 flyGoalPosition;
    private bool debugFlyMode = false;
    private Vector2 flyLookVelocity;
    private Vector3 flyMoveVelocity;

    /// <summary>
    /// Set when the first stop is placed directly; it raises segmentThreshold to 0.9 for that stop.
    /// </summary>
    private bool firstCameraPush = false;
    /// <summary>
    /// Cached canvas rect and item-camera FOV; a change in either makes Update re-project the
    /// inventory slot anchors.
    /// </summary>
    private Rect lastSize;
    private float lastFov;

    /// <summary>
    /// SmoothDamp state for progress along the current camera path; both reset to 0 whenever a new
    /// stop begins.
    /// </summary>
    private float currentVelocity;
    private float currentTime;

    private Vector3 dragCenter;
    private int currentDragId;
    private Vector3 lastDrag = new Vector3(-1, -1, -1);
    private float touchDistance;

    /// <summary>
    /// currentClickId counts every press and downClickId records the press accepted without a
    /// barrier. Drag and release are handled only for that same press, so a press that started
    /// under a barrier is ignored even after the barrier lifts.
    /// </summary>
    private bool dispatchedDragEnd;
    private int downClickId = -1;
    private int currentClickId;

    private static bool backButtonActiveCurrent = false;
    private static float showMenuTimestamp = -1;

    void Awake() {
        // Save data, products, audio and statics are set up here because Start and every level
        // script read them.
        PlayerSave.init();
        Products.init();

        // Loading GameUI additively only when absent avoids a second UI scene on reload.
        if (!SceneManager.GetSceneByName("GameUI").IsValid()) {
            SceneManager.LoadScene("GameUI", LoadSceneMode.Additive);
        }

        hintHintTimestamp = Time.time;
        cameraDistanceThreshold = 60f;
        shakeTimestamp = -1f;

        AudioLib.load();
        AudioPlayer.init();
        AudioPlayer.playSoundtracks(AudioPlayer.gameSoundtracks);

        // Static fields outlive a scene load, so each one is reset here, including item tables
        // that level init fills again.
        LevelBase.itemTransforms = new ItemTransformOffset[0];
        LevelBase.items = null;
        activeNote = null;

        // The new stop has a null reference, which processEvent and canBeRecentered treat as no
        // camera. A camera must be pushed before Update's camera step reads escapeCamera.via.
        escapeCamera = new EscapeCamera();
        mainCamera = GetComponent<Camera>();
        elementCache = new Dictionary<int, Vector3>();
        cameraStackLockIndex = 1;

        levelStartTimestamp = -1f;
        levelEndTimestamp = -1f;
        showMenuTimestamp = -1f;

        elementCount = 0;
        actionCamera = null;
        actionCameraTarget = null;
        actionCameraSignal = null;
        cameraSignalPop = 0;
        cameraInTransition = false;
        
        draggingItemIndex = -1;
        selectedItemIndex = -1;
        walkthroughSelectedItem = -1;
        rotationHintTimestamp = -100f;
        cameraSignalPush.Clear();
        cameraStack.Clear();
        backButtonActiveCurrent = false;

        // Six slots; a null slot is free and takeItem fills the first one.
        inventory = new Item[6];
        inventorySlotPositions = inventorySlotsConnector;
        inventorySlotPositionsWalkthrough = inventorySlotsConnectorWalkthrough;
        itemsGame = itemsGameConnector;
        itemsWalkthrough = itemsWalkthroughConnector;
        screenQuad = screenQuadConnector;
        itemCamera = itemCameraConnector;

        // The clone is made in Awake, before Start runs the level's init delegate, and is kept
        // inactive for WalkthroughSystem.
        GameObject mainLevelObj = GameObject.FindWithTag("Level");
        hiddenClone = Instantiate(mainLevelObj);
        hiddenClone.name = "WalkthroughClone";
        hiddenClone.SetActive(false);

        levelContainer = mainLevelObj.GetComponent<LevelContainer>();

        Menu.lastLevel = levelContainer.levelId;
        // Menu.levelMapping gives display order; for example, an id at position 4 of the mapping
        // yields levelNumber 5.
        levelNumber = Array.IndexOf(Menu.levelMapping, levelContainer.levelId) + 1;
        Analytics.CustomEvent("LevelStart_" + levelNumber);

        // One packed color per level number, read at index levelNumber - 1 and unpacked by
        // UnityUtils.hexToColor32.
        uint[] waterColors = {
            0x7FB8B478, // Level 1
            0x7FB8B478,
            0x99ADA378, // Level 3
            0x99ADA378,
            0x99ADA378,
            0x89C9C478,
            0x00EAFF78, // Level 7
            0x89C9C478,
            0x89C9C478,
            0xC7997B78, // Level 10
            0x70DDE778,
            0xC7997B78,
            0xAEB2B378, // Level 13
            0x6CC9D578,
            0x2CC4D878,
            0xA4A8A478, // Level 16
            0xC7997B78,
            0xC7997B78,
        };
        // Skips level number 0 (id not in the mapping) and numbers past the table.
        if (levelNumber - 1 < waterColors.Length && levelNumber > 0) {
            // Set water level colors
            for (int i = 0; i < mainLevelObj.transform.childCount; i++) {
                Renderer renderer = mainLevelObj.transform.GetChild(i).GetComponent<Renderer>();
                // Only direct children whose shared material is named PWater are tinted. Using
                // renderer.material gives each renderer its own material instance, so the shared
                // asset stays unchanged.
                if (renderer != null && renderer.sharedMaterial.name == "PWater") {
                    uint colorPacked = waterColors[levelNumber - 1];
                    Color color = UnityUtils.hexToColor32(colorPacked);
                    renderer.material.SetColor("_TintColor", color);
                }
            }
        }
    }

    /// <summary>
    /// Fills a note widget from localization keys. Levels 5 and 6 swap numbers first, so level 5
    /// note 2 reads "level6NoteDate" and "level6Note2". Only note 3 gets a footer.
    /// </summary>
    private static void assignNoteData(Note note, int levelNumber, int noteId) {
        if (levelNumber == 6) {
            levelNumber = 5;
        } else if (levelNumber == 5) {
            levelNumber = 6;
        }
        note.count.text = noteId + "/3";
        note.date.text     = Localization.lookupInDictionary("level" + levelNumber + "NoteDate");
        note.text.text     = Localization.lookupInDictionary("level" + levelNumber + "Note" + noteId);
        note.footer.text = noteId == 3 ? Localization.lookupInDictionary("level" + levelNumber + "Coord$") : string.Empty;
    }

    void Start() {
        Menu.commonInit();
        
        levelStartTimestamp = Time.time;
        // Ids past the delegate table get no init, which is why id 102 is handled separately
        // below.
        if (levelContainer.levelId - 1 < levelDelegates.Length) {
            levelDelegates[levelContainer.levelId - 1].init();
        }

        if (levelContainer.levelId == 102) {
            LevelBase102.initLevel();
            LevelBase102.autoCamera.cameraType = CameraType.LookX360;
            // Level 102 starts on a free 360-degree look camera pushed directly from here.
            pushCamera(LevelBase102.autoCamera);
        }

        // Runs after the level's init so that elements registered during init get their 3D
        // sources.
        createAudioSourcesForElements();
        WalkthroughSystem.init(levelContainer, hiddenClone);

        // Bind UI

        // Level name
        InGameUI.levelName.text = levelNumber +  ".";

        // Notes
        foreach (Element e in elements) {
            if (e != null && e.gameObject != null) {
                if (e.gameObject.name == "note1") {
                    notes[0] = e;

                    Debug.Log((PlayerSave.current.notesCollected[Menu.lastLevel - 1] & 1 << (1 - 1)));

                    // notesCollected holds one byte per level, indexed by Menu.lastLevel - 1 (set
                    // from levelId in Awake, the same index takeNote writes). Bit 0 is note1, bit
                    // 1 note2, bit 2 note3, and a collected note starts hidden.
                    if ((PlayerSave.current.notesCollected[Menu.lastLevel - 1] & (1 << (1 - 1))) != 0) {
                        e.visible = false;
                    }
                }

                if (e.gameObject.name == "note2") {
                    notes[1] = e;

                    Debug.Log((PlayerSave.current.notesCollected[Menu.lastLevel - 1] & 1 << (2 - 1)));

                    if ((PlayerSave.current.notesCollected[Menu.lastLevel - 1] & (1 << (2 - 1))) != 0) {
                        e.visible = false;
                    }
                }

                if (e.gameObject.name == "note3") {
                    notes[2] = e;

                    Debug.Log((PlayerSave.current.notesCollected[Menu.lastLevel - 1] & 1 << (3 - 1)));

                    if ((PlayerSave.current.notesCollected[Menu.lastLevel - 1] & (1 << (3 - 1))) != 0) {
                        e.visible = false;
                    }
                }
            }
        }

        // The notes menu always lists all three notes, whether collected or not.
        assignNoteData(InGameUI.notesMenu[0], levelNumber, 1);
        assignNoteData(InGameUI.notesMenu[1], levelNumber, 2);
        assignNoteData(InGameUI.notesMenu[2], levelNumber, 3);
    }
    
    /// <summary>
    /// Gives each registered element 3D sources for its sounds. The slide source starts silent
    /// because Update fades it in and out with movement.
    /// </summary>
    public static void createAudioSourcesForElements() {
        for (int i = 0; i < elementCount; i++) {
            Element elem = elements[i];

            if (elem.soundSlide != null) {
                AudioPlayer.create3DSource(elem.soundSlide, elem.gameObject);
                // Volume 0 means the slide fade starts from silence.
                elem.soundSlide.source.volume = 0;
            }

            if (elem.soundActivate != null) {
                AudioPlayer.create3DSource(elem.soundActivate, elem.gameObject);
            }

            if (elem.soundLoop != null) {
                AudioPlayer.create3DSource(elem.soundLoop, elem.gameObject);
            }

            if (elem.soundHotspot != null) {
                AudioPlayer.create3DSource(elem.soundHotspot, elem.gameObject);
            }

            if (elem.soundGrab != null) {
                AudioPlayer.create3DSource(elem.soundGrab, elem.gameObject);
            }

            if (elem.soundRelease != null) {
                AudioPlayer.create3DSource(elem.soundRelease, elem.gameObject);
            }

            if (elem.soundCustom != null) {
                AudioPlayer.create3DSource(elem.soundCustom, elem.gameObject);
            }

            // Starting the slide clock here keeps the fade logic in Update from treating the first
            // frame as movement.
            elem.slideStartedTime = Time.time;
        }
    }

    /// <summary>
    /// Plays the first open quest's walkthrough and returns its name, or returns an empty string
    /// and plays nothing when no quest is open.
    /// </summary>
    public static string playWalkthrough() {
        string nextQuest = getNextQuest();
        if (nextQuest != string.Empty) {
            WalkthroughSystem.loadWalkthrough(levelContainer.levelId, nextQuest);
            WalkthroughSystem.play();
        }
        return nextQuest;
    }

    public static string getNextQuest() {
        return LevelBase.openQuests.Count > 0 ? LevelBase.openQuests[0] : string.Empty;
    }

    public static void closeWalkthrough() {
        WalkthroughSystem.stop();
    }

    /// <summary>
    /// Mirrors the walkthrough's inventory into the walkthrough slots. Each slot covered by
    /// itemIndicies is emptied, then filled with a copy of the item's alt object unless its index
    /// is negative. Slots past the shorter of the two arrays keep their previous children.
    /// </summary>
    public static void syncWalkthroughItems(int[] itemIndicies, int selectedItem) {
        for (int i = 0; i < Mathf.Min(inventorySlotPositionsWalkthrough.Length, itemIndicies.Length); i++) {
            GameObject slot = inventorySlotPositionsWalkthrough[i];

            for (int j = 0; j < slot.transform.childCount; j++) {
                Destroy(slot.transform.GetChild(j).gameObject);
            }

            int itemIndex = itemIndicies[i];
            if (itemIndex >= 0) {
                Element itemElement = LevelBase.itemAltObjects[itemIndex];

                // Instantiating with world position kept, then reparenting, keeps the copy's world
                // pose until the offset below replaces it.
                GameObject obj = Instantiate(itemElement.gameObject, itemElement.gameObject.transform.parent, true);
                obj.SetActive(true);
                obj.transform.SetParent(slot.transform, true);
                obj.layer = LayerMask.NameToLayer("Item");
                
                // Items without an entry in LevelBase.itemTransforms sit at the slot origin,
                // unrotated and unscaled.
                ItemTransformOffset offset = new ItemTransformOffset(Vector3.zero, Quaternion.identity, Vector3.one);
                if (itemIndex < LevelBase.itemTransforms.Length) {
                    offset = LevelBase.itemTransforms[itemIndex];
                }

                obj.transform.localPosition = offset.position;
                obj.transform.localRotation = offset.rotation;
                obj.transform.localScale = offset.scale;
            }
        }

        walkthroughSelectedItem = selectedItem;
    }

    /// <summary>
    /// Shows the walkthrough finger: transparent when no finger is down, otherwise white. The world
    /// position is projected to the screen and then into the pointer parent's local UI space.
    /// </summary>
    public static void syncWalkthroughPointer(Vector3 position, FingerState state) {
        if (state == FingerState.None) {
            InGameUI.pointer.color = new Color(1f, 1f, 1f, 0f);
        } else {
            InGameUI.pointer.color = Color.white;
        }

        Vector3 pointerScreen = mainCamera.WorldToScreenPoint(position);
        Vector2 pointerUi;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            InGameUI.pointer.gameObject.GetComponent<RectTransform>().parent.GetComponent<RectTransform>(),
            pointerScreen,
            InGameUI.uiCamera,
            out pointerUi
        );
        InGameUI.pointer.GetComponent<RectTransform>().localPosition = new Vector3(pointerUi.x, pointerUi.y, 0f);
    }

    /// <summary>
    /// A fresh dictionary has no targets, so every laser is raycast again on the next frame.
    /// </summary>
    public static void invalidateLaserCache() {
        elementCache = new Dictionary<int, Vector3>();
    }

    /// <summary>
    /// The note number comes from the text after the last "note" in the element name. For example,
    /// "note2" splits into "" and "2", giving id 2, bit 1 in the save, and slot 2 in the note UI.
    /// </summary>
    public static void takeNote(Element note) {
        string[] parts = Regex.Split(note.name, "note");
        int noteId = int.Parse(parts[parts.Length - 1]);
        int noteIndex = noteId - 1;
        PlayerSave.current.notesCollected[levelContainer.levelId - 1] |= (byte)(1 << noteIndex);

        // Parenting to the item camera draws the note with the inventory while it flies to the
        // screen quad.
        note.gameObject.transform.SetParent(itemCamera.transform);

        activeNotePosition = note.gameObject.transform.position;
        activeNoteRotation = note.gameObject.transform.rotation;
        activeNoteScale = note.gameObject.transform.localScale;

        // Target scale is 1.05 divided by the world bounds radius, times the current scale length.
        // This normalizes notes of any size to a similar on-screen size.
        float noteScale = 1.05f / note.gameObject.GetComponent<MeshRenderer>().bounds.extents.magnitude * note.gameObject.transform.localScale.magnitude;
        activeNoteScaleTarget = new Vector3(noteScale, noteScale, noteScale);
        activeNoteTimestamp = Time.time;

        assignNoteData(InGameUI.note, levelNumber, noteId);

        activeNote = note;

        InGameUI.noteOpen();

        AudioPlayer.play2D(new Sound(AudioLib.notePickup, 0.5f));
    }

    /// <summary>
    /// Puts a copy of sceneItem into the first free slot and returns false when all six are full.
    /// The bounding sphere from local mesh bounds later sets the default slot scale. Picking up
    /// restarts the hint-glow timer.
    /// </summary>
    public static bool takeItem(Element sceneItem, int itemId, bool disableSceneItem = true) {
        hintHintTimestamp = Time.time;

        int freeSlot = Array.IndexOf(inventory, null);
        if (freeSlot == -1) {
            Debug.Log("No more room in the inventory");
            return false;
        }

        Bounds bounds = sceneItem.gameObject.GetComponent<MeshFilter>().mesh.bounds;
        Item item = inventory[freeSlot] = new Item();
        item.itemId = itemId;
        item.boundingSphere = new BoundingSphere(bounds.center, bounds.extents.magnitude);
        item.pickupTimestamp = Time.time;

        // The clone keeps its world pose while being reparented, so Update can ease it from that
        // local pose into the slot.
        item.gameObject = Instantiate(sceneItem.gameObject, sceneItem.gameObject.transform.parent, true);
        item.gameObject.SetActive(true);
        item.gameObject.transform.SetParent(inventorySlotPositions[freeSlot].transform, true);
        item.gameObject.layer = LayerMask.NameToLayer("Item");

        // Recorded as the start pose of the pickup animation; Update blends from here to the slot
        // offset over half a second.
        item.originalPosition = item.gameObject.transform.localPosition;
        item.originalRotation = item.gameObject.transform.localRotation;
        item.originalScale = item.gameObject.transform.localScale;

        if (disableSceneItem) {
            sceneItem.visible = false;
        }

        AudioPlayer.play2D(new Sound(AudioLib.itemPickup, false, 50f, 70f, 1f));

        return true;
    }

    // Retain compatibility
    public static bool takeItem<T>(T itemEnum, bool disableSceneItem = true) where T : IConvertible {
        int freeSlot = Array.IndexOf(inventory, null);
        int itemId = Convert.ToInt32(itemEnum);
        if (freeSlot == -1) {
            Debug.Log("No more room in the inventory");
            return false;
        }

        Element sceneItem = LevelBase.itemObjects[itemId];
        Element sceneAltItem = LevelBase.itemAltObjects[itemId];

        Bounds bounds = sceneAltItem.gameObject.GetComponent<MeshFilter>().mesh.bounds;
        Item item = inventory[freeSlot] = new Item();
        item.itemId = itemId;
        item.boundingSphere = new BoundingSphere(bounds.center, bounds.extents.magnitude);
        item.pickupTimestamp = Time.time;

        // Parenting the alt copy under the scene item's parent and copying its local transform
        // makes it appear exactly where the scene item was.
        item.gameObject = Instantiate(sceneAltItem.gameObject, sceneItem.gameObject.transform.parent, true);
        item.gameObject.transform.localPosition = sceneItem.gameObject.transform.localPosition;
        item.gameObject.transform.localRotation = sceneItem.gameObject.transform.localRotation;
        item.gameObject.transform.localScale = sceneItem.gameObject.transform.localScale;
        item.gameObject.SetActive(true);
        item.gameObject.transform.SetParent(inventorySlotPositions[freeSlot].transform, true);
        item.gameObject.layer = LayerMask.NameToLayer("Item");

        item.originalPosition = item.gameObject.transform.localPosition;
        item.originalRotation = item.gameObject.transform.localRotation;
        item.originalScale = item.gameObject.transform.localScale;

        if (disableSceneItem) {
            sceneItem.visible = false;
        }

        AudioPlayer.play2D(new Sound(AudioLib.itemPickup, false, 50f, 70f, 1f));

        return true;
    }

    /// <summary>
    /// Destroys and frees the slot in use: the selected slot in mode 1, the dragged slot in mode 0.
    /// That index must not be -1 when this is called.
    /// </summary>
    public static void removeUsedItem() {
        int index = inventoryMode == 1 ? selectedItemIndex : draggingItemIndex;
        Item item = inventory[index];
        Destroy(item.gameObject);
        inventory[index] = null;

        if (inventoryMode == 1) {
            selectedItemIndex = -1;
        }
    }

    /// <summary>
    /// Soft limit: inside min..max the value passes through; outside, it creeps at most 0.1 past
    /// the bound. Example with min -0.25 and value -1.25: diff 1, 1 - 0.5 = 0.5, times 0.1 gives
    /// -0.30.
    /// </summary>
    private float logClamp(float value, float min, float max) {
        if (value < min) {
            float diff = Mathf.Abs(value - min);
            return min - (1f - Mathf.Pow(0.5f, diff)) * 0.1f;
        } else if (value > max) {
            float diff = Mathf.Abs(value - max);
            return max + (1f - Mathf.Pow(0.5f, diff)) * 0.1f;
        } else {
            return value;
        }
    }

    private void updateRotationAxis(CameraAxisRotation axis, float change, bool moving) {
        // If no more mouse movement push current towards start
        if (moving) {
            axis.current += change;
        } else {
            // Without input, current eases back to start, at a rate set by deltaTime * 10.
            axis.current = Mathf.SmoothStep(axis.current, axis.start, Time.deltaTime * 10);
        }
        axis.currentSmooth = Mathf.SmoothStep(axis.currentSmooth, logClamp(axis.current, axis.min, axis.max), Time.deltaTime * 1);        
    }

    /// <summary>
    /// Only records the request; the next Update freezes the current stack top as actionCamera. The
    /// cut lasts delay + duration + 2 × transition seconds, which is 5 seconds with the defaults.
    /// </summary>
    public static void showActionCamera(Element cameraElement, float duration = 4f, float delay = 0f) {
        actionCameraSignal = new EscapeCamera();
        actionCameraSignal.reference = cameraElement;
        actionCameraSignal.timestamp = Time.time;
        actionCameraSignal.duration = duration;
        actionCameraSignal.transition = 0.5f;
        actionCameraSignal.delay = delay;
    }

    /// <summary>
    /// Queues a move to cameraElement through the via elements. A push to the current reference, or
    /// any push while another push or pop is pending, is dropped.
    /// </summary>
    public static void pushCamera<T>(Element cameraElement, T[] via, float speed = 1f) where T : Element {
        // Don't push same camera twice to the stack
        if (escapeCamera.reference == cameraElement) {
            return;
        }

        // No further camera modifications until processed
        if (cameraSignalPush.Count > 0 || cameraSignalPop > 0) {
            return;
        }

        EscapeCamera nextCamera = new EscapeCamera();
        nextCamera.reference = cameraElement;
        
        // via and viaBack are separate copies, because a later pop overwrites the revisited stop's
        // via and still needs this stop's outbound path intact.
        List<Element> result = new List<Element>(via);
        result.Add(cameraElement);
        nextCamera.viaBack = result.ToArray();
        nextCamera.via = result.ToArray();

        if (CameraControls.escapeCamera != null && CameraControls.escapeCamera.reference != null) {
            // Path length runs from the current stop to via[0], then between each pair of stops.
            // Example: current at the origin, via[0] at (30,0,0) and the target at (30,40,0) give
            // 30 + 40 = 70. With no current reference the distance stays 0.
            nextCamera.distance = Vector3.Distance(nextCamera.via[0].gameObject.transform.position, CameraControls.escapeCamera.reference.gameObject.transform.position);
            for (int i = 0;i < nextCamera.via.Length - 1; i++) {
                nextCamera.distance += Vector3.Distance(nextCamera.via[i].gameObject.transform.position, nextCamera.via[i + 1].gameObject.transform.position);
            }
        }

        // A higher speed shortens the effective distance; 1000 from the debug menu makes the move
        // almost instant.
        nextCamera.distance /= speed;
        nextCamera.distanceOriginal = nextCamera.distance;

        cameraSignalPush.Enqueue(nextCamera);
    }

    /// <summary>
    /// Single-stop convenience overload; a null via means a direct move.
    /// </summary>
    public static void pushCamera(Element cameraElement, Element via = null, float speed = 1f) {
        pushCamera(cameraElement, via == null ? new Element[]{} : new Element[]{via}, speed);
    }

    /// <summary>
    /// Only counts the request; Update handles it when no transition is running, as a recenter or a
    /// return to the previous stop.
    /// </summary>
    public static void popCamera() {
        cameraSignalPop++;
    }

    /// <summary>
    /// Drops the top entry at once without moving the camera, then queues the new stop in its
    /// place. A later back returns to the entry below the removed one.
    /// </summary>
    public static void replaceCamera(Element cameraElement, Element via = null, float speed = 1f) {
        cameraStack.RemoveAt(cameraStack.Count - 1);
        pushCamera(cameraElement, via, speed);
    }

    /// <summary>
    /// Samples keyframes at a 0..1 position. With 4 frames and 0.5: 2.0 gives frames 2 and 3 with
    /// blend 0. At 0.9: 3.6, and since frame 3 is last, both frames are 3. At or near the end the
    /// last frame is returned.
    /// </summary>
    private static ObjectFrame sampleFrame(ObjectFrame[] frames, float samplePosition) {
        float clampedSample = Mathf.Clamp01(samplePosition);
        float sampleWithFrame = frames.Length * clampedSample;
        int frame1 = (int)sampleWithFrame + 1 >= frames.Length ? frames.Length - 1 : (int)sampleWithFrame;
        int frame2 = frame1 + 1 >= frames.Length ? frame1 : frame1 + 1;
        float frameBlend = sampleWithFrame - frame1;

        return new ObjectFrame() {
            position = Vector3.Lerp(frames[frame1].position, frames[frame2].position, frameBlend),
            rotation = Quaternion.Lerp(frames[frame1].rotation, frames[frame2].rotation, frameBlend),
            scale = Vector3.Lerp(frames[frame1].scale, frames[frame2].scale, frameBlend),
        };
    }

    /// <summary>
    /// A non-zero axis makes Update rotate the element by current × 360 degrees about it, instead
    /// of sampling keyframes.
    /// </summary>
    public static Element setElementAxis(Element element, Vector3 axis) {
        element.axis = axis;
        element.repeatMode = RepeatMode.Repeat;
        return element;
    }

    /// <summary>
    /// Registers a scene object by dotted path and returns null when any part is missing. The
    /// instance is matched by "parent.identifier", or by identifier alone when there is no parent.
    /// A "break" tag makes the element breakable with a jar-break sound, and an "fw" tag forwards
    /// taps to another element.
    /// </summary>
    public static Element registerElement(string name) {
        Element element = new Element();
        element.cameraType = CameraType.Fixed;
        element.visible = true;
        element.usable = true;
        element.axis = Vector3.zero;
        element.name = name;

        foreach (Instance instance in levelContainer.levelData.instances) {
            string nameCandidate = instance.parent == string.Empty ? instance.identifier : instance.parent + "." + instance.identifier;
            if (nameCandidate == name) {
                element.instance = instance;
                break;
            }
        }

        foreach (Tag tag in element.instance.tags) {
            if (tag.name == "break") {
                element.breakable = true;
                element.soundActivate = new Sound(AudioLib.jarBreak, false, 80f, 200f, 1f);
            }
            if (tag.name == "fw") {
                element.forwardId = tag.properties[0];
            }
        }

        var parts = name.Split('.');
        // The first part is found by global name, and each later part is a child lookup under the
        // previous one.
        element.gameObject = GameObject.Find(parts[0]);

        if (element.gameObject == null) {
            Debug.LogWarning("Trying to register element with bad name: " + name);
            return null;
        }

        for (int i = 1; i < parts.Length; i++) {
            var link = element.gameObject.transform.Find(parts[i]);
            if (link == null) {
                Debug.LogWarning("Trying to register element with bad name: " + name);
                return null;
            }
            element.gameObject = link.gameObject;
        }

        // Colliders carry this reference so raycast hits can be mapped back to the element.
        element.gameObject.AddComponent<ElementReference>().reference = element;

        // Kept as the base for axis rotations and laser aiming.
        element.originalLocalRotation = element.gameObject.transform.localRotation;

        elements[elementCount++] = element;

        return element;
    }

    /// <summary>
    /// Returns true only on the frame current changes and records it as displayed, so Update
    /// touches the transform only then.
    /// </summary>
    private static bool tryToMarkAsChange(ConstraintState state) {
        bool changed = state.displayed != state.current;
        state.displayed = state.current;
        return changed;
    }

    /// <summary>
    /// Mirrors focusObject and hitObject into per-element flags that processEvent and level code
    /// read; for example, a focused note is taken on Up.
    /// </summary>
    private static void syncFocusedState() {
        for (int i = 0; i < elementCount; i++) {
            elements[i].focused = elements[i] == focusObject;
            elements[i].hit = elements[i] == hitObject;
        }
    }

    /// <summary>
    /// Keeps hits that map to a usable, visible element sharing at least one group with the current
    /// camera. The goto leaves both group loops after the first match, so each hit is added once.
    /// </summary>
    private static RaycastHit[] filterActive(RaycastHit[] hits, int hitCount, int[] cameraGroupIds) {
        staticFilteredList.Clear();

        for (int i = 0; i < hitCount; i++) {
            RaycastHit hit = hits[i];
            ElementReference reference = hit.collider.gameObject.GetComponent<ElementReference>();
            if (reference == null || reference.reference == null) {
                continue;
            }
            Element element = reference.reference;
            
            // Don't pay attention to invisible objects
            if (!element.usable || !element.visible) {
                continue;
            }

            foreach (int cameraGroup in cameraGroupIds) {
                foreach (int elementGroup in element.instance.groups) {
                    if (cameraGroup == elementGroup) {
                        staticFilteredList.Add(hit);
                        goto nextHit;
                    }
                }
            }

            nextHit: { }
        }

        return staticFilteredList.ToArray();
    }

    private static void syncHitObject(Ray ray) {
        if (cameraStack.Count > 0) {
            Element camera = cameraStack[cameraStack.Count - 1].reference;
            // Inventory slots and items are excluded so the world behind the inventory can still
            // be hit.
            int mask = ~(1 << LayerMask.NameToLayer("ItemSlot") | 1 << LayerMask.NameToLayer("Item"));
            int hitCount = Physics.RaycastNonAlloc(ray, sharedHits, Mathf.Infinity, mask, QueryTriggerInteraction.Ignore);
            var filteredHits = filterActive(sharedHits, hitCount, camera.instance.groups);
            
            // If the thin ray finds nothing, a sphere of radius 0.5 gives taps some tolerance.
            if (filteredHits.Length == 0) {
                hitCount = Physics.SphereCastNonAlloc(ray, 0.5f, sharedHits, Mathf.Infinity, mask, QueryTriggerInteraction.Ignore);
                filteredHits = filterActive(sharedHits, hitCount, camera.instance.groups);
            }

            Array.Sort(filteredHits, raycastHitComparer);

            if (filteredHits.Length > 0) {
                hitObject = filteredHits[0].collider.gameObject.GetComponent<ElementReference>().reference;
            } else {
                hitObject = null;
            }
        } else {
            hitObject = null;
        }

        // A forwarding element hands the hit to the first element whose last name part equals
        // forwardId. The redirect happens only if that target is usable and visible; otherwise the
        // original hit stays.
        if (hitObject != null && hitObject.forwardId != string.Empty) {
            for (int i = 0; i < elementCount; i++) {
                string[] parts = elements[i].name.Split('.');
                if (hitObject.forwardId == parts[parts.Length - 1]) {
                    if (elements[i].usable && elements[i].visible) {
                        hitObject = elements[i];
                    }
                    break;
                }
            }
        }
    }

    // Update is called once per frame
    void Update() {
        AudioPlayer.update();

        bool topLevelUiActive = false;

        // The black fade-in lasts about 1.33 seconds; at 0.5 seconds alpha is 0.625. After
        // finishLevel, a warm overlay fades in over about 0.83 seconds and catches UI raycasts.
        float overlayAlpha = Mathf.Clamp01(1f - (Time.time - levelStartTimestamp) * 0.75f);
        if (overlayAlpha <= 0) {
            float overlayAlphaEnd = levelEndTimestamp < 0f ? 0f : Mathf.Clamp01((Time.time - levelEndTimestamp) * 1.2f);
            if (overlayAlphaEnd <= 0f) {
                InGameUI.screenOverlay.gameObject.SetActive(false);
                InGameUI.screenOverlay.raycastTarget = false;
            } else {
                InGameUI.screenOverlay.gameObject.SetActive(true);
                InGameUI.screenOverlay.color = new Color(1f, 0.84f, 0.62f, overlayAlphaEnd);
                InGameUI.screenOverlay.raycastTarget = true;
            }
        } else {
            InGameUI.screenOverlay.gameObject.SetActive(true);
            InGameUI.screenOverlay.color = new Color(0f, 0f, 0f, overlayAlpha);
            InGameUI.screenOverlay.raycastTarget = false;
        }

        // Two seconds after the level ends, level 18 goes to the Outro scene and all other levels
        // to MainMenu.
        if (Time.time - levelEndTimestamp > 2f && levelEndTimestamp > 0) {
            SceneManager.LoadScene(Menu.lastLevel == 18 ? "Outro" : "MainMenu");
        }
        
        // A full UI raycast each frame decides whether the pointer is over UI.
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll (pointerData, raycastResults);
        bool pointerOverUi = raycastResults.Count > 0; 

        // Input is blocked while an action camera, walkthrough, note flight or open note is
        // active, or while the camera is still more than 50 units from its destination.
        float remainingDistance = escapeCamera.reference == null ? 0f : Vector3.Distance(escapeCamera.via[escapeCamera.via.Length - 1].gameObject.transform.position, transform.localPosition);
        bool dragBarrier = actionCamera != null || WalkthroughSystem.isPlaying() || activeNote != null || InGameUI.note.gameObject.activeSelf || (cameraInTransition && remainingDistance > 50f);
        Ray uiRay = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
        Vector3 dragPosition = Vector3.zero;
        Vector3 dragPositionReal = Vector3.zero;
        RaycastHit hit = new RaycastHit();
        // Pointer positions come from hitting the screen quad: the local hit point times 40 feeds
        // drag math, and the world point guides a dragged item.
        int mask = 1 << LayerMask.NameToLayer("ScreenQuad");
        if (Physics.Raycast(uiRay, out hit, Mathf.Infinity, mask, QueryTriggerInteraction.Ignore)) {
            dragPositionReal = hit.point;
            dragPosition = screenQuad.transform.InverseTransformPoint(hit.point) * 40f;
        }

        // When the canvas size or FOV changes, each UI slot's screen position is cast onto the
        // screen quad to place both the game and walkthrough slot anchors. ForceUpdateCanvases
        // first makes the rect positions current.
        if (lastSize != InGameUI.canvas.GetComponent<RectTransform>().rect || lastFov != itemCamera.GetComponent<Camera>().fieldOfView) {
            Canvas.ForceUpdateCanvases();

            lastSize = InGameUI.canvas.GetComponent<RectTransform>().rect;
            lastFov = itemCamera.GetComponent<Camera>().fieldOfView;

            for (int i = 0; i < inventorySlotPositions.Length; i++) {
                Vector2 raySourcePosition = RectTransformUtility.WorldToScreenPoint(InGameUI.canvas.GetComponent<Canvas>().worldCamera, InGameUI.slots[i].GetComponent<RectTransform>().position);
                Ray rayFromCamera = GetComponent<Camera>().ScreenPointToRay(raySourcePosition);
                if (Physics.Raycast(rayFromCamera, out hit, Mathf.Infinity, mask, QueryTriggerInteraction.Ignore)) {
                    inventorySlotPositions[i].transform.position = hit.point;
                    inventorySlotPositionsWalkthrough[i].transform.position = hit.point;
                }
            }
        }

        // A selected slot fades to full alpha and spins at 30 degrees per second; the others
        // settle at 0.4. Alpha moves by at most 5 per second.
        for (int i = 0; i < InGameUI.slots.Length; i++) {
            bool selected = selectedItemIndex == i || walkthroughSelectedItem == i;

            Image slotImage = InGameUI.slots[i].GetComponent<Image>();
            slotImage.color = new Color(1f, 1f, 1f, Mathf.MoveTowards(slotImage.color.a, selected ? 1f : 0.4f, Time.deltaTime * 5f));
            InGameUI.slots[i].GetComponent<RectTransform>().localRotation = selected ? Quaternion.Euler(0f, 0f, -Time.time * 30f) : Quaternion.identity;

            Image slotImageWalk = InGameUI.slotsWalkthrough[i].GetComponent<Image>();
            slotImageWalk.color = new Color(1f, 1f, 1f, Mathf.MoveTowards(slotImageWalk.color.a, walkthroughSelectedItem == i ? 1f : 0.4f, Time.deltaTime * 5f));
            InGameUI.slotsWalkthrough[i].GetComponent<RectTransform>().localRotation = walkthroughSelectedItem == i ? Quaternion.Euler(0f, 0f, -Time.time * 30f) : Quaternion.identity;
        }

        if (InGameUI.note.gameObject.activeSelf) {
            topLevelUiActive = true;
        }

        if (activeNote != null) {
            topLevelUiActive = true;

            // The gameplay UI fades out while a note flies toward the screen.
            InGameUI.gameplay.GetComponent<CanvasGroup>().alpha = Mathf.MoveTowards(InGameUI.gameplay.GetComponent<CanvasGroup>().alpha, 0f, Time.deltaTime * 5f);

            // The lerps use t × 2, so the flight ends after 0.5 seconds; the note is hidden and
            // cleared after 1 second.
            float t = Time.time - activeNoteTimestamp;
            activeNote.gameObject.transform.position = Vector3.Lerp(activeNotePosition, screenQuad.transform.position, t * 2f);
            activeNote.gameObject.transform.localScale = Vector3.Lerp(activeNoteScale, activeNoteScaleTarget, t * 2f);
            activeNote.gameObject.transform.rotation = Quaternion.Slerp(activeNoteRotation, Quaternion.LookRotation(-screenQuad.transform.forward), t * 2f);

            if (t > 1f) {
                activeNote.visible = false;
                activeNote = null;
            }
        }

        FingerState fingerState = FingerState.None;

        // Middle click only logs the name of the element under the pointer.
        if (Input.GetMouseButtonDown(2)) {
            syncHitObject(uiRay);
            if (hitObject != null) {
                Debug.Log(hitObject.gameObject.name);
            }
        }

        // Logic to stop drag-through preventions

        if (Input.GetMouseButtonDown(0)) {
            // Every press is counted, even under a barrier; see downClickId.
            currentClickId++;
        }

        if (Input.GetMouseButtonDown(0) && !dragBarrier) {
            downClickId = currentClickId;
            dispatchedDragEnd = false;
            lastDrag = new Vector3(-1, -1, -1);

            // The hit is refreshed before focus is chosen, so it reflects the press point.
            syncHitObject(uiRay);

            draggingItemIndex = -1;

            if (pointerOverUi) {
                Debug.Log(raycastResults[0]);
                // In mode 1, tapping a filled slot toggles its selection; in mode 0 it starts
                // dragging that item.
                foreach (RaycastResult result in raycastResults) {
                    int resultIndex = Array.IndexOf(InGameUI.slots, result.gameObject);
                    if (resultIndex != -1 && inventory[resultIndex] != null) {
                        if (inventoryMode == 1) {
                            if (selectedItemIndex == resultIndex) {
                                selectedItemIndex = -1;
                                AudioPlayer.play2D(new Sound(AudioLib.itemDeselect, false, 50f, 70f, 1f));
                            } else {
                                selectedItemIndex = resultIndex;
                                AudioPlayer.play2D(new Sound(AudioLib.itemSelect, false, 50f, 70f, 1f));
                            }
                        } else {
                            draggingItemIndex = resultIndex;
                        }
                    }
                }
                // A UI press focuses the placeholder, except in mode 0 with an item picked, where
                // focus stays as the previous release left it.
                if (inventoryMode == 0) {
                    if (draggingItemIndex == -1) {
                        focusObject = fakeGuiElement;
                    }
                } else {
                    focusObject = fakeGuiElement;
                }
            } else {
                focusObject = hitObject;
            }

            syncFocusedState();

            downPosition = dragPosition;
            differenceFrame = Vector3.zero;
            difference = Vector3.zero;
            differenceDistance = 0f;
            
            fingerState = FingerState.Down;

            // Grab sound plays on press unless it is already playing.
            if (focusObject != null && focusObject.soundGrab != null && !focusObject.soundGrab.isPlaying()) {
                AudioPlayer.play(focusObject.soundGrab);
            }
        } else if (Input.GetMouseButton(0) && !dragBarrier && downClickId == currentClickId) {
            dispatchedDragEnd = false;
            // differenceFrame is the movement since difference was last updated. Example: press at
            // x 10, old difference 2, now at x 7: 10 - 2 - 7 = 1, and difference becomes 3.
            differenceFrame = downPosition - difference - dragPosition;
            differenceDistance += differenceFrame.magnitude;
            
            // difference changes only when the mouse actually moved.
            if (Input.mousePosition != lastDrag) {
                difference = downPosition - dragPosition;
                lastDrag = Input.mousePosition;
            }

            processEvent(InteractionEventType.Drag);
            fingerState = FingerState.Moving;
        } else if (Input.GetMouseButtonUp(0) && !dragBarrier && downClickId == currentClickId) {
            // The back button state is taken at release so it reflects stack changes the gesture
            // may cause.
            backButtonActiveCurrent = (cameraStack.Count > cameraStackLockIndex || canBeRecentered()) && actionCamera == null && (!cameraInTransition || cameraSignalPop == 0);
            dispatchedDragEnd = true;
            lastDrag = new Vector3(-1, -1, -1);

            // In mode 1 a press that began on UI keeps its placeholder focus and does not
            // re-raycast.
            if (inventoryMode == 0 || focusObject != fakeGuiElement) {
                syncHitObject(uiRay);
                syncFocusedState();
            }

            int oldDraggingItemIndex = draggingItemIndex;
            Item oldDraggingItem = oldDraggingItemIndex != -1 ? inventory[oldDraggingItemIndex] : null;

            difference = downPosition - dragPosition;
            differenceFrame = Vector3.zero;
            
            // A release whose total path was under 1.75 units also counts as a tap and gets Up
            // before DragEnd; 1.2 gives Up then DragEnd.
            if (differenceDistance < 1.75f) {
                processEvent(InteractionEventType.Up);
            }
            
            processEvent(InteractionEventType.DragEnd);

            if (focusObject != null) {
                if (focusObject.soundSlide != null && focusObject.soundSlide.isPlaying()) {
                    focusObject.soundSlide.source.Stop();
                    focusObject.soundSlide.source.mute = false;
                }

                if (focusObject.soundRelease != null && !focusObject.soundRelease.isPlaying()) {
                    AudioPlayer.play(focusObject.soundRelease);
                }
            }

            // If the dragged item is still in its slot (not consumed by removeUsedItem during the
            // events above), its dropped pose becomes the new start and the pickup clock restarts,
            // so it eases back into the slot.
            if (oldDraggingItem != null && inventory[oldDraggingItemIndex] == oldDraggingItem) {
                oldDraggingItem.pickupTimestamp = Time.time;
                oldDraggingItem.originalPosition = oldDraggingItem.gameObject.transform.localPosition;
                oldDraggingItem.originalRotation = oldDraggingItem.gameObject.transform.localRotation;
                oldDraggingItem.originalScale = oldDraggingItem.gameObject.transform.localScale;
            }
            draggingItemIndex = -1;
            hitObject = null;
            focusObject = null;
            syncFocusedState();

            cameraMovementActive = false;

            fingerState = FingerState.Up;
        } else {
            // Runs on frames with no accepted press, hold or release. It finishes a gesture whose
            // release was blocked, with one DragEnd and a possible Up, then clears all drag state.
            backButtonActiveCurrent = (cameraStack.Count > cameraStackLockIndex || canBeRecentered()) && actionCamera == null && !cameraInTransition;
            if (focusObject != null && differenceDistance < 1.75f) {
                processEvent(InteractionEventType.Up);
            }

            if (!dispatchedDragEnd) {
                processEvent(InteractionEventType.DragEnd);
                dispatchedDragEnd = true;
            }

            if (focusObject != null) {
                if (focusObject.soundSlide != null && focusObject.soundSlide.isPlaying()) {
                    focusObject.soundSlide.source.Stop();
                }

                if (focusObject.soundRelease != null && !focusObject.soundRelease.isPlaying()) {
                    AudioPlayer.play(focusObject.soundRelease);
                }
            }

            lastDrag.x = -1;
            lastDrag.y = -1;
            lastDrag.z = -1;

            difference = Vector3.zero;
            differenceFrame = Vector3.zero;
            differenceDistance = 0f;
            draggingItemIndex = -1;
            hitObject = null;
            focusObject = null;
            syncFocusedState();
            cameraMovementActive = false;
        }

        for (int i = 0; i < elementCount; i++) {
            // The visible flag drives the GameObject; becoming visible plays the activation sound
            // once.
            if (elements[i].visible != elements[i].gameObject.activeSelf) {
                elements[i].gameObject.SetActive(elements[i].visible);

                if (elements[i].visible && elements[i].soundActivate != null && !elements[i].soundActivate.isPlaying()) {
                    AudioPlayer.play(elements[i].soundActivate);
                }
            }

            if (elements[i].usable && elements[i].soundLoop != null && !elements[i].soundLoop.isPlaying()) {
                AudioPlayer.play(elements[i].soundLoop);
            }

            // On a change in current, an element without axis samples its keyframes at current
            // (0..1), and one with axis rotates: current 0.25 about up gives 90 degrees.
            if (tryToMarkAsChange(elements[i])) {
                if (elements[i].axis == Vector3.zero) {
                    if (elements[i].instance.frames.Length > 0) {
                        ObjectFrame frame = sampleFrame(elements[i].instance.frames, elements[i].current);
                        elements[i].gameObject.transform.localPosition = frame.position;
                        elements[i].gameObject.transform.localRotation = frame.rotation;
                    }
                } else {
                    elements[i].gameObject.transform.localRotation = elements[i].originalLocalRotation * Quaternion.AngleAxis(elements[i].current * 360f, elements[i].axis);
                }
                // slideStoppedTime holds the time of the last change and slideStartedTime the time
                // of the last still frame.
                elements[i].slideStoppedTime = Time.time;
            } else {
                elements[i].slideStartedTime = Time.time;
            }

            if (elements[i].soundSlide != null) {
                Sound sound = elements[i].soundSlide;
                AudioSource audioSource = sound.source;

                // More than 0.1 seconds since the last change fades the slide sound out at 2 per
                // second. Continuous change, with no still frame in the last 0.01 seconds, raises
                // it toward its maximum at 10 per second.
                if (elements[i].slideStoppedTime > 0f && Time.time - elements[i].slideStoppedTime > 0.1f) {
                    audioSource.volume = Mathf.MoveTowards(audioSource.volume, 0f, Time.deltaTime * 2f);
                } else if (elements[i].slideStartedTime >= 0f && Time.time - elements[i].slideStartedTime > 0.01f) {
                    int clipIndex = sound.clipIndex >= 0 ? sound.clipIndex : 0;
                    float maxVolume = AudioPlayer.getSoundMaxVolume(sound, clipIndex);
                    audioSource.volume = Mathf.MoveTowards(audioSource.volume, maxVolume, Time.deltaTime * 10f);
                }

                if (!audioSource.isPlaying && audioSource.volume > 0f) {
                    AudioPlayer.play(sound);
                }
            }

            LevelBase.stateAnimate01(elements[i], true);

            // Elements with a laser longer than 10 units aim at the camera and size their beam to
            // what they hit.
            if (elements[i].laserMaxLength > 10f && elements[i].visible) {
                Vector3 forwardDirection = elements[i].gameObject.transform.right;
                Vector3 targetPosition = elements[i].gameObject.transform.right + elements[i].gameObject.transform.position;
                
                Vector3 cameraDirection = mainCamera.transform.position - elements[i].gameObject.transform.position;
                cameraDirection = elements[i].gameObject.transform.InverseTransformDirection(cameraDirection).normalized;
                
                // The beam turns about its local x axis by the angle between local up and the
                // camera direction, so its flat side faces the viewer.
                elements[i].gameObject.transform.localRotation = elements[i].originalLocalRotation * Quaternion.Euler(Vector3.Angle(Vector3.up, cameraDirection), 0, 0);

                Vector3 existingTarget = new Vector3(0f, 0f, 0f);
                // The cached target is dropped when the focused element or the last element hit
                // asks for invalidation, which forces a new raycast.
                if (!elementCache.TryGetValue(i, out existingTarget) || (focusObject != null && focusObject.invalidateLaser) || (elements[i].laserHit != null && elements[i].laserHit.invalidateLaser)) {
                    existingTarget = new Vector3(0f, 0f, 0f);
                }

                if (existingTarget != targetPosition) {
                    elementCache[i] = targetPosition;

                    // Items, slots, areas and the screen quad never stop a laser.
                    mask = ~(1 << LayerMask.NameToLayer("ItemSlot") | 1 << LayerMask.NameToLayer("Item") | 1 << LayerMask.NameToLayer("Area") | 1 << LayerMask.NameToLayer("ScreenQuad"));

                    float laserDistance = elements[i].laserMaxLength;
                    Vector3 laserHitPosition = Vector3.zero;
                    RaycastHit laserHit;
                    Vector3 laserHitNormal = Vector3.up;
                    Element elementHit = null;
                    // The ray starts 5 units along the beam so the emitter's own collider is not
                    // hit, and 5 is added back to give the full length.
                    if (Physics.Raycast(elements[i].gameObject.transform.position + (forwardDirection * 5f), forwardDirection, out laserHit, elements[i].laserMaxLength, mask)) {
                        laserDistance = laserHit.distance + 5f;
                        laserHitPosition = laserHit.point;
                        laserHitNormal = laserHit.normal;

                        ElementReference elementReference = laserHit.collider.gameObject.GetComponent<ElementReference>();
                        if (elementReference != null) {
                            elementHit = elementReference.reference;
                        }
                    }

                    elements[i].laserHit = elementHit;

                    // The hit effect is created once per laser, with a separate particle prefab
                    // for level ids 8, 6 and 18.
                    if (elements[i].laserHitEffect == null) {
                        GameObject laserHitResource = null;
                        if (levelContainer.levelId == 8) {
                            laserHitResource = Resources.Load<GameObject>("PParticlesLaserHitLevel8");
                        } else if (levelContainer.levelId == 6) {
                            laserHitResource = Resources.Load<GameObject>("PParticlesLaserHitLevel6");
                        } else if (levelContainer.levelId == 18) {
                            laserHitResource = Resources.Load<GameObject>("PParticlesLaserHitLevel18");
                        } else {
                            laserHitResource = Resources.Load<GameObject>("PParticlesLaserHit");
                        }
                        elements[i].laserHitEffect = Instantiate(laserHitResource, Vector3.zero, Quaternion.identity);
                    }

                    // A hit point of zero means nothing was hit, and the effect is hidden.
                    if (laserHitPosition != Vector3.zero) {
                        elements[i].laserHitEffect.SetActive(true);
                        elements[i].laserHitEffect.transform.position = laserHitPosition + laserHitNormal * 0.15f;
                    } else {
                        elements[i].laserHitEffect.SetActive(false);
                    }

                    Debug.DrawLine(elements[i].gameObject.transform.position, elements[i].gameObject.transform.position + forwardDirection * laserDistance, Color.red, 2f);
                    
                    float previousHeight = elements[i].gameObject.transform.localScale.y;
                    // Beam length sets x scale relative to height: distance 55 with height 2 gives
                    // 1.1.
                    elements[i].gameObject.transform.localScale = new Vector3((laserDistance / 100f) * previousHeight, previousHeight, previousHeight);
                }
            } else {
                elements[i].laserHit = null;
                if (elements[i].laserHitEffect != null) {
                    elements[i].laserHitEffect.SetActive(false);
                }
            }
        }

        // The cut begins on the next frame; the stack top is frozen as actionCamera, so the stack
        // must not be empty when showActionCamera is used.
        if (actionCameraSignal != null) {
            actionCamera = cameraStack[cameraStack.Count - 1];
            actionCameraTarget = actionCameraSignal;
            actionCameraSignal = null;
        }

        if (actionCamera != null) {
            topLevelUiActive = true;

            float cameraTime = Time.time - actionCameraTarget.timestamp;

            // Timeline with delay 0, transition 0.5 and duration 4: alpha rises 0 to 1 over 0–0.5
            // seconds, holds until 4.5, falls to 0 by 5, and then the cut ends. During a delay the
            // frame already fades in while the view stays put.
            if (cameraTime < actionCameraTarget.duration + actionCameraTarget.transition * 2 + actionCameraTarget.delay) {
                Transform actionTransform = actionCamera.reference.gameObject.transform;
                Transform targetTransform = actionCameraTarget.reference.gameObject.transform;
                float alpha = 1f;
                float frameAlpha = 1f;

                if (cameraTime < actionCameraTarget.delay) {
                    alpha = 0;
                    frameAlpha = cameraTime / (actionCameraTarget.delay + actionCameraTarget.transition);
                }

                if (cameraTime < actionCameraTarget.transition + actionCameraTarget.delay) {
                    alpha = (cameraTime - actionCameraTarget.delay) / actionCameraTarget.transition;
                    frameAlpha = cameraTime / (actionCameraTarget.delay + actionCameraTarget.transition);
                } else if (cameraTime > actionCameraTarget.duration + actionCameraTarget.transition + actionCameraTarget.delay) {
                    alpha = 1 - (cameraTime - (actionCameraTarget.duration + actionCameraTarget.transition + actionCameraTarget.delay)) / actionCameraTarget.transition;
                    frameAlpha = alpha;
                }

                if (cameraTime >= actionCameraTarget.delay) {
                    // A target more than 1 unit from the stack camera is a hard cut; a nearby one
                    // blends rotation from the stack view, look offsets included.
                    if (Vector3.Distance(actionTransform.position, targetTransform.position) > 1f) {
                        transform.position = targetTransform.position;
                        transform.rotation = targetTransform.rotation * Quaternion.Euler(0f, -90f, 0f);
                    } else {
                        transform.rotation = Quaternion.Lerp(Quaternion.Euler(0f, actionCamera.axisX, 0f) * Quaternion.Euler(actionCamera.axisY, 0f, 0f) * actionTransform.rotation * Quaternion.Euler(0f, -90f, 0f), targetTransform.rotation * Quaternion.Euler(0f, -90f, 0f), alpha);
                    }
                }

                InGameUI.actionCameraFrame.SetActive(true);
                ActionCameraFrame actionCameraFrame = InGameUI.actionCameraFrame.GetComponent<ActionCameraFrame>();
                InGameUI.actionCameraFrame.GetComponent<CanvasGroup>().alpha = frameAlpha;
                actionCameraFrame.extent = frameAlpha;
            } else {
                actionCamera = null;
                InGameUI.actionCameraFrame.SetActive(false);
            }
        }

        float cameraDeltaHint = 0f;

        if (actionCamera == null) {
            // Check for new camera signal
            while (cameraSignalPush.Count > 0 && !cameraInTransition) {
                EscapeCamera lastCamera = escapeCamera;
                escapeCamera = cameraSignalPush.Dequeue();
                escapeCamera.timestamp = Time.time;

                if (cameraStack.Count == 0) {
                    transform.rotation = escapeCamera.reference.gameObject.transform.rotation * Quaternion.Euler(0f, -90f, 0f);
                    transform.position = escapeCamera.reference.gameObject.transform.position + transform.rotation * new Vector3(0f, 0f, -30f);
                    firstCameraPush = true;
                } else {
                    cameraInTransition = true;
                    firstCameraPush = false;
                }

                // The stop joins the stack before moving, so back works once the move ends.
                cameraStack.Add(escapeCamera);
                rotationHintTimestamp = -100f;
                originalPosition = transform.position;
                originalRotation = transform.rotation;
                originalVia = 0;
                currentVelocity = 0f;
                currentTime = 0f;

                setMovementSound(lastCamera.reference, escapeCamera.reference);

                Debug.Log("Moving to: " + escapeCamera.reference.name);
            }

            // If there is no camera signal, check for camera stack pop signal
            if (cameraSignalPop > 0 && !cameraInTransition) {
                // A back on a turned rotatable camera recenters it instead of leaving it.
                if (canBeRecentered()) {
                    escapeCamera.recenter = true;
                } else {
                    EscapeCamera lastCamera = escapeCamera;
                    Element[] oldViaBack = escapeCamera.viaBack;
                    float oldDistanceOriginal = escapeCamera.distanceOriginal;
                    // Popping needs at least two entries; back keeps that through
                    // cameraStackLockIndex, which is at least 1.
                    cameraStack.RemoveAt(cameraStack.Count - 1);
                    escapeCamera = cameraStack[cameraStack.Count - 1];
                    escapeCamera.timestamp = Time.time;
                    escapeCamera.distance = oldDistanceOriginal;
                    escapeCamera.via = new Element[oldViaBack.Length];

                    // The outbound path is reversed and the returning stop is appended. viaBack
                    // [A, B, T] becomes via [B, A, P], where P is the stop being returned to.
                    for (int i = 0; i < oldViaBack.Length - 1; i++) {
                        escapeCamera.via[i] = oldViaBack[oldViaBack.Length - 2 - i];
                    }
                    escapeCamera.via[escapeCamera.via.Length - 1] = escapeCamera.reference;

                    rotationHintTimestamp = -100f;
                    originalPosition = transform.position;
                    originalRotation = transform.rotation;
                    originalVia = 0;
                    currentVelocity = 0f;
                    currentTime = 0f;
                    
                    setMovementSound(lastCamera.reference, escapeCamera.reference);
                }
                cameraSignalPop--;
                cameraInTransition = true;
            }

            // The path takes about threshold × max(1, distance / 60) seconds of eased progress.
            // Distance 120 gives 0.4 × 2 = 0.8, and with two stops each segment takes 0.4.
            float segmentThreshold = firstCameraPush || levelEndTimestamp > 0 ? 0.9f : 0.4f;
            float waitTime = 0.5f;
            float slidingDistance = Mathf.Max(1f, escapeCamera.distance / cameraDistanceThreshold);
            float remapToPercents = segmentThreshold * slidingDistance;

            currentTime = Mathf.SmoothDamp(currentTime, remapToPercents, ref currentVelocity, remapToPercents);
            float segment = remapToPercents / escapeCamera.via.Length;
            float sequenceTime = currentTime;
            cameraDeltaHint = Vector3.Distance(escapeCamera.via[escapeCamera.via.Length - 1].gameObject.transform.position, transform.localPosition);

            // While more signals wait, progress gets an extra push to finish sooner.
            if (cameraSignalPush.Count > 0 || cameraSignalPop > 0) {
                currentTime += Time.deltaTime * 0.5f;
            }

            // The transition ends within 5 units of the final stop, which allows the next queued
            // signal.
            if (cameraDeltaHint < 5f && cameraInTransition) {
                cameraInTransition = false;
            }

            // Half a second after arriving at a camera that can rotate or has a crane, the
            // rotation hint is armed.
            if (Time.time - escapeCamera.timestamp >= waitTime && rotationHintTimestamp < 0) {
                if (escapeCamera.reference.cameraType != CameraType.Fixed || escapeCamera.reference.cameraCrane != null) {
                    rotationHintTimestamp = Time.time;
                }
            }

            float camT = Mathf.Repeat(sequenceTime, segment);
            int camIndex = (int)(sequenceTime / segment);

            // Past the last segment, the index is held at the last stop with its weight at 1.
            if (camIndex >= escapeCamera.via.Length) {
                camIndex = escapeCamera.via.Length - 1;
                camT = segment;
            }

            // Recentering turns both offsets toward 0 at 150 degrees per second and ends the
            // transition once both are close to 0.
            if (escapeCamera.recenter) {
                float alignSpeed = 150f;
                escapeCamera.commitedAxisX = escapeCamera.axisX = Mathf.MoveTowards(escapeCamera.axisX, 0, Time.deltaTime * alignSpeed);
                escapeCamera.commitedAxisY = escapeCamera.axisY = Mathf.MoveTowards(escapeCamera.axisY, 0, Time.deltaTime * alignSpeed);
                
                if (LevelBase.closeEnough(escapeCamera.axisX, 0f) && LevelBase.closeEnough(escapeCamera.axisY, 0f)) {
                    cameraInTransition = false;
                    escapeCamera.recenter = false;
                }
            }

            // Entering a new segment makes the previous stop its start pose. originalVia starts at
            // 0, so camIndex is at least 1 here.
            if (originalVia != camIndex) {
                Transform previousTransform = escapeCamera.via[camIndex - 1].gameObject.transform;
                originalVia = camIndex;
                originalPosition = previousTransform.position;
                originalRotation = previousTransform.rotation * Quaternion.Euler(0f, -90f, 0f);
            }

            float cameraWeight = camT / segment;
            Transform camTransform = escapeCamera.via[camIndex].gameObject.transform;
            Quaternion endRotation = camTransform.rotation * Quaternion.Euler(0f, -90f, 0f);
            // Look offsets apply only on the last segment, as yaw around world up and then pitch.
            if (camIndex + 1 == escapeCamera.via.Length) {
                endRotation = Quaternion.Euler(0f, escapeCamera.axisX, 0f) * Quaternion.Euler(escapeCamera.axisY, 0f, 0f) * endRotation;
            }
            Vector3 moveCamPosition = Vector3.Lerp(originalPosition, camTransform.position, cameraWeight);
            Quaternion moveCamRotation = Quaternion.Lerp(originalRotation, endRotation, cameraWeight);

            for (int i = 0; i < inventory.Length; i++) {
                if (inventory[i] != null && draggingItemIndex != i) {
                    // Without a configured offset, an item is scaled to 0.5 / radius, so a radius
                    // of 2 gives 0.25 and items of any size look alike in their slots.
                    Vector3 objScale = Vector3.one * (1f / inventory[i].boundingSphere.radius * 0.5f);

                    ItemTransformOffset offset = new ItemTransformOffset(Vector3.zero, Quaternion.identity, objScale);
                    if (inventory[i].itemId < LevelBase.itemTransforms.Length) {
                        offset = LevelBase.itemTransforms[inventory[i].itemId];
                    }
                    
                    // The pickup eases position and scale over half a second; rotation snaps
                    // straight to the slot value.
                    float pickupWeight = Mathf.SmoothStep(0, 1f, (Time.time - inventory[i].pickupTimestamp) * 2f);
                    Transform itemPositionTransform = inventory[i].gameObject.transform;
                    itemPositionTransform.localPosition = Vector3.Lerp(inventory[i].originalPosition, offset.position, pickupWeight);
                    itemPositionTransform.localRotation = offset.rotation;
                    itemPositionTransform.localScale = Vector3.Lerp(inventory[i].originalScale, offset.scale, pickupWeight);
                }
            }

            if (draggingItemIndex != -1) {
                Item item = inventory[draggingItemIndex];
                Transform itemTransform = item.gameObject.transform;
                // The dragged item follows the pointer's world point on the screen quad at up to
                // 100 units per second.
                itemTransform.position = Vector3.MoveTowards(itemTransform.position, dragPositionReal, Time.deltaTime * 100f);
            }

            if (!debugFlyMode) {
                // During a shake, the camera jitters within a 0.5 unit sphere and the movement
                // sound is not updated.
                if (shakeTimestamp < 0f || Time.time - shakeTimestamp > 0f) {
                    if (movementSound != null) {
                        Sound sound = movementSound.sound;
                        // Same fade logic as slide sounds: the sound rises while the camera is
                        // more than 5 units from its stop, fades 0.1 seconds after it arrives, and
                        // stops at zero volume.
                        if (cameraDeltaHint > 5f) {
                            movementSound.stoppedTime = Time.time;
                        } else {
                            movementSound.startedTime = Time.time;
                        }

                        if (movementSound.stoppedTime > 0f && Time.time - movementSound.stoppedTime > 0.1f) {
                            sound.source.volume = Mathf.MoveTowards(sound.source.volume, 0f, Time.deltaTime * 1.5f);
                        } else if (movementSound.startedTime >= 0f && Time.time - movementSound.startedTime > 0.01f) {
                            int clipIndex = sound.clipIndex >= 0 ? sound.clipIndex : 0;
                            float maxVolume = AudioPlayer.getSoundMaxVolume(sound, clipIndex);
                            sound.source.volume = Mathf.MoveTowards(sound.source.volume, maxVolume, Time.deltaTime * 10f);
                        }

                        if (!sound.isPlaying() && sound.source.volume > 0f) {
                            AudioPlayer.play(sound);
                        }

                        if (sound.source.volume == 0f) {
                            sound.source.Stop();
                        }
                    }
                    transform.localPosition = moveCamPosition;
                } else {
                    transform.localPosition = moveCamPosition + UnityEngine.Random.insideUnitSphere * 0.5f;
                }
                transform.localRotation = moveCamRotation;
            }
        }

        // Level code gets an Update event every frame, after the camera has been placed.
        processEvent(InteractionEventType.Update);
        bool elementAcceptsDragInput = (escapeCamera.reference.cameraType == CameraType.Fixed && escapeCamera.reference.cameraCrane == null) || (focusObject != null && focusObject.dragPriority);

        // Vertical-look cameras show the Y hint fading over two seconds to a peak of 0.5. Other
        // rotatable cameras show the X hint fading over one second, with a floor of 0.2 once
        // armed.
        if (escapeCamera.reference.cameraType == CameraType.LookYP40 && actionCamera == null) {
            InGameUI.rotationHintXImage.color = new Color(1f, 1f, 1f, 0f);
            InGameUI.rotationHintYImage.color = new Color(1f, 1f, 1f, Mathf.Clamp01(1f - (Time.time - rotationHintTimestamp) * 0.5f) * 0.5f);
        } else if (!elementAcceptsDragInput && actionCamera == null) {
            InGameUI.rotationHintXImage.color = new Color(1f, 1f, 1f, Mathf.Clamp01(1f - (Time.time - rotationHintTimestamp)) * 0.5f * 0.8f + (rotationHintTimestamp >= 0 ? 0.2f : 0f));
            InGameUI.rotationHintYImage.color = new Color(1f, 1f, 1f, 0f);
        } else {
            InGameUI.rotationHintXImage.color = new Color(1f, 1f, 1f, Mathf.MoveTowards(InGameUI.rotationHintXImage.color.a, 0f, Time.deltaTime * 5f));
            InGameUI.rotationHintYImage.color = new Color(1f, 1f, 1f, Mathf.MoveTowards(InGameUI.rotationHintYImage.color.a, 0f, Time.deltaTime * 5f));
        }

        if (WalkthroughSystem.isPlaying()) {
            InGameUI.rotationHintXImage.color = new Color(1f, 1f, 1f, 0f);
            InGameUI.rotationHintYImage.color = new Color(1f, 1f, 1f, 0f);
        } else {
            // The walkthrough's selected slot is cleared whenever no walkthrough is playing.
            walkthroughSelectedItem = -1;
        }

        bool backButtonActive = isBackButtonActive();
        InGameUI.backButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, backButtonActive ? 0.9f : 0.25f);

        bool questsAvailable = LevelBase.openQuests.Count > 0;
        if (questsAvailable != InGameUI.helpButton.activeSelf) {
            InGameUI.helpButton.SetActive(questsAvailable);
        }

        // Once set above zero, this loads MainMenu two seconds later.
        if (showMenuTimestamp > 0) {
            if (Time.time - showMenuTimestamp > 2) {
                SceneManager.LoadScene("MainMenu");
            }
        }

        // The item camera is hidden during a cut or while the menu is open.
        itemCamera.SetActive(actionCamera == null && !InGameUI.menuActive);

        if (itemsWalkthrough.activeSelf != WalkthroughSystem.isPlaying()) {
            itemsWalkthrough.SetActive(WalkthroughSystem.isPlaying());
        }

        if (itemsGame.activeSelf != (!WalkthroughSystem.isPlaying() && activeNote == null && !InGameUI.note.gameObject.activeSelf)) {
            itemsGame.SetActive(!WalkthroughSystem.isPlaying() && activeNote == null && !InGameUI.note.gameObject.activeSelf);
        }

        // Adjust FOV for some screen ratios
        float screenRatio = (float)Screen.width / (float)Screen.height;
        // FOV depends on width/height: 76 at 0.75 and above, 90 at 0.5 and below, 82 at 0.5625,
        // interpolated in between. At 0.65: 82 - 6 × 0.467 ≈ 79.2.
        float fovTarget = 82f;
        if (screenRatio >= 0.75f) {
            fovTarget = 76f;
        } else if (screenRatio <= 0.5f) {
            fovTarget = 90f;
        } else if (screenRatio <= 0.5625f && screenRatio >= 0.5f) {
            fovTarget = Mathf.Lerp(90f, 82f, (screenRatio - 0.5f) / 0.0625f);
        } else if (screenRatio >= 0.5625f && screenRatio <= 0.75f) {
            fovTarget = Mathf.Lerp(82f, 76f, (screenRatio - 0.5625f) / 0.1875f);
        }

        if (GetComponent<Camera>().fieldOfView != fovTarget) {
            GetComponent<Camera>().fieldOfView = fovTarget;
        }

        if (itemCamera.GetComponent<Camera>().fieldOfView != fovTarget) {
            itemCamera.GetComponent<Camera>().fieldOfView = fovTarget;
        }

        // Gameplay UI fades out while a note or cut is on screen.
        InGameUI.gameplay.GetComponent<CanvasGroup>().alpha = Mathf.MoveTowards(InGameUI.gameplay.GetComponent<CanvasGroup>().alpha, topLevelUiActive ? 0 : 1, Time.deltaTime * 5f);
        
        float now = Time.time;
        float timeSinceHintHint = now - hintHintTimestamp;
        // The glow appears only for players with ads, who clicked help fewer than five times, in
        // the 60 to 90 second window.
        if (InGameUI.helpClicked < 5 && PlayerSave.current.showAds && timeSinceHintHint > hintDurationMin && timeSinceHintHint < hintDurationMax) {
            InGameUI.hintGlow.SetActive(true);
        } else {
            InGameUI.hintGlow.SetActive(false);
        }

        // The last argument tells the walkthrough whether the current press began over UI.
        WalkthroughSystem.update(transform, inventory, selectedItemIndex, fingerState, dragPosition, pointerOverUi && downClickId == currentClickId);
    }

    void OnGUI() {
        WalkthroughSystem.gui();

        if (drawDebugLevelSelect) {
            float y = 10.0f;
            for (int i = 0; i < elementCount; i++) {
                Element element = elements[i];
                if (element.name.StartsWith("cam")) {
                    if (GUI.Button(new Rect(10, y, 200, 20), element.name)) {
                        // Speed 1000 shrinks the path distance so the debug jump is almost
                        // instant.
                        pushCamera(element, speed: 1000f);
                    }
                    y += 20.0f;
                }
            }
        }

        if (drawDebugItems) {
            float y = 10.0f;
            for (int i = 0; i < LevelBase.items.Length; i++) {
                if (GUI.Button(new Rect(10, y, 200, 20), LevelBase.items[i])) {
                    // Takes the item by index without hiding the scene copy.
                    takeItem(i, false);
                }
                y += 20.0f;
            }
        }
    }

    /// <summary>
    /// Silences the previous movement sound and picks the one configured for this camera pair, in
    /// either order; with no match, no movement sound plays.
    /// </summary>
    private static void setMovementSound(Element camera1, Element camera2) {
        if (LevelBase.movementSounds == null) {
            return;
        }

        if (movementSound != null && movementSound.sound.source != null) {
            movementSound.sound.source.volume = 0f;
            movementSound.sound.source.Stop();
        }
        movementSound = null;

        foreach (CameraPairSound pair in LevelBase.movementSounds) {
            if ((pair.camera1 == camera1 && pair.camera2 == camera2) 
                || (pair.camera1 == camera2 && pair.camera2 == camera1)) {
                movementSound = pair;
                movementSound.stoppedTime = -1f;
                movementSound.startedTime = Time.time;
                break;
            }
        }
    }

    public static void shakeCamera(float duration = 1f) {
        // Update jitters the camera until this time is reached.
        shakeTimestamp = Time.time + duration;
    }

    public static void stopShake() {
        shakeTimestamp = -1f;
    }

    private void processEvent(InteractionEventType type) {
        if (escapeCamera.reference == null) {
            return;
        }

        if (type == InteractionEventType.Up) {
            // A tap on a usable breakable element plays its break sound, stamps each child element
            // through LevelBase.stampNow, and spawns smoke 0.9 units above. It is then marked
            // unusable, so a second tap does nothing.
            if (focusObject != null && focusObject.usable && focusObject.breakable) {
                AudioPlayer.play(focusObject.soundActivate);

                Transform elementTransform = focusObject.gameObject.transform;
                for (int i = 0; i < elementTransform.childCount; i++) {
                    ElementReference reference = elementTransform.GetChild(i).GetComponent<ElementReference>();
                    if (reference != null) {
                        LevelBase.stampNow(reference.reference, 1f, 0f, false);
                    }
                }

                GameObject smokePrefab = Resources.Load<GameObject>("Smoke");
                Instantiate(smokePrefab, focusObject.gameObject.transform.position + Vector3.up * 0.9f, Quaternion.identity);

                focusObject.usable = false;
            }

            // Any focused note is taken on tap.
            foreach (Element note in notes) {
                if (note != null && note.focused) {
                    takeNote(note);
                }
            }
        }

        bool elementAcceptsDragInput = (escapeCamera.reference.cameraType == CameraType.Fixed && escapeCamera.reference.cameraCrane == null) || (focusObject != null && focusObject.dragPriority);
        if (type == InteractionEventType.Drag || type == InteractionEventType.DragEnd) {
            // Camera dragging applies only when the current view does not pass drags to elements,
            // no item is being dragged, and the press did not start on UI.
            if (!elementAcceptsDragInput && draggingItemIndex == -1 && focusObject != fakeGuiElement) {
                if (escapeCamera.reference.cameraCrane != null) {
                    // The crane turns directly when it is the focused element on a Fixed camera,
                    // or whenever the camera type is LookCraneFree. The per-frame delta times 15
                    // degrees is clamped to the camera's limits.
                    if (focusObject == escapeCamera.reference.cameraCrane && escapeCamera.reference.cameraType == CameraType.Fixed || escapeCamera.reference.cameraType == CameraType.LookCraneFree) {
                        Vector3 eulerAngles = escapeCamera.reference.cameraCrane.gameObject.transform.eulerAngles;
                        eulerAngles.y = Mathf.Clamp(eulerAngles.y + differenceFrame.x * 15f, escapeCamera.reference.cameraMinX, escapeCamera.reference.cameraMaxX);
                        eulerAngles.x = Mathf.Clamp(eulerAngles.x - differenceFrame.y * 15f, escapeCamera.reference.cameraMinY, escapeCamera.reference.cameraMaxY);
                        escapeCamera.reference.cameraCrane.gameObject.transform.eulerAngles = eulerAngles;
                        if (type != InteractionEventType.DragEnd) {
                            rotationHintTimestamp = Time.time;
                        }
                        cameraMovementActive = true;
                        return;
                    }
                }
                
                // Camera drag starts when nothing is focused, once the drag exceeds 0.1, or if
                // already active. A small movement on an element still goes to the level.
                if (focusObject == null || difference.magnitude > 0.1f || cameraMovementActive) {
                    cameraMovementActive = true;
                    
                    if (escapeCamera.reference.cameraCrane != null) {
                        if (focusObject == escapeCamera.reference.cameraCrane || escapeCamera.reference.cameraType != CameraType.Fixed) {
                            Vector3 eulerAngles = escapeCamera.reference.cameraCrane.gameObject.transform.eulerAngles;
                            // The crane turns by the total offset times deltaTime × 60 each frame,
                            // so holding away keeps it turning: offset 0.5 at 60 fps gives 0.5
                            // degrees per frame.
                            eulerAngles.y = Mathf.Clamp(eulerAngles.y + difference.x * Time.deltaTime * 40f * 1.5f, escapeCamera.reference.cameraMinX, escapeCamera.reference.cameraMaxX);
                            escapeCamera.reference.cameraCrane.gameObject.transform.eulerAngles = eulerAngles;
                            if (type != InteractionEventType.DragEnd) {
                                rotationHintTimestamp = Time.time;
                            }
                            cameraMovementActive = true;
                            // Skips the horizontal look types but still applies vertical look
                            // below.
                            goto end;
                        }
                    }
                    
                    if (escapeCamera.reference.cameraType == CameraType.LookX50 || escapeCamera.reference.cameraType == CameraType.LookX100 || escapeCamera.reference.cameraType == CameraType.LookX200 || escapeCamera.reference.cameraType == CameraType.LookX180) {
                        // The clamp is 25 for LookX50, 50 for LookX100, 90 for LookX180 and 100 for
                        // LookX200. The drag is scaled by 20 and added to the committed offset, which
                        // is only updated on DragEnd.
                        float maxAmount = escapeCamera.reference.cameraType == CameraType.LookX100 ? 50f : 100f;
                        if (escapeCamera.reference.cameraType == CameraType.LookX50) {
                            maxAmount = 25f;
                        }
                        if (escapeCamera.reference.cameraType == CameraType.LookX180) {
                            maxAmount = 90f;
                        }
                        escapeCamera.axisX = Mathf.Clamp(escapeCamera.commitedAxisX + difference.x * 20f, -maxAmount, maxAmount);
                        if (type == InteractionEventType.DragEnd) {
                            escapeCamera.commitedAxisX = escapeCamera.axisX;
                        } else {
                            rotationHintTimestamp = Time.time;
                        }
                    }

                    end: { }

                    bool lookY180 = escapeCamera.reference.cameraType == CameraType.LookY180;
                    if (escapeCamera.reference.cameraType == CameraType.LookYP40 || lookY180) {
                        // Vertical look is limited to between 0 and 40 degrees (-90 and 90 for LookY180).
                        escapeCamera.axisY = Mathf.Clamp(escapeCamera.commitedAxisY + difference.y * 20f, lookY180 ? -90f : 0f, lookY180 ? 90f : 40f);
                        if (type == InteractionEventType.DragEnd) {
                            escapeCamera.commitedAxisY = escapeCamera.axisY;
                        } else {
                            rotationHintTimestamp = Time.time;
                        }
                    }

                    if (escapeCamera.reference.cameraType == CameraType.LookX360) {
                        // The 360 look wraps instead of clamping: committed 350 plus 1 × 20 gives
                        // 370, stored as 10.
                        escapeCamera.axisX = Mathf.Repeat(escapeCamera.commitedAxisX + difference.x * 20f, 360f);

                        if (type == InteractionEventType.DragEnd) {
                            escapeCamera.commitedAxisX = escapeCamera.axisX;
                        } else {
                            rotationHintTimestamp = Time.time;
                        }
                    }
                }
            }
        }

        // The level's own handler gets the event unless the camera is being dragged, and gets drag
        // events only when the view passes them to elements. Update events always go through.
        if (!cameraMovementActive && (elementAcceptsDragInput || (type != InteractionEventType.Drag && type != InteractionEventType.DragEnd)) || type == InteractionEventType.Update) {
            if (levelContainer.levelId - 1 < levelDelegates.Length) {
                levelDelegates[levelContainer.levelId - 1].processEvent(type);
            }
        }
    }

    /// <summary>
    /// Counting queued pushes puts the floor at the stop about to arrive, so back cannot leave it.
    /// Pending pops are cancelled.
    /// </summary>
    public static void limitCameraStackFromHere() {
        cameraStackLockIndex = cameraStack.Count + cameraSignalPush.Count;
        cameraSignalPop = 0;
    }

    public static void unlockCameraStackLimit() {
        cameraStackLockIndex = 1;
    }

    /// <summary>
    /// Only rotatable, non-360 cameras turned by more than 9 degrees in total qualify, and not
    /// while a recenter runs. Offsets 6 and 4 sum to 10, which qualifies.
    /// </summary>
    public static bool canBeRecentered() {
        if (escapeCamera.reference == null) {
            return false;
        }

        return escapeCamera.reference.cameraType != CameraType.Fixed && 
            Mathf.Abs(escapeCamera.axisX) + Mathf.Abs(escapeCamera.axisY) > 9f &&
            !escapeCamera.recenter && 
            escapeCamera.reference.cameraType != CameraType.LookX360;
    }

    public static bool isBackButtonActive() {
        return backButtonActiveCurrent;
    }

    /// <summary>
    /// Back is ignored during a cut or while any push or pop is pending.
    /// </summary>
    public static void back() {
        if (cameraStack.Count > cameraStackLockIndex || canBeRecentered()) {
            if (actionCamera == null && cameraSignalPop == 0 && cameraSignalPush.Count == 0) {
                popCamera();
            }
        }
    }

    /// <summary>
    /// Runs once per level, guarded by levelEndTimestamp. The portal push is queued before the
    /// stack is locked, so the portal becomes the floor. The inventory is emptied, completion is
    /// saved and flushed, and Update fades out and loads the next scene two seconds later.
    /// </summary>
    public static void finishLevel(Element portalCamera) {
        if (levelEndTimestamp > 0) {
            return;
        }

        Menu.finishedLastLevelSignal = true;
        if (portalCamera != null) {
            pushCamera(portalCamera);
        }
        limitCameraStackFromHere();

        for (int i = 0; i < inventory.Length; i++) {
            Item item = inventory[i];
            if (item != null) {
                Destroy(item.gameObject);
                inventory[i] = null;
            }
        }

        levelEndTimestamp = Time.time;
        PlayerSave.current.levelFinished[levelContainer.levelId - 1] = 1;
        PlayerSave.flush();

        AudioPlayer.stopSoundtrack();
        AudioPlayer.play2D(new Sound(AudioLib.portalEnter, false, 50f, 70f, 1f));

        Analytics.CustomEvent("LevelEnd_" + levelNumber);
    }
}
