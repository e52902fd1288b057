using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level runtime, all static: the rules that move an element's state, stamped animations and
/// timers, hotspots, quests, items and movement sounds. Each LevelBaseN derives from it, and its
/// level script calls these members unqualified.
/// </summary>
public class LevelBase : MonoBehaviour {
    /// <summary>
    /// Quests not solved yet, in the order hints offer them. The first one is the next hint.
    /// </summary>
    public static List<string> openQuests = new List<string>();

    /// <summary>
    /// The names of the level's Items enum, by item id.
    /// </summary>
    public static string[] items;
    /// <summary>
    /// The scene element of each item id, and the element shown for it in the inventory (the same
    /// one unless a level replaces it).
    /// </summary>
    public static Element[] itemObjects;
    public static Element[] itemAltObjects;
    public static ItemTransformOffset[] itemTransforms = new ItemTransformOffset[0];

    /// <summary>
    /// The sound played while the camera moves between the two cameras of a pair.
    /// </summary>
    public static CameraPairSound[] movementSounds;

    public static GameObject portalParticles;

    /// <summary>
    /// A level without a script has no quests and no movement sounds.
    /// </summary>
    public static void init() {
        openQuests = new List<string>();
        movementSounds = null;
    }

    public static void processEvent(InteractionEventType type) {
    }

    // State rules //

    /// <summary>
    /// Clamp keeps a value within min..max. Repeat wraps it within min..max, so with 0..1 a value
    /// of 1 becomes 0 and 1.25 becomes 0.25. LoopUntilStamped wraps like Repeat until the element
    /// is stamped, and clamps after that.
    /// </summary>
    private static float applyRepeatMode(Element element, float value) {
        RepeatMode mode = element.repeatMode;
        if (mode == RepeatMode.LoopUntilStamped) {
            mode = wasStamped(element) ? RepeatMode.Clamp : RepeatMode.Repeat;
        }

        if (mode == RepeatMode.Repeat) {
            return element.min + Mathf.Repeat(value - element.min, element.max - element.min);
        }
        return Mathf.Clamp(value, element.min, element.max);
    }

    /// <summary>
    /// Sets current to the value under the element's repeat mode. With commit, commited follows,
    /// so the next offset starts from there.
    /// </summary>
    public static void stateSet(Element element, float value, bool commit) {
        element.current = applyRepeatMode(element, value);
        if (commit) {
            element.commited = element.current;
        }
    }

    /// <summary>
    /// Sets current to commited plus offset. A drag passes its whole distance since the press and
    /// commits only on release; a per-frame step passes that frame's amount and commits each time,
    /// so the steps add up. Returns commited plus offset before the repeat mode, so a value past
    /// min comes back negative.
    /// </summary>
    public static float stateOffset(Element element, float offset, bool commit = true) {
        float value = element.commited + offset;
        stateSet(element, value, commit);
        return value;
    }

    /// <summary>
    /// Moves current towards target by speed per second.
    /// </summary>
    public static void stateTowards(Element element, float target, float speed, bool commit) {
        stateSet(element, Mathf.MoveTowards(element.current, target, speed * Time.deltaTime), commit);
    }

    /// <summary>
    /// Sets the range that the repeat mode keeps the state in.
    /// </summary>
    public static void boundsSet(Element element, float min, float max) {
        element.min = min;
        element.max = max;
    }

    // Stamps //

    /// <summary>
    /// Starts a stamped animation: after revertingTime seconds current moves from where it is now
    /// by direction per second (negative runs back), under the repeat mode, until it rests at min
    /// or max. Returns false and changes nothing when the element is already stamped with the same
    /// direction, so a call repeated every frame starts it once; a new direction restarts it from
    /// the current value. Unless playSound is false the element's activate sound plays.
    /// </summary>
    public static bool stampNow(Element element, float direction = 1f, float revertingTime = 0f, bool playSound = true) {
        if (wasStamped(element) && element.direction == direction) {
            return false;
        }

        element.stamp = Time.time;
        element.direction = direction;
        element.delay = revertingTime;
        element.currentAtStamp = element.current;

        if (playSound && element.soundActivate != null && !element.soundActivate.isPlaying()) {
            AudioPlayer.play(element.soundActivate);
        }
        return true;
    }

    public static bool wasStamped(Element element) {
        return element.stamp >= 0f;
    }

    /// <summary>
    /// Stops the stamped animation where it is. The next stampNow starts again whatever its
    /// direction.
    /// </summary>
    public static void unstamp(Element element) {
        element.stamp = -1f;
    }

    /// <summary>
    /// Whether a stamped animation is waiting out its delay or still moving towards its end.
    /// </summary>
    public static bool isAnimating(Element element) {
        if (!wasStamped(element)) {
            return false;
        }
        if (element.repeatMode == RepeatMode.Repeat) {
            return true;
        }
        return element.direction > 0f ? element.current < element.max : element.current > element.min;
    }

    /// <summary>
    /// Runs every frame for every element: it moves a stamped element along its animation and sets
    /// the material highlight to current times animateMaterialTo, as the walkthrough replays it. A
    /// zero animateMaterialTo leaves the material alone.
    /// </summary>
    public static void stateAnimate01(Element element, bool commit) {
        if (wasStamped(element)) {
            float elapsed = Time.time - element.stamp - element.delay;
            if (elapsed > 0f) {
                stateSet(element, element.currentAtStamp + element.direction * elapsed, commit);
            }
        }

        if (element.animateMaterialTo != 0f) {
            MeshRenderer renderer = element.gameObject.GetComponent<MeshRenderer>();
            renderer.material.SetFloat("_Highlight", element.current * element.animateMaterialTo);
        }
    }

