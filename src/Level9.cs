/*
 * Runs a puzzle level built from rotating stone parts, levers, sticks and keys. init fills the
 * static arrays, quests, items, hotspot sets and sounds, then shows camMain; processEvent then
 * handles each click (Up) and each frame (Update). A click on a rotating part stores a target
 * hotspot in that part's slot of a parallel "next hotspot" array. The per-frame code moves the
 * part toward that target, wraps a value of 1 back to 0 and clears the slot once the part stops.
 * Solution checks read the parts' current values every frame and, on a match, stamp doors or
 * flaps, open zooms and solve quests. All state is static, so init must run before processEvent.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class Level9 : LevelBase9
{
    /// <summary>
    /// Shared hotspot sets from LevelBase.regularHotspots for 4-, 6- and 8-step turns. The
    /// next-hotspot helpers index them from 0 up to the step count, so each set has at least one
    /// entry more than its step count.
    /// </summary>
    private static Hotspot[] rotObjects4Hotspots = null;
    private static Hotspot[] rotObjects6Hotspots = null;
    private static Hotspot[] rotObjects8Hotspots = null;
    /// <summary>
    /// One target per disc, indexed like boxPuzzle. Null means the disc is idle, and a click sets a
    /// target only while it is null, so clicks during a turn are ignored.
    /// </summary>
    private static Hotspot[] boxPuzzleNextHotspots = null;
    private static Element[] boxPuzzle = null;
    /// <summary>
    /// Solved angle of each disc, matched by index to boxPuzzle and compared for exact equality in
    /// checkIfBoxPuzzleSolved.
    /// </summary>
    private static float[] boxPuzzleCorrectMask = null;

    private static Element[] secondDoorLocks = null;
    private static Hotspot[] secondDoorLocksNextHotspots = null;
    /// <summary>
    /// Each lock's value at the previous frame; rotate() treats an unchanged value as the end of a
    /// turn. It starts at -1, so the first comparison cannot match a lock's starting value.
    /// </summary>
    private static float[] secondDoorLocksLastFrameCurrent = null;

    /// <summary>
    /// Button i turns monolithRotations[i]; these two arrays and monolithRotationsNextHotspots
    /// share the same 18 indexes.
    /// </summary>
    private static Element[] monolithButtons = null;
    private static Element[] monolithRotations = null;
    private static Element[] monolithRotationsWithSlots = null;
    private static Element[] allPlacedSticks = null;
    private static Element[] floorCameras = null;
    private static Hotspot[] monolithRotationsNextHotspots = null;
    /// <summary>
    /// Target for monolithRight set by the two levers; Update clears it once monolithRight reaches
    /// that position exactly.
    /// </summary>
    private static Hotspot monolithButtonsNextHotspot = null;
    /// <summary>
    /// Floor camera that leftMonolithZoom returns to. It starts at camFloor2 and becomes
    /// floorCameras[i] each time a stick is placed in slot i.
    /// </summary>
    private static Element currentRotationsCamera = null;

    // Contains all rotation indexes which can place sticks. Which means that monolith2 has rotationIndex 0, monolith6 has rotation index 1 etc..
    private static int[] monolithRotationsWithPlacedSticks = null;

    /// <summary>
    /// Marks which SolveButton quests have already fired, so each is solved once. Index i stands
    /// for slot i of monolithRotationsWithSlots.
    /// </summary>
    private static bool[] buttonsQuestSolved = null;

    private static Hotspot[] rotationPuzzleNextHotspots = null;
    private static Element[] rotationPuzzle = null;
    /// <summary>
    /// Previous-frame value of each ring, used like secondDoorLocksLastFrameCurrent and also
    /// starting at -1.
    /// </summary>
    private static float[] rotationPuzzleLastFrameCurrent = null;
    // Flags whether the ring puzzles are solved. first one - first puzzle rings, second one - second puzzle rings.
    private static bool[] rotationQuestSolved = null;

    /// <summary>
    /// Enum order is the item index. The int casts go to takeItem and usingItem, and init lists
    /// offsets and pickup elements in this same order.
    /// </summary>
    private enum Items
    {
        DoorKey,
        Key,
        Sticks
    }

    /// <summary>
    /// Quest ids. Every string passed to solveQuest must match one of these, including the
    /// SolveButton names that Update builds from a slot index.
    /// </summary>
    private static string[] quests =
    {
        "OpenBoxDoor",
        "GetScrew",
        "UseScrew",
        "OpenLeverDoor",
        "SolveButton2",
        "SolveButton3",
        "SolveButton4",
        "SolveButton6",
        "SolveButton7",
        "GetSticks",
        "UseSticks",
        "GetKey",
        "SolveRings",
        "UseKey"
    };

    /// <summary>
    /// Must run before processEvent: it fills every static array that the event code indexes and
    /// ends by pushing camMain.
    /// </summary>
    public static void init()
    {
        initLevel();

        // The same quest names are passed twice: once as the field and once as a literal in the
        // same order.
        LevelBase.initQuests(quests, new string[] {
            "OpenBoxDoor",
            "GetScrew",
            "UseScrew",
            "OpenLeverDoor",
            "SolveButton2",
            "SolveButton3",
            "SolveButton4",
            "SolveButton6",
            "SolveButton7",
            "GetSticks",
            "UseSticks",
            "GetKey",
            "SolveRings",
            "UseKey" });

        // Two ring-pair flags and seven slot flags; seven matches the slot count of
        // monolithRotationsWithSlots.
        rotationQuestSolved = new bool[2];
        buttonsQuestSolved = new bool[7];

        // Offsets, enum values and pickup elements line up by position: DoorKey uses item_doorKey,
        // Key uses item_chestKeyPickup and Sticks uses item_Sticks.
        LevelBase.initItems(typeof(Items), new ItemTransformOffset[] {
            new ItemTransformOffset(-0.01f, -0.15f, 0f, -83.3f, 502.2f, 0f, 26f),
            new ItemTransformOffset(00f, 00f, 00f, 165.1f, 127.2f, 42.8f, 25f),
            new ItemTransformOffset(-0.36f, -0.61f, 0.353f, -43.79f, 508.524f, -63.501f, 25f)},
            new Element[] {item_doorKey, item_chestKeyPickup, item_Sticks});

        rotObjects4Hotspots = LevelBase.regularHotspots(4);
        rotObjects6Hotspots = LevelBase.regularHotspots(6);
        rotObjects8Hotspots = LevelBase.regularHotspots(8);

        // The next-hotspot arrays start all null, so every rotating part is idle until it is
        // clicked.
        rotationPuzzleNextHotspots = new Hotspot[4];
        boxPuzzleNextHotspots = new Hotspot[6];
        monolithRotationsNextHotspots = new Hotspot[18];
        // Six discs turn about the forward axis; boxPuzzleCorrectMask gives each disc's solved
        // angle in the same order.
        boxPuzzle = new Element[] { rotationPuzzleOne, rotationPuzzleTwo, rotationPuzzleThree,
                                    rotationPuzzleFour, rotationPuzzleFive, rotationPuzzleSix };
        foreach (Element e in boxPuzzle)
        {
            CameraControls.setElementAxis(e, Vector3.forward);
        }
        // Disc 1 must stand at 0.25 and disc 6 at 0. Because Update wraps 1 to 0, a disc that has
        // made a full turn compares as 0 here.
        boxPuzzleCorrectMask = new float[] { 0.25f, 0.5f, 0.75f, 0.5f, 0.75f, 0f };

        // Each name must be "monolith" plus a number, because the button loop parses that number.
        // The set holds monolith1 to 12 and 16 to 21; monolithstatic14 appears only in the slot
        // list.
        monolithRotations = new Element[] {monolith1, monolith2, monolith3, monolith4, monolith5, monolith6,
                                            monolith7, monolith8, monolith9, monolith10, monolith11, monolith12,
                                            monolith16, monolith17, monolith18, monolith19, monolith20, monolith21 };
        // Index - rotations with slots for which stick can be placed(2, 6, 7, 11, 14, 18, 19), value - floor index
        monolithRotationsWithSlots = new Element[] { monolith2, monolith6, monolith7, monolith11, monolithstatic14,
                                                     monolith18, monolith19 };
        // Index - rotationWithSlots index, value - placed stick renderer
        allPlacedSticks = new Element[] { placedStick2, placedStick6, placedStick7, placedStick11, placedStick14, placedStick18, placedStick19 };
        // Index - rotation index, value - floor index
        floorCameras = new Element[] { camFloor2, camFloor3, camFloor4, camFloor5, camFloor6, camFloor7, camMonolithTop };
        // Button order matches monolithRotations, so button i drives the monolith at the same
        // index.
        monolithButtons = new Element[] { button1, button2, button3, button4, button5, button6, button7, button8, button9 ,button10 ,
                                          button11 ,button12 , button16, button17, button18, button19 ,button20 ,button21};

        rotationPuzzle = new Element[] { firstPuzzleSmallRotation, firstPuzzleBigRotation, secondPuzzleSmallRotation, secondPuzzleBigRotation };
        rotationPuzzleLastFrameCurrent = new float[4];
        for (int i = 0; i < rotationPuzzle.Length; i++)
        {
            CameraControls.setElementAxis(rotationPuzzle[i], Vector3.forward);
            // Each ring starts on a random 8-step hotspot. Random.Range with int bounds excludes
            // the upper bound, so the index is 1 to 5 and no ring starts at hotspot 0, 6 or 7.
            rotationPuzzle[i].current = rotationPuzzle[i].commited = rotObjects8Hotspots[UnityEngine.Random.Range(1, 6)].position;
            rotationPuzzleLastFrameCurrent[i] = -1;
        }

        // Listed Two, One, Three. rotate() checks index 0 (lockSecondDoorTwo) against 0.5 and the
        // other two against 0.83.
        secondDoorLocks = new Element[] { lockSecondDoorTwo, lockSecondDoorOne, lockSecondDoorThree };
        secondDoorLocksLastFrameCurrent = new float[] { -1, -1, -1 };
        secondDoorLocksNextHotspots = new Hotspot[3];

        currentRotationsCamera = camFloor2;

        key.visible = false;

        // Slot 0 (monolith2) begins with its stick in place, so monolith2's button is blocked from
        // the start; -1 marks an empty slot. The loop below hides every placed stick except slot
        // 0's.
        monolithRotationsWithPlacedSticks = new int[] { 02, -1, -1, -1, -1, -1, -1 };
        for (int i = 1; i < allPlacedSticks.Length; i++)
        {
            allPlacedSticks[i].visible = false;
        }

        // Every floor camera except the last one, camMonolithTop, gets LookX100.
        for (int i = 0; i < floorCameras.Length - 1; i++)
        {
            floorCameras[i].cameraType = CameraType.LookX100;
        }

        // These zooms open only after a puzzle is solved: RightSideZoom with the lock door,
        // chestZoom with the rings and boxPuzzleZoomInside with the discs.
        RightSideZoom.usable = chestZoom.usable = false;
        camMain.cameraType = camInner.cameraType = CameraType.Fixed;
        boxPuzzleZoomInside.usable = false;

        // The cast is needed because Instantiate on a Resources.Load result returns
        // UnityEngine.Object. Parenting with worldPositionStays false keeps the prefab's local
        // transform under portalEnergy. The particles stay inactive until the chest key is placed.
        LevelBase.portalParticles = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("PortalParticles"));
        LevelBase.portalParticles.transform.SetParent(portalEnergy.gameObject.transform, false);

        LevelBase.portalParticles.SetActive(false);

        // The chest key, energy and portal stay hidden or unusable until the Key item is used on
        // placeKey.
        chestKey.visible = false;
        portalEnergy.visible = false;
        portal.usable = false;

        // Initialize object sounds
        chestKey.soundActivate = new Sound(AudioLib.gateStoneInsert, false, 50, 70);
        portal.soundLoop = new Sound(AudioLib.portalAmbience, true, 50, 70);
        portalEnergy.soundActivate = new Sound(AudioLib.portalOpen, false, 50, 70);

        rotationPuzzleOne.soundSlide = new Sound(AudioLib.stoneSlide, true, 50, 70);
        rotationPuzzleTwo.soundSlide = new Sound(AudioLib.stoneSlide, true, 50, 70);
        rotationPuzzleSix.soundSlide = new Sound(AudioLib.stoneSlide, true, 50, 70);
        rotationPuzzleFive.soundSlide = new Sound(AudioLib.stoneSlide, true, 50, 70);
        rotationPuzzleFour.soundSlide = new Sound(AudioLib.stoneSlide, true, 50, 70);
        rotationPuzzleThree.soundSlide = new Sound(AudioLib.stoneSlide, true, 50, 70);

        key.soundActivate = new Sound(AudioLib.stoneScrew, false, 50, 70);
        boxPuzzleDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50, 70);
        doorWithKey.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50, 70);
        secondDoorLeftWing.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50, 70);
        lockSecondDoorOne.soundSlide = new Sound(AudioLib.stoneSlide, true, 50, 70);
        lockSecondDoorTwo.soundSlide = new Sound(AudioLib.stoneSlide, true, 50, 70);
        lockSecondDoorThree.soundSlide = new Sound(AudioLib.stoneSlide, true, 50, 70);
        monolithRight.soundSlide = new Sound(AudioLib.earthquake, true, 300, 300, 0.8f);
        // Every monolith in LevelBase9.monolithList gets a looping slide sound, and every stick in
        // placedStickList gets an insert sound.
        foreach (Element e in LevelBase9.monolithList)
        {
            e.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 140, 150);
        }

        foreach (Element e in LevelBase9.placedStickList)
        {
            e.soundActivate = new Sound(AudioLib.stickStoneInsert, 0.4f);
        }

        mainDoorRightWing.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50, 70);
        firstPuzzleSmallRotation.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, 0.6f);
        firstPuzzleBigRotation.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, 0.6f);
        secondPuzzleSmallRotation.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, 0.6f);
        secondPuzzleBigRotation.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, 0.6f);
        leverUp.soundActivate = new Sound(AudioLib.lever, 0.6f);
        leverDown.soundActivate = new Sound(AudioLib.lever, 0.6f);
        flap.soundSlide = new Sound(AudioLib.stoneCaseSlide, 0.6f);

        // Each pair sets the sound played when moving between two cameras; the first pair starts
        // from null.
        LevelBase.initMovementSounds(new CameraPairSound[] {
            new CameraPairSound(        null, camMain, new Sound(AudioLib.sandWalk, true, 50, 70)),
            new CameraPairSound(     camMain, camDoorWithKey, new Sound(AudioLib.sandWalk, true, 50, 70)),
            new CameraPairSound(     camMain, camBoxPuzzleHints, new Sound(AudioLib.sandRun, true, 50, 70)),
            new CameraPairSound(     camMain, camBoxPuzzle, new Sound(AudioLib.sandRun, true, 50, 70)),
            new CameraPairSound(camBoxPuzzle, camBoxPuzzleInside, new Sound(AudioLib.sandWalk, true, 50, 70)),
            new CameraPairSound(camBoxPuzzleHints, camRightSideLevelrs, new Sound(AudioLib.sandWalk, true, 50, 70)),
            new CameraPairSound(camDoorWithKey, camInner, new Sound(AudioLib.sandWalk, true, 50, 70)),
            new CameraPairSound(      camInner, camSecondDoorRotHint, new Sound(AudioLib.stoneWalk, true, 50, 70)),
            new CameraPairSound(      camInner, camLeftMonolith, new Sound(AudioLib.stoneWalk, true, 50, 70)),
            new CameraPairSound(      camInner, cam1stRotationPuzzle, new Sound(AudioLib.sandRun, true, 50, 70)),
            new CameraPairSound(      camInner, cam2ndRotationPuzzle, new Sound(AudioLib.sandRun, true, 50, 70)),
            new CameraPairSound(      camInner, camSteps, new Sound(AudioLib.stoneRun, true, 50, 70)),
            new CameraPairSound(       camSteps, camChest, new Sound(AudioLib.stoneRun, true, 50, 70)),
            new CameraPairSound(      camInner, camFloor2, new Sound(AudioLib.stoneRun, true, 50, 70))});

        // Pushed last, after every array the event code reads has been filled.
        CameraControls.pushCamera(camMain);
    }

    /// <summary>
    /// Up is a click: it reacts to whatever element is focused or hit. Update runs every frame: it
    /// advances rotations and runs the solution checks.
    /// </summary>
    public static void processEvent(InteractionEventType type)
    {
        if (type == InteractionEventType.Up)
        {
            // These are separate ifs rather than else-ifs, so every focused zoom is tested on the
            // same click.
            if (boxPuzzleZoom.focused)
                CameraControls.pushCamera(camBoxPuzzle);

            if (boxPuleHintsZoom.focused)
                CameraControls.pushCamera(camBoxPuzzleHints);

            if (doorWithKeyZoom.focused)
                CameraControls.pushCamera(camDoorWithKey);

            if (innerZoom.focused)
                CameraControls.pushCamera(camInner);

            if (leftMonolithZoom.focused)
            {
                // Returns to the floor last reached by a stick. camMonolithTop is always pushed
                // with camMonolithTopVia, here and wherever a stick moves the view there.
                if (currentRotationsCamera == camMonolithTop)
                {
                    CameraControls.pushCamera(camMonolithTop, camMonolithTopVia, 1.5f);
                }
                else
                {
                    CameraControls.pushCamera(currentRotationsCamera);
                }
            }
            if (RightSideZoom.focused)
                CameraControls.pushCamera(camRightSideLevelrs);

            if (firstRotationPuzzleZoom.focused)
                CameraControls.pushCamera(cam1stRotationPuzzle, null, 1.5f);

            if (secondRotationPuzzleZoom.focused)
                CameraControls.pushCamera(cam2ndRotationPuzzle, null, 1.5f);

            if (secondDoorRotationHintZoom.focused)
                CameraControls.pushCamera(camSecondDoorRotHint);

            if (stepsZoom.focused)
                CameraControls.pushCamera(camSteps, null, 1.5f);

            if (chestZoom.focused)
                CameraControls.pushCamera(camChest, null, 2.0f);

            if (boxPuzzleZoomInside.focused)
                CameraControls.pushCamera(camBoxPuzzleInside, null, 1.0f);


            // Picking up an item solves its quest; note that the DoorKey pickup solves GetScrew.
            if (item_chestKeyPickup.focused)
            {
                CameraControls.takeItem(item_chestKeyPickup, (int)Items.Key, true);
                LevelBase.solveQuest("GetKey");
            }

            if (item_doorKey.focused)
            {
                CameraControls.takeItem(item_doorKey, (int)Items.DoorKey, true);
                LevelBase.solveQuest("GetScrew");
            }

            if (item_Sticks.focused)
            {
                CameraControls.takeItem(item_Sticks, (int)Items.Sticks, true);
                LevelBase.solveQuest("GetSticks");
            }

            // Locks accept clicks only while the lock door is unstamped, and a lock that is
            // already turning keeps its current target.
            if (!LevelBase.wasStamped(secondDoorLeftWing))
            {
                for (int i = 0; i < secondDoorLocks.Length; i++)
                {
                    if (secondDoorLocks[i].focused && secondDoorLocksNextHotspots[i] == null)
                    {
                        secondDoorLocksNextHotspots[i] = getNextRotationHotspot6(secondDoorLocks[i]);
                    }
                }
            }

            // A lever reacts only near an end (below 0.1 or above 0.9), so clicks mid-throw are
            // ignored. Down steps monolithRight forward and Up steps it back. The camera shakes
            // unless monolithRight already sits at that lever's end: 1 for Down, 0 for Up.
            if (leverDown.focused)
            {
                if (leverDown.current < 0.1f || leverDown.current > 0.9f)
                {
                    monolithButtonsNextHotspot = getNextRotationHotspot4(monolithRight);
                    if (monolithRight.current != 1f)
                    {
                        CameraControls.shakeCamera(0.3f);
                    }

                    // Example: a lever at 0.05 is stamped with 1, and one at 0.95 with -1.
                    LevelBase.stampNow(leverDown, leverDown.current < 0.5f ? 1 : -1, 0);
                }

            }

            if (leverUp.focused)
            {
                if (leverUp.current < 0.1f || leverUp.current > 0.9f)
                {
                    monolithButtonsNextHotspot = getNextRotationHotspot4(monolithRight, false);
                    if (monolithRight.current != 0f)
                    {
                        CameraControls.shakeCamera(0.3f);
                    }
                    LevelBase.stampNow(leverUp, leverUp.current < 0.5f ? 1 : -1, 0);
                }
            }

            // A click starts a quarter step on each focused, idle disc.
            for (int i = 0; i < boxPuzzle.Length; i++)
            {
                if (boxPuzzle[i].focused && boxPuzzleNextHotspots[i] == null)
                    boxPuzzleNextHotspots[i] = getNextRotationHotspot4(boxPuzzle[i]);
            }

            // Using DoorKey on keyPlacement1 shows the key, consumes the item, opens doorWithKey
            // and solves UseScrew.
            if (usingItem((int)Items.DoorKey) && keyPlacement1.focused)
            {
                key.visible = true;
                CameraControls.removeUsedItem();
                LevelBase.stampNow(doorWithKey, 1, 0.25f);
                LevelBase.solveQuest("UseScrew");
            }

            // Button i turns monolithRotations[i] one step forward. Nothing happens if that
            // monolith's number is already in monolithRotationsWithPlacedSticks or the monolith is
            // still turning.
            for (int i = 0; i < monolithButtons.Length; i++)
            {
                // Example: "monolith16" gives 16. A name that is not "monolith" plus digits makes
                // Int32.Parse throw FormatException, and this parse runs for every button on every
                // click.
                int dependIndex = Int32.Parse(monolithRotations[i].name.Replace("monolith", string.Empty));

                if (monolithButtons[i].focused && !monolithRotationsWithPlacedSticks.Contains(dependIndex) && monolithRotationsNextHotspots[i] == null)
                {
                    LevelBase.stampNow(monolithButtons[i], monolithButtons[i].current < 0.5f ? 1 : -1, 0);
                    // Index 7 (button8) still moves its button, but it never turns monolith8 or
                    // shows an action camera.
                    if (i != 7)
                    {
                        monolithRotationsNextHotspots[i] = getNextRotationHotspot4(monolithRotations[i]);
                        // Indexes 0 to 11 are monolith1 to monolith12 and use the bottom action
                        // camera; indexes 12 to 17 are monolith16 to monolith21 and use the top
                        // one.
                        if (i <= 11)
                        {
                            CameraControls.showActionCamera(camActionMonolithBot, 0.1f);
                        }
                        else
                        {
                            CameraControls.showActionCamera(camActionMonolithTop, 0.1f);
                        }
                    }
                }
            }

            // A stick goes into slot i when the Sticks item is in use, the slot was hit and its
            // monolith stands at the angle canStickBePlaced requires. Otherwise, a focused slot
            // that already holds a stick just moves the view to its floor.
            for (int i = 0; i < monolithRotationsWithSlots.Length; i++)
            {
                // Placing sticks and moving to a new floor if stick is placed
                if (usingItem((int)Items.Sticks) && monolithRotationsWithSlots[i].hit && canStickBePlaced(i))
                {
                    // Get index for rotation on a monolith
                    if (!monolithRotationsWithSlots[i].name.Contains("static"))
                    {
                        // Stores the monolith number, so "monolith11" gives 11 and blocks that
                        // monolith's button. The static name needs its own prefix: removing only
                        // "monolith" from "monolithstatic14" leaves "static14", which Int32.Parse
                        // rejects.
                        monolithRotationsWithPlacedSticks[i] = Int32.Parse(monolithRotationsWithSlots[i].name.Replace("monolith", string.Empty));
                    }
                    else
                    {
                        monolithRotationsWithPlacedSticks[i] = Int32.Parse(monolithRotationsWithSlots[i].name.Replace("monolithstatic", string.Empty));
                    }

                    allPlacedSticks[i].visible = true;
                    // Slot i leads to floorCameras[i], and the last slot leads to camMonolithTop.
                    currentRotationsCamera = floorCameras[i];

                    if (currentRotationsCamera == camMonolithTop)
                    {
                        CameraControls.replaceCamera(camMonolithTop, camMonolithTopVia);
                    }
                    else
                    {
                        CameraControls.replaceCamera(currentRotationsCamera);
                    }
                    // Only the last slot (monolith19) consumes the Sticks item and solves
                    // UseSticks, so the item stays in use through the earlier placements.
                    if (i == 6 && usingItem((int)Items.Sticks))
                    {
                        CameraControls.removeUsedItem();
                        LevelBase.solveQuest("UseSticks");
                    }
                }
                else if (monolithRotationsWithSlots[i].focused && allPlacedSticks[i].visible)
                {
                    // Moving to "sticked" floor
                    if (floorCameras[i] == camMonolithTop)
                    {
                        CameraControls.pushCamera(camMonolithTop, camMonolithTopVia, 1.5f);
                    }
                    else
                    {
                        CameraControls.pushCamera(floorCameras[i]);
                    }
                }
            }

            /* Make all Focused "Zoom" rings picked up and ready to use;
                   * Focused "Zoom" triggers a code, that changes next hotspot for each ring */
            for (int i = 0; i < rotationPuzzle.Length; i++)
            {
                // A click starts one 8-step move on each focused, idle ring.
                if (rotationPuzzle[i].focused && rotationPuzzleNextHotspots[i] == null)
                {
                    rotationPuzzleNextHotspots[i] = getNextRotationHotspot8(rotationPuzzle[i]);
                }
            }


            // Entering the portal finishes the level through camThroughPortal and mutes the
            // portal's ambience loop.
            if (portal.focused)
            {
                CameraControls.finishLevel(camThroughPortal);
                portal.soundLoop.source.mute = true;
            }

            // Opens a portal and stops keyUsing loop
            if (usingItem((int)Items.Key) && placeKey.hit)
            {
                // The rest depends on stampNow's result, so the portal, energy and particles
                // switch on only when the chest-key stamp succeeds.
                if (LevelBase.stampNow(chestKey, 2, 0))
                {
                    portal.usable = true;
                    placeKey.usable = false;

                    CameraControls.removeUsedItem();

                    chestKey.visible = true;
                    portalEnergy.visible = true;

                    if (LevelBase.portalParticles)
                    {
                        LevelBase.portalParticles.SetActive(true);
                    }
                    LevelBase.solveQuest("UseKey");
                }
            }
        }
        else if (type == InteractionEventType.Update)
        {
            // Processing rotating Objects
            rotate();

            /* If not stamped, change rotations;
            * Every rotation run a method that resets next hotspots when some rings do a
            * full rotation. */
            if (!LevelBase.wasStamped(boxPuzzleDoor))
            {
                // Each moving disc advances by a frame step of 0.5 * deltaTime toward its target.
                for (int i = 0; i < boxPuzzle.Length; i++)
                {
                    if (boxPuzzleNextHotspots[i] != null)
                    {
                        LevelBase.moveTowardsHotspot(boxPuzzle[i], boxPuzzleNextHotspots[i], 0.5f * Time.deltaTime);
                    }

                    // A disc has arrived when current*100 is a multiple of 25. Example: 0.5 gives
                    // 50 and clears the target, while 0.37 gives 37 with remainder 12, so the disc
                    // keeps moving. Reaching 1 resets the value to 0. The check also runs on idle
                    // discs, where clearing a null target changes nothing.
                    if ((boxPuzzle[i].current * 100) % 25 == 0)
                    {
                        if (boxPuzzle[i].current == 1)
                        {
                            boxPuzzle[i].current = 0;
                        }
                        boxPuzzleNextHotspots[i] = null;
                    }
                }
                // Runs every frame until the disc door is stamped.
                checkIfBoxPuzzleSolved();
            }

            if (monolithButtonsNextHotspot != null)
            {
                LevelBase.moveTowardsHotspot(monolithRight, monolithButtonsNextHotspot, 0.5f * Time.deltaTime);

                // Exact equality: the target is cleared only when moveTowardsHotspot lands
                // precisely on the hotspot's position.
                if (monolithRight.current == monolithButtonsNextHotspot.position)
                    monolithButtonsNextHotspot = null;
            }

            // Checks if all buttons are in there right position
            // and set correct flags to quests
            for (int i = 0; i < 7; i++)
            {
                // Only slots 1, 2, 3, 5 and 6 have quests: i+1 gives SolveButton2, 3, 4, 6 and 7,
                // matching the quest list. A flag is set once canStickBePlaced holds and stays set
                // even if the monolith turns away.
                if (canStickBePlaced(i) && !buttonsQuestSolved[i] && i != 0 && i != 4)
                {
                    buttonsQuestSolved[i] = true;
                    LevelBase.solveQuest("SolveButton" + (i + 1));
                }
            }

            // The all-zero ring check stops once the main door's right wing is stamped.
            if (!LevelBase.wasStamped(mainDoorRightWing))
            {
                checkIfRotationPuzzleIsSolved();
            }

            if (!LevelBase.wasStamped(flap))
            {
                // This is a second ring arrangement, independent of the all-zero one. Rings at
                // 0.125, 0.375, 0.75 and 0.25 stamp the flap, show the inside view and make note3
                // usable. The check stops once the flap is stamped.
                bool solved = true;
                if (rotationPuzzle[0].current != 0.125f)
                {
                    solved = false;
                }
                if (rotationPuzzle[1].current != 0.375f)
                {
                    solved = false;
                }
                if (rotationPuzzle[2].current != 0.75f)
                {
                    solved = false;
                }
                if (rotationPuzzle[3].current != 0.25f)
                {
                    solved = false;
                }

                if (solved)
                {
                    CameraControls.showActionCamera(camBoxPuzzleInside, 2.0f, 0.25f);
                    LevelBase.stampNow(flap, 1, 0.5f);
                    note3.usable = true;
                }
            }
        }
    }

    // Checks if sticks can be placed. Rotation index depends on rotation index for MonolithN
    // Example: monolithRotationsWithSlots[0] is the rotation element for monolith 'monolith2'
    // And it has a rotation index == 0f
    private static bool canStickBePlaced(int rotationIndex)
    {
        // Required angle per slot: 0 for slots 0 and 4, 0.5 for 1 and 3, 0.75 for 2 and 5, 0.25
        // for 6. The comparisons are exact, so a monolith still turning fails. Negative indexes
        // and those past 7 return false.
        if (rotationIndex == 0)
        {
            return monolithRotationsWithSlots[rotationIndex].current == 0f;
        }
        if (rotationIndex == 1)
        {
            return monolithRotationsWithSlots[rotationIndex].current == 0.5f;
        }
        if (rotationIndex == 2)
        {
            return monolithRotationsWithSlots[rotationIndex].current == 0.75f;
        }
        if (rotationIndex == 3)
        {
            return monolithRotationsWithSlots[rotationIndex].current == 0.5f;
        }
        if (rotationIndex == 4)
        {
            return monolithRotationsWithSlots[rotationIndex].current == 0f;
        }
        if (rotationIndex == 5)
        {
            return monolithRotationsWithSlots[rotationIndex].current == 0.75f;
        }
        if (rotationIndex == 6)
        {
            return monolithRotationsWithSlots[rotationIndex].current == 0.25f;
        }
        if (rotationIndex == 7)
        {
            return monolithRotationsWithSlots[rotationIndex].current == 0.25f;
        }
        return false;
    }

    /* When ayone ring is moved we have introduce a new consept of a "next hotspot", which
     * is calculated every time a ring is moved. If next hotspot is not null then
     * ring rotates to meet the next hotspot value. */
    private static void rotate()
    {
        // A lock's turn ends on the first frame its value did not change. Then a value of 1 wraps
        // to 0 and the target is cleared.
        for (int i = 0; i < secondDoorLocks.Length; i++)
        {
            if (secondDoorLocksNextHotspots[i] != null)
            {
                LevelBase.moveTowardsHotspot(secondDoorLocks[i], secondDoorLocksNextHotspots[i], 0.5f * Time.deltaTime);

                // when rotation is finished (during this update rotation was not changed) reset the hotspots
                if (secondDoorLocksLastFrameCurrent[i] == secondDoorLocks[i].current)
                {
                    if (secondDoorLocks[i].current == 1)
                        secondDoorLocks[i].current = 0;

                    secondDoorLocksNextHotspots[i] = null;
                }

                secondDoorLocksLastFrameCurrent[i] = secondDoorLocks[i].current;
            }
        }

        /* Check if rings are in correct position and open the corresponding door */
        bool solved = true;
        // This solution check runs every frame, whether or not a lock is moving.
        if (secondDoorLocks[0].current != 0.5f)
        {
            solved = false;
        }
        // The locks rest on sixths, which are not exact floats, so the value is rounded to two
        // places and compared as text. InvariantCulture keeps the decimal separator a dot under
        // any locale. Example: 0.8333 rounds to 0.83 and matches.
        if (Math.Round(secondDoorLocks[1].current, 2).ToString(CultureInfo.InvariantCulture) != "0.83")
        {
            solved = false;
        }
        if (Math.Round(secondDoorLocks[2].current, 2).ToString(CultureInfo.InvariantCulture) != "0.83")
        {
            solved = false;
        }
        // The wasStamped guard keeps the door, action camera and quest from firing again.
        // RightSideZoom becomes usable even before stampNow succeeds.
        if (solved && !LevelBase.wasStamped(secondDoorLeftWing))
        {
            RightSideZoom.usable = true;
            if (LevelBase.stampNow(secondDoorLeftWing, 1, 0.5f))
            {
                CameraControls.showActionCamera(camBoxPuzzleHints, 2.5f, 0.5f);
                LevelBase.solveQuest("OpenLeverDoor");
            }
        }

        // Monoliths finish a step with the same quarter-multiple test the discs use in Update.
        for (int i = 0; i < monolithRotations.Length; i++)
        {
            if (monolithRotationsNextHotspots[i] != null)
            {
                LevelBase.moveTowardsHotspot(monolithRotations[i], monolithRotationsNextHotspots[i], 0.5f * Time.deltaTime);

                if ((monolithRotations[i].current * 100) % 25 == 0)
                {
                    if (monolithRotations[i].current == 1)
                    {
                        monolithRotations[i].current = 0;
                    }
                    monolithRotationsNextHotspots[i] = null;
                }
            }
        }

        for (int i = 0; i < rotationPuzzle.Length; i++)
        {
            // Besides the unchanged-value test below, a ring's turn also ends the moment its value
            // is exactly 0.
            if (rotationPuzzleNextHotspots[i] != null)
            {
                LevelBase.moveTowardsHotspot(rotationPuzzle[i], rotationPuzzleNextHotspots[i], 0.5f * Time.deltaTime);

                // when rotation is finished (during this update rotation was not changed) reset the hotspots
                if (rotationPuzzleLastFrameCurrent[i] == rotationPuzzle[i].current || rotationPuzzle[i].current == 0)
                {
                    // Wrapping 1 to 0 lets the all-zero check treat a full turn as the start
                    // position.
                    if (rotationPuzzle[i].current == 1)
                        rotationPuzzle[i].current = 0;

                    rotationPuzzleNextHotspots[i] = null;
                }

                rotationPuzzleLastFrameCurrent[i] = rotationPuzzle[i].current;
            }
        }
    }

    private static Hotspot getNextRotationHotspot6(Element rotObject)
    {
        // Rounds to two places and steps one index forward from the matching sixth: 0 goes to
        // hotspot 1, 0.17 to 2, and so on up to 0.83, which goes to 6. Any other value, 1
        // included, falls through to LevelBase.pickHotspot. Example: a lock at 0.5 gets hotspot 4.
        float currentRounded = (float)Math.Round(rotObject.current, 2);
        if (Mathf.Approximately(currentRounded, 0f))
        {
            return rotObjects6Hotspots[1];
        }
        if (Mathf.Approximately(currentRounded, 0.17f))
        {
            return rotObjects6Hotspots[2];
        }
        if (Mathf.Approximately(currentRounded, 0.33f))
        {
            return rotObjects6Hotspots[3];
        }
        if (Mathf.Approximately(currentRounded, 0.5f))
        {
            return rotObjects6Hotspots[4];
        }
        if (Mathf.Approximately(currentRounded, 0.67f))
        {
            return rotObjects6Hotspots[5];
        }
        if (Mathf.Approximately(currentRounded, 0.83f))
        {
            return rotObjects6Hotspots[6];
        }
        return LevelBase.pickHotspot(rotObject, rotObjects6Hotspots);
    }

    private static Hotspot getNextRotationHotspot8(Element rotObject)
    {
        // Three decimals keep eighths such as 0.125 and 0.375 exact. The loop stops one entry
        // early so i + 1 stays in range, and a value matching the last hotspot or none falls
        // through to pickHotspot. Example: a ring matching hotspot 2 gets hotspot 3.
        float currentRounded = (float)Math.Round(rotObject.current, 3);
        for (int i = 0; i < rotObjects8Hotspots.Length - 1; i++)
        {
            if (Mathf.Approximately(currentRounded, rotObjects8Hotspots[i].position))
            {
                return rotObjects8Hotspots[i + 1];
            }
        }
        return LevelBase.pickHotspot(rotObject, rotObjects8Hotspots);
    }

    private static Hotspot getNextRotationHotspot4(Element rotObject, bool forward = true)
    {
        // Exact comparisons against quarter values: forward moves one index up and backward one
        // index down. Backward from 0 and forward from 1 have no case and, like any value between
        // quarters, fall through to pickHotspot. Example: 0.5 gives hotspot 3 forward and hotspot
        // 1 backward.
        var angle = rotObject.current;
        if (angle == 0 && forward)
        {
            return rotObjects4Hotspots[1];
        }
        if (angle == 0.25)
        {
            if (forward)
            {
                return rotObjects4Hotspots[2];
            }
            else
            {
                return rotObjects4Hotspots[0];
            }
        }
        if (angle == 0.5)
        {
            if (forward)
            {
                return rotObjects4Hotspots[3];
            }
            else
            {
                return rotObjects4Hotspots[1];
            }
        }
        if (angle == 0.75)
        {
            if (forward)
            {
                return rotObjects4Hotspots[4];
            }
            else
            {
                return rotObjects4Hotspots[2];
            }
        }
        if (angle == 1 && !forward)
        {
            return rotObjects4Hotspots[3];
        }
        return LevelBase.pickHotspot(rotObject, rotObjects4Hotspots);
    }

    /* Checks if rings are on corrent positions.
     * In 0.25 steps we can get 0; 0.25; 0.50; 0.75; 1,
     * so to get the correct value 0 mask is needed */
    private static void checkIfBoxPuzzleSolved()
    {
        // Exact comparisons with the mask, so a disc still between quarters fails. On success it
        // solves OpenBoxDoor, opens the inside zoom and stamps the door, after which Update stops
        // calling this method.
        bool solved = true;
        for (int i = 0; i < boxPuzzle.Length; i++)
        {
            if (boxPuzzle[i].current != boxPuzzleCorrectMask[i])
            {
                solved = false;
            }
        }
        if (solved)
        {
            LevelBase.solveQuest("OpenBoxDoor");
            boxPuzzleZoomInside.usable = true;
            LevelBase.stampNow(boxPuzzleDoor);
        }
    }

    /* Checks if rings are equal to 0, if yes, open a quest */
    private static void checkIfRotationPuzzleIsSolved()
    {
        // When all four rings are exactly 0 and stampNow on the right wing succeeds, it opens the
        // main door, shows the steps, enables chestZoom, stamps both locks and solves SolveRings.
        bool solved = true;
        for (int i = 0; i < rotationPuzzle.Length; i++)
        {
            if (rotationPuzzle[i].current != 0)
            {
                solved = false;
            }
        }

        if (solved && LevelBase.stampNow(mainDoorRightWing, 0.5f, 0.5f))
        {
            CameraControls.showActionCamera(camSteps, 3.0f, 0.5f);
            chestZoom.usable = true;
            LevelBase.stampNow(mainDoorLock1);
            LevelBase.stampNow(mainDoorLock2);
            LevelBase.solveQuest("SolveRings");
        }

        // Each pair flag is set once both rings of its pair, 0 and 1 or 2 and 3, are at 0. These
        // flags are only set here and are never cleared.
        if (!rotationQuestSolved[0] && rotationPuzzle[0].current == 0f && rotationPuzzle[1].current == 0f)
        {
            rotationQuestSolved[0] = true;
        }
        if (!rotationQuestSolved[1] && rotationPuzzle[2].current == 0f && rotationPuzzle[3].current == 0f)
        {
            rotationQuestSolved[1] = true;
        }
    }
}
