/*
 * Runs one puzzle level: init builds items, quests, randomly placed rotating elements, hidden
 * lasers, cameras and sounds, and processEvent then drives play from input events. It needs init
 * to run first, because every static array it reads is created there. Up events step elements to
 * their next hotspot and handle zooms, key and portal, while drags move the laser origin. Each
 * Update animates elements toward their targets and then checks every puzzle. Four pillar groups
 * open doors, all sixteen elements together open a secret flap, a laser chain opens a fifth door,
 * and the placed key powers the portal that ends the level.
 */
using System;
using UnityEngine;

public class Level11 : LevelBase11
{
    /// <summary>
    /// Hotspot rings from regularHotspots: the four-point ring drives the r pieces and the
    /// six-point ring drives the pillar elements, both at start-up and on every click.
    /// </summary>
    private static Hotspot[] hotspots4;
    private static Hotspot[] hotspots6;

    /// <summary>
    /// Quest names passed to initQuests; every solveQuest call below uses one of these exact
    /// strings.
    /// </summary>
    private static string[] quests = {
        "OpenDoor1",
        "OpenDoor2",
        "OpenDoor3",
        "OpenDoor4",
        "SetLaserPillar1",
        "SetLaserPillar2",
        "SetLaserPillar3",
        "SetLaserPillar4",
        "GetKey",
        "UseKey",
    };

    enum Items
    {
        /// <summary>
        /// Key is item index 0; it is cast to int both when taken and when checked with usingItem.
        /// </summary>
        Key,
    }

    /// <summary>
    /// The four elements of each pillar group, filled in init; each door check reads its own group.
    /// </summary>
    private static Element[] p1;
    private static Element[] p2;
    private static Element[] p3;
    private static Element[] p4;

    /// <summary>
    /// p holds the four groups in order, so p[i][j] lines up with secretSuccessMask[i][j]. r holds
    /// the three pieces the beam passes, and lasers holds the four beam segments in chain order.
    /// </summary>
    private static Element[][] p;
    private static Element[] r;
    private static Element[] lasers;

    // success masks
    private static float[][] secretSuccessMask;

    /// <summary>
    /// One flag per laser segment, so each SetLaserPillar quest is solved only once even though
    /// later segments can switch off again.
    /// </summary>
    private static bool[] setLaserQuestsDone;

    /// <summary>
    /// Found by name in init and stopped there; it plays when the fifth door opens.
    /// </summary>
    private static ParticleSystem pParticlesSand;