    // Timers //

    /// <summary>
    /// Arms a timer. -1 marks a timer that isn't armed.
    /// </summary>
    public static void stampTimer(ref float timer) {
        timer = Time.time;
    }

    /// <summary>
    /// True on every call once duration seconds have passed since the timer was armed, and never
    /// while it is at -1. With reset, the timer goes back to -1 when it reports true, so it reports
    /// once per arming.
    /// </summary>
    public static bool waitForTimer(ref float timer, float duration, bool reset = false) {
        if (timer < 0f || Time.time - timer < duration) {
            return false;
        }
        if (reset) {
            timer = -1f;
        }
        return true;
    }

    // Hotspots //

    /// <summary>
    /// count + 1 hotspots spread evenly over 0..1, both ends included, each reaching half way to
    /// its neighbours. regularHotspots(4) gives 0, 0.25, 0.5, 0.75 and 1 with radius 0.125.
    /// </summary>
    public static Hotspot[] regularHotspots(int count) {
        Hotspot[] hotspots = new Hotspot[count + 1];
        for (int i = 0; i <= count; i++) {
            hotspots[i] = new Hotspot((float)i / count, 0.5f / count);
        }
        return hotspots;
    }

    /// <summary>
    /// The index of the first hotspot whose radius holds current, or -1 if none does.
    /// </summary>
    public static int selectedHotspot(Element element, Hotspot[] hotspots) {
        for (int i = 0; i < hotspots.Length; i++) {
            if (Mathf.Abs(element.current - hotspots[i].position) <= hotspots[i].radius) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The index of the hotspot the element belongs to: the first whose radius holds current, or
    /// else the nearest one.
    /// </summary>
    public static int pickHotspotIndex(Element element, Hotspot[] hotspots) {
        int index = selectedHotspot(element, hotspots);
        if (index != -1) {
            return index;
        }

        index = 0;
        for (int i = 1; i < hotspots.Length; i++) {
            if (Mathf.Abs(element.current - hotspots[i].position) < Mathf.Abs(element.current - hotspots[index].position)) {
                index = i;
            }
        }
        return index;
    }

    public static Hotspot pickHotspot(Element element, Hotspot[] hotspots) {
        return hotspots[pickHotspotIndex(element, hotspots)];
    }

    /// <summary>
    /// Puts the element on the hotspot at once, commited included.
    /// </summary>
    public static void currentToHotspot(Element element, Hotspot hotspot) {
        stateSet(element, hotspot.position, true);
    }

    /// <summary>
    /// Moves current towards the hotspot by at most maxDelta, landing exactly on its position
    /// (a repeating element that reaches 1 wraps to 0). commited moves by the same amount, so a
    /// drag in progress keeps its offset and a resting element stays committed where it is.
    /// </summary>
    public static void moveTowardsHotspot(Element element, Hotspot hotspot, float maxDelta) {
        float before = element.current;
        stateSet(element, Mathf.MoveTowards(element.current, hotspot.position, maxDelta), false);
        element.commited += element.current - before;
    }

    /// <summary>
    /// Whether a and b are at most epsilon apart.
    /// </summary>
    public static bool closeEnough(float a, float b, float epsilon = 0.01f) {
        return Mathf.Abs(a - b) <= epsilon;
    }

    // Quests //

    /// <summary>
    /// names are the level's quests and hintOrder the order hints offer them in; openQuests gets
    /// the names in that order.
    /// </summary>
    public static void initQuests(string[] names, string[] hintOrder) {
        openQuests = new List<string>();
        foreach (string quest in hintOrder) {
            if (Array.IndexOf(names, quest) != -1) {
                openQuests.Add(quest);
            }
        }
    }

    /// <summary>
    /// Removes the quest from openQuests. Solving it again, or a name that isn't open, does
    /// nothing.
    /// </summary>
    public static void solveQuest(string name) {
        openQuests.Remove(name);
    }

    // Items //

    /// <summary>
    /// Item ids are the values of enumType, and offsets and objects follow its order. The inventory
    /// shows each item's own element until a level puts another one in itemAltObjects.
    /// </summary>
    public static void initItems(Type enumType, ItemTransformOffset[] offsets, params Element[] objects) {
        items = Enum.GetNames(enumType);
        itemTransforms = offsets;
        itemObjects = objects;
        itemAltObjects = (Element[])objects.Clone();
    }

    /// <summary>
    /// Whether the inventory item in use (the selected one, or the one being dragged when items
    /// are dragged) is itemId, with an element hit to use it on.
    /// </summary>
    public static bool usingItem(int itemId) {
        int index = CameraControls.inventoryMode == 1 ? CameraControls.selectedItemIndex : CameraControls.draggingItemIndex;
        if (index == -1 || CameraControls.hitObject == null) {
            return false;
        }
        Item item = CameraControls.inventory[index];
        return item != null && item.itemId == itemId;
    }

    // Sounds //

    /// <summary>
    /// The pairs share one 2D source of their own, which the pool that one-shot sounds take from
    /// never hands out; only one move plays at a time.
    /// </summary>
    public static void initMovementSounds(params CameraPairSound[] sounds) {
        movementSounds = sounds;
        Sound first = sounds[0].sound;
        AudioPlayer.create3DSource(first, new GameObject("MovementSounds"));
        first.source.spatialBlend = 0f;
        foreach (CameraPairSound pair in sounds) {
            pair.sound.source = first.source;
        }
    }
}