    public static void init()
    {
        initLevel();
        initItems(typeof(Items),
            new[]{
                new ItemTransformOffset(0, 0, 0, 165.1f, 127.2f, 42.8f, 25f),
            },
            new[]{item_chestKeyFloor}
        );
        initQuests(quests, new[]{
            "OpenDoor1",
            "OpenDoor2",
            "OpenDoor3",
            "OpenDoor4",
            "SetLaserPillar1",
            "SetLaserPillar2",
            "SetLaserPillar3",
            "SetLaserPillar4",
            "GetKey",
            "UseKey",
        });

        // Index k belongs to laser k+1; all start unsolved.
        setLaserQuestsDone = new bool[] { false, false, false, false };

        // prepare hotspots
        hotspots4 = regularHotspots(4);
        hotspots6 = regularHotspots(6);

        p1 = new Element[]{p1c1, p1c2, p1c4, p1c5};
        p2 = new Element[]{p2c1, p2c2, p2c4, p2c5};
        p3 = new Element[]{p3c1, p3c2, p3c4, p3c5};
        p4 = new Element[]{p4c1, p4c2, p4c4, p4c5};
        p = new Element[][]{p1, p2, p3, p4};

        // randomly start the elements
        for (int i = 0; i < p.Length; i++)
        {
            for (int j = 0; j < p[i].Length; j++)
            {
                CameraControls.setElementAxis(p[i][j], Vector3.up);
                // Random.Range with int bounds excludes its upper bound, so the start index runs
                // from 1 to Length − 2 and is never the first or last hotspot.
                var hs = hotspots6[UnityEngine.Random.Range(1, hotspots6.Length - 1)];
                // current, target and commited get the same value, so Update sees the element at
                // rest and does not animate it.
                p[i][j].current = p[i][j].target = p[i][j].commited = hs.position;
            }
        }

        r = new Element[]{r2, r3, r4};

        for (int i = 0; i < r.Length; i++)
        {
            CameraControls.setElementAxis(r[i], Vector3.forward);
            // The same start rule applies to the r pieces, so none starts on index 0 or the last
            // index.
            var hs = hotspots4[UnityEngine.Random.Range(1, hotspots4.Length - 1)];
            r[i].current = r[i].target = r[i].commited = hs.position;
        }

        lasers = new Element[]{laser1, laser2, laser3, laser4};

        for (int i = 0; i < lasers.Length; i++)
        {
            // All beams start hidden; Update shows laser1 once the origin reaches 1 and derives
            // the other segments from it.
            lasers[i].visible = false;
        }

        // make camera built building zoom have 50 degree view so you enter/exit a building from the intended zoom
        camBuildingThreeTop.cameraType = CameraType.LookX50;

        // show 360
        camMiddle.cameraType = CameraType.LookX360;

        camBuildingTwoTop.cameraType = CameraType.LookX50;
        camBuildingFourTop.cameraType = CameraType.LookX50;

        // Entry zooms stay hidden until Update sees the matching door at 0.9 or more.
        buildingOneEnterZoom.visible = buildingTwoEnterZoom.visible = buildingThreeEnterZoom.visible = buildingFourEnterZoom.visible = buildingFiveEnterZoom.visible = false;

        // Target layout for the secret flap, one row per pillar group and one column per element.
        // Values are sixths rounded to two places (0.17 for 1/6, 0.33 for 2/6, 0.50, 0.67, 0.83),
        // because Update rounds each current to two places before comparing.
        secretSuccessMask = new float[][] {
            new float[] { 0.67f, 0.17f, 0.33f, 0.50f },
            new float[] { 0.17f, 0.50f, 0.67f, 0.00f },
            new float[] { 0.00f, 0.33f, 0.83f, 0.67f },
            new float[] { 0.67f, 0.17f, 0.33f, 0.17f },
        };

        // prepare portal goodies
        note3.usable = false;
        // The prefab is loaded from Resources and parented to the portal energy object with its
        // local transform kept. It stays inactive until the key is placed.
        portalParticles = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("PortalParticles"));
        portalParticles.transform.SetParent(portalEnergy.gameObject.transform, false);
        portalParticles.SetActive(false);
        chestKey.visible = false;
        portalEnergy.visible = false;
        portal.usable = false;

        // -- sound
        chestKey.soundActivate = new Sound(AudioLib.gateStoneInsert, false, 50f, 70f, 1f);
        portal.soundLoop = new Sound(AudioLib.portalAmbience, true, 50f, 70f, 1f);
        portalEnergy.soundActivate = new Sound(AudioLib.portalOpen, false, 50f, 70f, 1f);

        // attach pillar rotation sounds
        foreach (var e in p1cList)
        {
            e.soundSlide = new Sound(AudioLib.stoneSlide, true, 20f, 50f, 1f);
        }
        foreach (var e in p2cList)
        {
            e.soundSlide = new Sound(AudioLib.stoneSlide, true, 20f, 50f, 1f);
        }
        foreach (var e in p3cList)
        {
            e.soundSlide = new Sound(AudioLib.stoneSlide, true, 20f, 50f, 1f);
        }
        foreach (var e in p4cList)
        {
            e.soundSlide = new Sound(AudioLib.stoneSlide, true, 20f, 50f, 1f);
        }
        p5Door.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50f, 70f, 1f);

        p1Door.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50f, 70f, 1f);
        p3Door.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50f, 70f, 1f);
        p2Door.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50f, 70f, 1f);
        p4Door.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50f, 70f, 1f);

        laserOrigin.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.5f);
        symHint.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.7f);
        flap.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.7f);

        foreach (var e in rList)
        {
            e.soundSlide = new Sound(AudioLib.stoneSlide, true, 50f, 70f, 1f);
        }

        // attach laser sounds
        foreach (var e in laserList)
        {
            e.soundLoop = new Sound(AudioLib.laserLoop, true, 35, 36, 1f);
        }
        laser1.soundActivate = new Sound(AudioLib.laserTurnOn, 0.7f);

        // Sand sounds cover moves between camMiddle and the building cameras, and stone sounds
        // cover the climbs to each top camera. The first pair has null as its source camera.
        CameraPairSound[] movementSounds = {
            new CameraPairSound(null, camMiddle, new Sound(AudioLib.sandWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camMiddle, camBuildingOne, new Sound(AudioLib.sandWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camMiddle, camBuildingTwo, new Sound(AudioLib.sandWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camMiddle, camBuildingThree, new Sound(AudioLib.sandWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camMiddle, camBuildingFour, new Sound(AudioLib.sandWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camBuildingOne, camBuildingOneTop, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camBuildingThree, camBuildingThreeTop, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camBuildingTwo, camBuildingTwoTop, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camBuildingFour, camBuildingFourTop, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camMiddle, camBuildingFive, new Sound(AudioLib.sandWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camBuildingFive, camBuildingFiveTop, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
        };
        initMovementSounds(movementSounds);

        // GameObject.Find returns null when no object has this name, and the GetComponent call
        // would then throw.
        pParticlesSand = GameObject.Find("PParticlesSand").GetComponent<ParticleSystem>();
        pParticlesSand.Stop();

        CameraControls.pushCamera(camMiddle);
    }

    // -------------------------------------------------------------------
    // - processEvent( type ):
    // -   handles all interactions with your level
    // -------------------------------------------------------------------
    public static void processEvent(InteractionEventType type)
    {
        if (type == InteractionEventType.Drag || type == InteractionEventType.DragEnd)
        {
            // Drag moves the origin without committing; only DragEnd commits, so commited changes
            // once per gesture.
            bool commit = (type == InteractionEventType.DragEnd);

            if (laserOrigin.focused)
            {
                // The vertical drag difference is scaled by −0.4, so a y difference of −1 adds 0.4
                // to the state.
                LevelBase.stateOffset(laserOrigin, CameraControls.difference.y * -0.4f, commit);

                // Once a committed drag leaves the origin past 0.65, it is stamped and made
                // unusable so it can't be dragged again. laser1 then waits in Update for current
                // to reach exactly 1.
                if (laserOrigin.commited > 0.65)
                {
                    LevelBase.stampNow(laserOrigin);
                    laserOrigin.usable = false;
                }
            }
        }
        if (type == InteractionEventType.Up)
        {
            if (symHint.focused)
            {
                LevelBase.stampNow(symHint);
            }

            if (portal.focused)
            {
                // portal.usable only becomes true once the key is placed; clicking it ends the
                // level through camThroughPortal and mutes its ambience loop.
                CameraControls.finishLevel(camThroughPortal);
                portal.soundLoop.source.mute = true;
            }

            if (item_chestKeyFloor.focused)
            {
                // The floor key goes into the inventory under item index 0, and GetKey is solved.
                CameraControls.takeItem(item_chestKeyFloor, (int)Items.Key);

                LevelBase.solveQuest("GetKey");
            }

            // && short-circuits, so stampNow on chestKey runs only when the key is in use and
            // placeKey was hit. Its result gates the rest: the portal turns usable, the placing
            // spot is locked, the key leaves the inventory, and the chest key, energy and
            // particles appear.
            if (usingItem((int)Items.Key) && placeKey.hit
                && LevelBase.stampNow(chestKey, 2f))
            {
                portal.usable = true;
                placeKey.usable = false;

                CameraControls.removeUsedItem();

                chestKey.visible = true;
                portalEnergy.visible = true;

                // Unity's object bool check skips activation if the particles object is null or
                // destroyed.
                if (portalParticles)
                {
                    portalParticles.SetActive(true);
                }

                LevelBase.solveQuest("UseKey");
            }

            if (middleZoom.focused)
            {
                CameraControls.pushCamera(camMiddle);
            }

            if (buildingOneZoom.focused)
            {
                CameraControls.pushCamera(camBuildingOne);
            }
            if (buildingTwoZoom.focused)
            {
                CameraControls.pushCamera(camBuildingTwo);
            }
            if (buildingThreeZoom.focused)
            {
                CameraControls.pushCamera(camBuildingThree);
            }
            if (buildingFourZoom.focused)
            {
                CameraControls.pushCamera(camBuildingFour);
            }
            if (buildingFiveZoom.focused)
            {
                CameraControls.pushCamera(camBuildingFive);
            }

            if (rightMidZoom.focused)
            {
                CameraControls.pushCamera(camRightMid);
            }
            if (midRightDownZoom.focused)
            {
                CameraControls.pushCamera(camMidRightDownUnder);
            }
            if (leftMidZoom.focused)
            {
                CameraControls.pushCamera(camLeftMid);
            }

            // Entrances go through one or more via cameras; these zooms are visible only after the
            // matching door reaches 0.9.
            if (buildingOneEnterZoom.focused)
            {
                CameraControls.pushCamera(camBuildingOneTop, camBuildingOneTopVia);
            }
            if (buildingTwoEnterZoom.focused)
            {
                CameraControls.pushCamera(camBuildingTwoTop, new[]{camBuildingTwoTopVia1, camBuildingTwoTopVia2});
            }
            if (buildingThreeEnterZoom.focused)
            {
                CameraControls.pushCamera(camBuildingThreeTop, camBuildingThreeTopVia);
            }
            if (buildingFourEnterZoom.focused)
            {
                CameraControls.pushCamera(camBuildingFourTop, camBuildingFourTopVia);
            }
            if (buildingFiveEnterZoom.focused)
            {
                CameraControls.pushCamera(camBuildingFiveTop, camBuildingFiveTopVia);
            }

            for (int i = 0; i < p.Length; i++)
            {
                for (int j = 0; j < p[i].Length; j++)
                {
                    // A pillar element takes a click only while at rest (current equals target),
                    // so a click during a turn is ignored and no hotspot is skipped.
                    if (p[i][j].focused && p[i][j].current == p[i][j].target)
                    {
                        setNextHotspot6(p[i][j]);
                    }
                }
            }

            for (int i = 0; i < r.Length; i++)
            {
                // Rotating pieces take a new target on every click, with no at-rest check.
                if (r[i].focused)
                    setNextHotspot4(r[i]);
            }
        }
        if (type == InteractionEventType.Update)
        {
            // laser1 appears once the origin's current is exactly 1; this code never hides it
            // again.
            if (!laser1.visible && laserOrigin.current == 1f)
                laser1.visible = true;

            for (int i = 0; i < p.Length; i++)
            {
                for (int j = 0; j < p[i].Length; j++)
                {
                    if (p[i][j].current < p[i][j].target)
                    {
                        // Current climbs by the frame time, so one unit of state takes one second.
                        p[i][j].current += Time.deltaTime;
                    }

                    // Overshoot ends a move. For an ordinary target the element snaps to it and
                    // commits: with target 0.5, current 0.49 plus a 0.02 frame gives 0.51, which
                    // snaps back to 0.5. A target of 1 means a full turn, so target, current and
                    // commited all wrap to exactly 0.
                    if (p[i][j].current > p[i][j].target)
                    {
                        if (p[i][j].target != 1f)
                        {
                            p[i][j].current = p[i][j].target;
                            p[i][j].commited = p[i][j].target;
                        }
                        else
                        {
                            p[i][j].target = 0f;
                            p[i][j].current = 0f;
                            p[i][j].commited = 0f;
                        }
                    }
                }
            }

            // The r pieces use the same stepping and wrap rule; the laser chain below reads them
            // at 0.
            for (int i = 0; i < r.Length; i++)
            {
                if (r[i].current < r[i].target)
                    r[i].current += Time.deltaTime;

                if (r[i].current > r[i].target)
                {
                    if (r[i].target != 1f)
                    {
                        r[i].current = r[i].target;
                        r[i].commited = r[i].target;
                    }
                    else
                    {
                        r[i].target = 0f;
                        r[i].current = 0f;
                        r[i].commited = 0f;
                    }
                }
            }

            // p1 puzzle
            if (!LevelBase.wasStamped(p1Door))
            {
                // Door 1 opens only when all four elements are exactly 0, the value a wrap sets;
                // the wasStamped guard skips this check once the door is stamped.
                bool finishCondition = true;
                for (int i = 0; i < p1.Length; i++)
                {
                    if (p1[i].current != 0)
                        finishCondition = false;
                }

                if (finishCondition)
                {
                    LevelBase.stampNow(p1Door);
                    LevelBase.solveQuest("OpenDoor1");
                }
            }

            // p2 puzzle
            if (!LevelBase.wasStamped(p2Door))
            {
                bool finishCondition = true;
                for (int i = 0; i < p2.Length; i++)
                {
                    if (p2[i].current != 0)
                        finishCondition = false;
                }

                if (finishCondition)
                {
                    LevelBase.stampNow(p2Door);
                    LevelBase.solveQuest("OpenDoor2");
                }
            }

            // p3 puzzle
            if (!LevelBase.wasStamped(p3Door))
            {
                bool finishCondition = true;
                for (int i = 0; i < p3.Length; i++)
                {
                    if (p3[i].current != 0)
                        finishCondition = false;
                }

                // Door 3 also opens on a fixed pattern of sixths, each within 0.01: 1/6, 4/6, 5/6
                // and 2/6 for elements 0 to 3.
                bool finishCondition2 =
                    LevelBase.closeEnough(p3[0].current, 0.1666667f, 0.01f) &&
                    LevelBase.closeEnough(p3[1].current, 0.6666667f, 0.01f) &&
                    LevelBase.closeEnough(p3[2].current, 0.8333334f, 0.01f) &&
                    LevelBase.closeEnough(p3[3].current, 0.3333333f, 0.01f);

                if (finishCondition || finishCondition2)
                {
                    LevelBase.stampNow(p3Door);
                    LevelBase.solveQuest("OpenDoor3");
                }
            }

            // p4 puzzle
            if (!LevelBase.wasStamped(p4Door))
            {
                bool finishCondition = true;
                for (int i = 0; i < p4.Length; i++)
                {
                    if (p4[i].current != 0)
                        finishCondition = false;
                }

                if (finishCondition)
                {
                    LevelBase.stampNow(p4Door);
                    LevelBase.solveQuest("OpenDoor4");
                }
            }

            // secret floor
            if (!LevelBase.wasStamped(flap))
            {
                // All sixteen elements must match their mask entries after rounding to two places;
                // for example, a current of 0.1666667 rounds to 0.17 and matches 0.17. On the
                // first miss the inner loop breaks and the outer loop skips the remaining groups.
                bool finishCondition = true;
                for (int i = 0; i < p.Length; i++)
                {
                    if (finishCondition)
                    {
                        for (int j = 0; j < p[i].Length; j++)
                        {
                            if (!Mathf.Approximately((float)Math.Round(p[i][j].current, 2), secretSuccessMask[i][j]))
                            {
                                finishCondition = false;
                                break;
                            }
                        }
                    }
                }
                
                if (finishCondition)
                {
                    // Opening the flap shows building three in an action camera and makes note3
                    // usable.
                    LevelBase.stampNow(flap, revertingTime: 0.5f);
                    CameraControls.showActionCamera(camBuildingThree, 1f, 0.25f);
                    note3.usable = true;
                }
            }

            // Entry zooms are revealed once a door is at least 0.9 open, and nothing here hides
            // them again.
            if (p1Door.current >= 0.9f)
            {
                buildingOneEnterZoom.visible = true;
            }
            if (p2Door.current >= 0.9f)
            {
                buildingTwoEnterZoom.visible = true;
            }
            if (p3Door.current >= 0.9f)
            {
                buildingThreeEnterZoom.visible = true;
            }
            if (p4Door.current >= 0.9f)
            {
                buildingFourEnterZoom.visible = true;
            }
            if (p5Door.current >= 0.9f)
            {
                buildingFiveEnterZoom.visible = true;
            }

            // The beam is a chain: each segment needs the one before it lit and its piece at 0, in
            // the order r3, r4, r2. Turning any of those pieces off 0 hides every later segment on
            // the same pass.
            laser2.visible = laser1.visible && r3.current == 0f;
            laser3.visible = laser2.visible && r4.current == 0f;
            laser4.visible = laser3.visible && r2.current == 0f;

            // The fifth door opens the first time the whole chain is lit, with an action camera on
            // building five and the sand particles.
            if (laser4.visible && !LevelBase.wasStamped(p5Door))
            {
                LevelBase.stampNow(p5Door);
                CameraControls.showActionCamera(camBuildingFive, 2f);

                pParticlesSand.Play();
            }

            // Each quest is solved the first frame its segment is seen lit; the flag stops a later
            // relight from solving it again.
            if (!setLaserQuestsDone[0] && laser1.visible)
            {
                LevelBase.solveQuest("SetLaserPillar1");
                setLaserQuestsDone[0] = true;
            }
            if (!setLaserQuestsDone[1] && laser2.visible)
            {
                LevelBase.solveQuest("SetLaserPillar2");
                setLaserQuestsDone[1] = true;
            }
            if (!setLaserQuestsDone[2] && laser3.visible)
            {
                LevelBase.solveQuest("SetLaserPillar3");
                setLaserQuestsDone[2] = true;
            }
            if (!setLaserQuestsDone[3] && laser4.visible)
            {
                LevelBase.solveQuest("SetLaserPillar4");
                setLaserQuestsDone[3] = true;
            }
        }
    }

    /// <summary>
    /// This advances an element one hotspot along. Stepping onto or past the last hotspot targets
    /// 1, which Update wraps to 0. Six steps give seven hotspots, 0 to 1, so the index goes through
    /// 1, 2, 3, 4, 5 and then 6, which wraps the element back to rest.
    /// </summary>
    private static void setNextHotspot6(Element element)
    {
        var index = LevelBase.pickHotspotIndex(element, hotspots6);
        index++;

        if (index >= hotspots6.Length - 1)
        {
            element.target = 1f;
        }
        else
        {
            element.target = hotspots6[index].position;
        }
    }

    /// <summary>
    /// This is the same step as setNextHotspot6, on the four-hotspot ring the r pieces use. From
    /// index i the target becomes hotspot i+1, or 1 when i+1 is the last index or beyond, which
    /// Update then wraps to 0.
    /// </summary>
    private static void setNextHotspot4(Element element)
    {
        var index = LevelBase.pickHotspotIndex(element, hotspots4);
        index++;

        if (index >= hotspots4.Length - 1)
        {
            element.target = 1f;
        }
        else
        {
            element.target = hotspots4[index].position;
        }
    }
}
