/*
 * Runs one puzzle level from static state. init sets up the items, cameras and sounds and the
 * resting positions of every rotating segment, and processEvent reacts to taps (Up) and frames
 * (Update). Progress follows a chain. Turning the first ring's segments to 0 hides its lasers and
 * opens the steps to the second ring, and solving the second ring opens the final ring. Aligning a
 * ball puzzle's four segments turns on that ball's laser, and both beams resting on the same slot
 * light a front laser. When all four are lit, the key pillar covers open, the screw and chest key
 * lead on to the portal, and tapping the portal ends the level. One-shot steps share float fields
 * that start at -1, and init must run before processEvent because it fills the arrays that method
 * walks.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Item order must match the order of the offsets and of the scene items passed to initItems.
/// </summary>
public class Level8 : LevelBase8
{
    /// <summary>
    /// Each member's int value is used as an item id, as in usingItem((int)Items.Shelfkey), so Key
    /// is 0 and Shelfkey is 1.
    /// </summary>
    enum Items
    {
        Key,
        Shelfkey,
    }

    /// <summary>
    /// Static fields keep their values between loads, so this resets every piece of level state. It
    /// must run before processEvent, which reads the element arrays and hotspots set here without
    /// null checks.
    /// </summary>
    public static void init()
    {
        CameraControls.cameraDistanceThreshold = 80;
        initLevel();

        // One offset per Items member, in enum order: the first goes with Key and
        // item_chestKeyFloor, the second with Shelfkey and item_shelfKey.
        ItemTransformOffset[] itemOffsets = new ItemTransformOffset[]
        {
            new ItemTransformOffset(0f, 0f, 0f, 165.1f, 127.2f, 42.8f, 25f),
            new ItemTransformOffset(-0.01f, -0.15f, 0f, -83.3f, 502.2f, 0f, 26f)
        };

        initItems(typeof(Items), itemOffsets, item_chestKeyFloor, item_shelfKey);

        initQuests(quests, quests);

        camMain.cameraType = CameraType.LookX50;
        camFinalRing.cameraType = camStepsSecondRing.cameraType = camSecondRingPuzzle.cameraType = CameraType.Fixed;

        // These start locked and are opened by progress. item_chestKeyFloor and portalZoom open
        // when the screw goes into the shelf or portal cover keyhole. portalCoverKeyhole opens at
        // the end of the key pillar sequence. stepsSecondRingZoom and finalRingZoom open when the
        // first and second rings are solved.
        portalZoom.usable = item_chestKeyFloor.usable = portalCoverKeyhole.usable = false;
        // Hidden lasers also gate logic in processEvent: while a small-ball laser is hidden its p1
        // or p2 segments animate, and each front laser stays hidden until both balls aim at its
        // slot.
        smallBallLaserLeft.visible = smallBallLaserRight.visible = false;
        laserFirst.visible = laserThird.visible = laserFourth.visible = false;
        stepsSecondRingZoom.usable = finalRingZoom.usable = false;

        hotspots6 = regularHotspots(6);

        // The first ring: taps advance one segment by a hotspot, the Update branch animates them
        // all, and the ring counts as solved when every segment rests at exactly 0.
        firstRot = new[] {
            gateFirstRot_1, gateFirstRot_2, gateFirstRot_3, gateFirstRot_4, gateFirstRot_5, gateFirstRot_6, gateFirstRot_7
        };
        foreach (var e in firstRot)
        {
            CameraControls.setElementAxis(e, Vector3.up);
        }
        // Target, current and committed get the same value so each segment starts at rest. The tap
        // loops only advance a segment whose current equals its target, and the animation loop
        // leaves resting segments alone. None starts at 0, so the ring does not start solved.
        gateFirstRot_1.target = 0.5f;
        gateFirstRot_2.target = 0.33f;
        gateFirstRot_3.target = 0.5f;
        gateFirstRot_4.target = 0.66f;
        gateFirstRot_5.target = 0.83f;
        gateFirstRot_6.target = 0.66f;
        gateFirstRot_7.target = 0.33f;

        gateFirstRot_1.current = 0.5f;
        gateFirstRot_2.current = 0.33f;
        gateFirstRot_3.current = 0.5f;
        gateFirstRot_4.current = 0.66f;
        gateFirstRot_5.current = 0.83f;
        gateFirstRot_6.current = 0.66f;
        gateFirstRot_7.current = 0.33f;

        gateFirstRot_1.commited = 0.5f;
        gateFirstRot_2.commited = 0.33f;
        gateFirstRot_3.commited = 0.5f;
        gateFirstRot_4.commited = 0.66f;
        gateFirstRot_5.commited = 0.83f;
        gateFirstRot_6.commited = 0.66f;
        gateFirstRot_7.commited = 0.33f;

        l1.animateMaterialTo = -1;
        l2.animateMaterialTo = -1;
        l3.animateMaterialTo = -1;
        l4.animateMaterialTo = -1;

        r1.animateMaterialTo = -1;
        r2.animateMaterialTo = -1;
        r3.animateMaterialTo = -1;
        r4.animateMaterialTo = -1;

        smallBallLaserLeft.laserMaxLength = 10000;
        smallBallLaserRight.laserMaxLength = 10000;

        camLeftBall.cameraType = CameraType.LookCraneFree;
        camLeftBall.cameraCrane = smallBallLeft;
        camLeftBall.cameraMinX = 140;
        camLeftBall.cameraMaxX = 250;
        camLeftBall.cameraMinY = 290;
        camLeftBall.cameraMaxY = 355;

        camRightBall.cameraType = CameraType.LookCraneFree;
        camRightBall.cameraCrane = smallBallRight;
        camRightBall.cameraMinX = 140;
        camRightBall.cameraMaxX = 225;
        camRightBall.cameraMinY = 290;
        camRightBall.cameraMaxY = 355;

        // Twenty segments turning on the right axis. Unlike the first ring,
        // checkIfSecondRotElementInGoodPlace also accepts 0.5 for some of them.
        secondRot = new[] {
            gateSecondRot_1, gateSecondRot_2, gateSecondRot_3, gateSecondRot_4, gateSecondRot_5, gateSecondRot_6, gateSecondRot_7, gateSecondRot_8, gateSecondRot_9, gateSecondRot_10, gateSecondRot_11, gateSecondRot_12, gateSecondRot_13, gateSecondRot_14, gateSecondRot_15, gateSecondRot_16, gateSecondRot_17, gateSecondRot_18, gateSecondRot_19, gateSecondRot_20
        };
        foreach (var e in secondRot)
        {
            CameraControls.setElementAxis(e, Vector3.right);
        }
        // Same resting start as the first ring. Values of 0.33, 0.66 and 0.83 fail both branches
        // of the placement check, so this ring does not start solved either.
        gateSecondRot_1.target = 0.5f; gateSecondRot_1.current = 0.5f; gateSecondRot_1.commited = 0.5f;
        gateSecondRot_2.target = 0.33f; gateSecondRot_2.current = 0.33f; gateSecondRot_2.commited = 0.33f;
        gateSecondRot_3.target = 0.5f; gateSecondRot_3.current = 0.5f; gateSecondRot_3.commited = 0.5f;
        gateSecondRot_4.target = 0.66f; gateSecondRot_4.current = 0.66f; gateSecondRot_4.commited = 0.66f;
        gateSecondRot_5.target = 0.83f; gateSecondRot_5.current = 0.83f; gateSecondRot_5.commited = 0.83f;
        gateSecondRot_6.target = 0.66f; gateSecondRot_6.current = 0.66f; gateSecondRot_6.commited = 0.66f;
        gateSecondRot_7.target = 0.33f; gateSecondRot_7.current = 0.33f; gateSecondRot_7.commited = 0.33f;
        gateSecondRot_8.target = 0.5f; gateSecondRot_8.current = 0.5f; gateSecondRot_8.commited = 0.5f;
        gateSecondRot_9.target = 0.33f; gateSecondRot_9.current = 0.33f; gateSecondRot_9.commited = 0.33f;
        gateSecondRot_10.target = 0.5f; gateSecondRot_10.current = 0.5f; gateSecondRot_10.commited = 0.5f;
        gateSecondRot_11.target = 0.66f; gateSecondRot_11.current = 0.66f; gateSecondRot_11.commited = 0.66f;
        gateSecondRot_12.target = 0.83f; gateSecondRot_12.current = 0.83f; gateSecondRot_12.commited = 0.83f;
        gateSecondRot_13.target = 0.66f; gateSecondRot_13.current = 0.66f; gateSecondRot_13.commited = 0.66f;
        gateSecondRot_14.target = 0.33f; gateSecondRot_14.current = 0.33f; gateSecondRot_14.commited = 0.33f;
        gateSecondRot_15.target = 0.33f; gateSecondRot_15.current = 0.33f; gateSecondRot_15.commited = 0.33f;
        gateSecondRot_16.target = 0.5f; gateSecondRot_16.current = 0.5f; gateSecondRot_16.commited = 0.5f;
        gateSecondRot_17.target = 0.66f; gateSecondRot_17.current = 0.66f; gateSecondRot_17.commited = 0.66f;
        gateSecondRot_18.target = 0.83f; gateSecondRot_18.current = 0.83f; gateSecondRot_18.commited = 0.83f;
        gateSecondRot_19.target = 0.66f; gateSecondRot_19.current = 0.66f; gateSecondRot_19.commited = 0.66f;
        gateSecondRot_20.target = 0.33f; gateSecondRot_20.current = 0.33f; gateSecondRot_20.commited = 0.33f;

        // The left ball puzzle is solved when all four segments rest at one common value. The
        // starting values 0.5, 0.33, 0.5 and 0.66 differ, so it does not start solved.
        p1 = new[] {
            p1c1, p1c2, p1c3, p1c4
        };
        foreach (var e in p1)
        {
            CameraControls.setElementAxis(e, Vector3.forward);
        }
        p1[0].target = 0.5f; p1[0].current = 0.5f; p1[0].commited = 0.5f;
        p1[1].target = 0.33f; p1[1].current = 0.33f; p1[1].commited = 0.33f;
        p1[2].target = 0.5f; p1[2].current = 0.5f; p1[2].commited = 0.5f;
        p1[3].target = 0.66f; p1[3].current = 0.66f; p1[3].commited = 0.66f;

        // The right ball puzzle has the same rule and the same starting values as p1.
        p2 = new[] {
            p2c1, p2c2, p2c3, p2c4
        };
        foreach (var e in p2)
        {
            CameraControls.setElementAxis(e, Vector3.forward);
        }
        p2[0].target = 0.5f; p2[0].current = 0.5f; p2[0].commited = 0.5f;
        p2[1].target = 0.33f; p2[1].current = 0.33f; p2[1].commited = 0.33f;
        p2[2].target = 0.5f; p2[2].current = 0.5f; p2[2].commited = 0.5f;
        p2[3].target = 0.66f; p2[3].current = 0.66f; p2[3].commited = 0.66f;

        // -1 marks a delay that has not started. Each one-shot trigger in processEvent checks for
        // -1 before calling stampTimer, so solving a puzzle starts its delay and follow-up at most
        // once while the value stays off -1.
        dFirstGate = -1;
        dSecondGate = -1;
        dLeftLaser = -1;
        dRightLaser = -1;
        dFrontLasers = -1;

        // This delay is not gated by -1 where it starts; openKeyPillarIfCorrect checks wasStamped
        // instead.
        dPortalKeyholeCover = -1;

        // Records the slot each small-ball beam rests on. None means the beam is on no slot, and
        // slot stamps only play on the change out of None.
        leftHit = LaserHit.None;
        rightHit = LaserHit.None;

        // Parented under portalEnergy with worldPositionStays false, so it keeps its prefab-local
        // placement relative to the portal. It stays inactive until the chest key is placed.
        portalParticles = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("PortalParticles"));
        portalParticles.transform.SetParent(portalEnergy.gameObject.transform, false);
        portalParticles.SetActive(false);

        // The portal stays hidden and cannot be tapped until the chest key goes onto placeKey,
        // which turns on chestKey, portalEnergy and portal.usable together.
        chestKey.visible = false;
        portalEnergy.visible = false;
        portal.usable = false;

        chestKey.soundActivate = new Sound(AudioLib.gateStoneInsert);
        portal.soundLoop = new Sound(AudioLib.portalAmbience, true);
        portalEnergy.soundActivate = new Sound(AudioLib.portalOpen);

        foreach (var e in gateFirstRot_List)
        {
            e.soundSlide = new Sound(AudioLib.stoneClickLong, true);
        }
        foreach (var e in gateSecondRot_List)
        {
            e.soundSlide = new Sound(AudioLib.stoneClickLong, true);
        }

        r1l1.soundLoop = new Sound(AudioLib.laserLoop, true, 70f, 80f, 0.8f);
        r2l1.soundLoop = new Sound(AudioLib.laserLoop, true, 90f, 100f, 0.8f);
        laserSecond.soundLoop = new Sound(AudioLib.laserLoop, true, 100f, 110f, 0.7f);

        laserFirst.soundActivate = new Sound(AudioLib.laserTurnOn, false, 50f, 150f, 1f);
        laserThird.soundActivate = new Sound(AudioLib.laserTurnOn, false, 50f, 150f, 1f);
        laserFourth.soundActivate = new Sound(AudioLib.laserTurnOn, false, 50f, 150f, 1f);

        smallBallLaserLeft.soundActivate = new Sound(AudioLib.laserTurnOn, 0.7f);
        smallBallLaserLeft.soundLoop = new Sound(AudioLib.laserLoop, true, 70f, 80f, 0.8f);
        smallBallLaserRight.soundActivate = new Sound(AudioLib.laserTurnOn, 0.7f);
        smallBallLaserRight.soundLoop = new Sound(AudioLib.laserLoop, true, 70f, 80f, 0.8f);

        foreach (var e in p1cList)
        {
            e.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.8f);
        }
        foreach (var e in p2cList)
        {
            e.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.8f);
        }

        shelfCover.soundSlide = new Sound(AudioLib.stoneCaseSlide, true);
        portalCover.soundSlide = new Sound(AudioLib.stoneCaseSlide, true);
        portalKeyholeCoverCover.soundSlide = new Sound(AudioLib.stoneCaseSlide, true);

        item_shelfKey.soundActivate = new Sound(AudioLib.stoneScrew);

        foreach (var e in lList)
        {
            e.soundActivate = new Sound(AudioLib.laserDetect, false, 50f, 250f, 1f);
        }
        foreach (var e in rList)
        {
            e.soundActivate = new Sound(AudioLib.laserDetect, false, 50f, 250f, 1f);
        }

        noteRock.soundActivate = new Sound(AudioLib.stoneDrop);
        flap.soundSlide = new Sound(AudioLib.stoneCaseSlide, 0.6f);

        // Each entry pairs an origin and a destination camera with a looping sound. The first has
        // null as its origin, for the entry into camMain.
        initMovementSounds(new[] {
            new CameraPairSound(null, camMain, new Sound(AudioLib.sandStoneWalk, true)),
            new CameraPairSound(camMain, camFirstRingPuzzle, new Sound(AudioLib.sandStoneRun, true)),
            new CameraPairSound(camMain, camShelf, new Sound(AudioLib.sandStoneRun, true)),
            new CameraPairSound(camMain, camStepsSecondRing, new Sound(AudioLib.sandStoneRun, true)),
            new CameraPairSound(camStepsSecondRing, camSecondRingPuzzle, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camStepsSecondRing, camFinalRing, new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(camFinalRing, camFinalRingPuzzleRight, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camFinalRing, camFinalRingPuzzleLeft, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camFinalRing, camRightBall, new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(camFinalRing, camLeftBall, new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(camFinalRing, camDiamond, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camDiamond, camPortal, new Sound(AudioLib.stoneWalk, true)),
        });
        // Pushed last, after every element, item and sound has been configured.
        CameraControls.pushCamera(camMain);
    }

    /// <summary>
    /// Called with Up for taps and Update for frames. Tap handling, beam tracking and the first
    /// ring run only for their type. From the second-ring block onward the code runs for every type
    /// passed in, so those loops and delays also advance on Up events.
    /// </summary>
    public static void processEvent(InteractionEventType type)
    {
        if (type == InteractionEventType.Up)
        {
            if (noteRock.focused)
            {
                stampNow(noteRock, 1.0f);
            }

            // These are independent checks, not else-if: every focused zoom hotspot pushes its
            // camera, in this order.
            if (firstRingPuzzleZoom.focused) CameraControls.pushCamera(camFirstRingPuzzle);
            if (shelfZoom.focused) CameraControls.pushCamera(camShelf);
            if (stepsSecondRingZoom.focused) CameraControls.pushCamera(camStepsSecondRing);
            if (secondRingPuzzleZoom.focused) CameraControls.pushCamera(camSecondRingPuzzle);
            if (finalRingZoom.focused) CameraControls.pushCamera(camFinalRing);
            if (finalRingPuzzleLeftZoom.focused) CameraControls.pushCamera(camFinalRingPuzzleLeft);
            if (finalRingPuzzleRightZoom.focused) CameraControls.pushCamera(camFinalRingPuzzleRight);
            if (rightBallZoom.focused) CameraControls.pushCamera(camRightBall);
            if (leftBallZoom.focused) CameraControls.pushCamera(camLeftBall);
            if (diamondZoom.focused) CameraControls.pushCamera(camDiamond);
            if (portalZoom.focused) CameraControls.pushCamera(camPortal, camPortalVia);

            // The screw can be reused. Tapping it where it sits retracts whichever cover it holds
            // open (current above 0.9) and re-arms that keyhole. Taking it from the shelf locks
            // item_chestKeyFloor, and taking it from the portal cover locks portalZoom, so each of
            // these can be reached only while the screw sits in its keyhole.
            if (item_shelfKey.focused)
            {
                if (shelfCover.current > 0.9)
                {
                    stampNow(shelfCover, -1);
                    shelfKeyhole.usable = true;
                    item_chestKeyFloor.usable = false;
                }
                if (portalCover.current > 0.9)
                {
                    stampNow(portalCover, -1);
                    portalCoverKeyhole.usable = true;
                    portalZoom.usable = false;
                }

                // The quest only counts when takeItem reports success.
                if (CameraControls.takeItem<Items>(Items.Shelfkey))
                    solveQuest("GetScrew");
            }
            if (item_chestKeyFloor.focused)
            {
                // Unlike the screw, this quest is solved whatever takeItem returns.
                CameraControls.takeItem<Items>(Items.Key);
                solveQuest("GetKey");
            }
            // Inserting the screw opens the shelf cover and copies the keyhole transform onto the
            // screw's object so it shows in place. It also makes the screw tappable again for the
            // pickup branch above.
            if (usingItem((int)Items.Shelfkey) && shelfKeyhole.hit)
            {
                CameraControls.removeUsedItem();
                stampNow(shelfCover, 1);
                item_shelfKey.gameObject.transform.position = shelfKeyhole.gameObject.transform.position;
                item_shelfKey.gameObject.transform.rotation = shelfKeyhole.gameObject.transform.rotation;
                item_shelfKey.gameObject.transform.localScale = shelfKeyhole.gameObject.transform.localScale;
                item_shelfKey.visible = item_shelfKey.usable = item_chestKeyFloor.usable = true;
                shelfKeyhole.usable = false;
            }
            // This mirrors the shelf insert, but opens the portal cover and unlocks portalZoom
            // instead of the floor key.
            if (usingItem((int)Items.Shelfkey) && portalCoverKeyhole.hit)
            {
                CameraControls.removeUsedItem();
                stampNow(portalCover, 1);
                item_shelfKey.gameObject.transform.position = portalCoverKeyhole.gameObject.transform.position;
                item_shelfKey.gameObject.transform.rotation = portalCoverKeyhole.gameObject.transform.rotation;
                item_shelfKey.gameObject.transform.localScale = portalCoverKeyhole.gameObject.transform.localScale;
                item_shelfKey.visible = item_shelfKey.usable = portalZoom.usable = true;
                portalCoverKeyhole.usable = false;
            }
            if (portal.focused)
            {
                CameraControls.finishLevel(camThroughPortal);
                portal.soundLoop.source.mute = true;

            }
            // stampNow comes last in the condition, so the chest key is only stamped when the key
            // is in use on placeKey. Its return value then gates the portal activation.
            if (usingItem((int)Items.Key) && placeKey.hit && stampNow(chestKey, 2))
            {
                portal.usable = true;
                placeKey.usable = false;
                CameraControls.removeUsedItem();
                chestKey.visible = true;
                portalEnergy.visible = true;
                // Unity's bool conversion treats a destroyed object as false, so a particle object
                // that is gone since init is skipped.
                if (portalParticles)
                {
                    portalParticles.SetActive(true);
                }
                solveQuest("PlaceKey");
            }

            // A tap advances a segment only while it is usable and at rest, with current equal to
            // target. Taps during motion are ignored, so each segment moves one hotspot per
            // completed move.
            for (int i = 0; i < firstRot.Length; i++)
            {
                if (firstRot[i].focused && firstRot[i].usable && firstRot[i].current == firstRot[i].target)
                {
                    setNextHotspot6(firstRot[i]);
                }
            }

            for (int i = 0; i < secondRot.Length; i++)
            {
                if (secondRot[i].focused && secondRot[i].usable && secondRot[i].current == secondRot[i].target)
                {
                    setNextHotspot6(secondRot[i]);
                }
            }

            // p1 and p2 segments are made unusable once aligned, so these taps stop after each
            // ball puzzle is solved.
            for (int i = 0; i < p1.Length; i++)
            {
                if (p1[i].focused && p1[i].usable && p1[i].current == p1[i].target)
                {
                    setNextHotspot6(p1[i]);
                }
            }

            for (int i = 0; i < p2.Length; i++)
            {
                if (p2[i].focused && p2[i].usable && p2[i].current == p2[i].target)
                {
                    setNextHotspot6(p2[i]);
                }
            }
        }

        if (type == InteractionEventType.Update)
        {
            // Tracks the left beam. Hitting r2 stamps it apart from the slot chain, and each of l1
            // to l4 maps to the slot with the same number.
            if (smallBallLaserLeft.visible)
            {
                if (smallBallLaserLeft.laserHit == r2)
                {
                    stampNow(r2, 2);
                }
                if (smallBallLaserLeft.laserHit == l1)
                {
                    // Stamped only on the step from None into a slot. A beam moving straight from
                    // one slot to another changes leftHit without a new stamp.
                    if (leftHit == LaserHit.None)
                        stampNow(l1, 2);
                    leftHit = LaserHit.First;
                }
                else if (smallBallLaserLeft.laserHit == l2)
                {
                    if (leftHit == LaserHit.None)
                        stampNow(l2, 2);
                    leftHit = LaserHit.Second;
                }
                else if (smallBallLaserLeft.laserHit == l3)
                {
                    if (leftHit == LaserHit.None)
                        stampNow(l3, 2);
                    leftHit = LaserHit.Third;
                }
                else if (smallBallLaserLeft.laserHit == l4)
                {
                    if (leftHit == LaserHit.None)
                        stampNow(l4, 2);
                    leftHit = LaserHit.Fourth;
                }
                else
                {
                    // The beam has left every slot, so the stamp of the slot it was on is reversed
                    // with -2 and the state clears.
                    if (leftHit == LaserHit.First)
                        stampNow(l1, -2);
                    if (leftHit == LaserHit.Second)
                        stampNow(l2, -2);
                    if (leftHit == LaserHit.Third)
                        stampNow(l3, -2);
                    if (leftHit == LaserHit.Fourth)
                        stampNow(l4, -2);
                    leftHit = LaserHit.None;
                }
            }
            if (smallBallLaserRight.visible)
            {
                // Right-ball slots map in another order: r3 is First, r4 Second, r2 Third and r1
                // Fourth. For example, left on l3 and right on r2 both give Third, which lights
                // laserThird.
                if (smallBallLaserRight.laserHit == r1)
                {
                    if (rightHit == LaserHit.None)
                        stampNow(r1, 2);
                    rightHit = LaserHit.Fourth;
                }
                else if (smallBallLaserRight.laserHit == r2)
                {
                    if (rightHit == LaserHit.None)
                        stampNow(r2, 2);
                    rightHit = LaserHit.Third;
                }
                else if (smallBallLaserRight.laserHit == r3)
                {
                    if (rightHit == LaserHit.None)
                        stampNow(r3, 2);
                    rightHit = LaserHit.First;
                }
                else if (smallBallLaserRight.laserHit == r4)
                {
                    if (rightHit == LaserHit.None)
                        stampNow(r4, 2);
                    rightHit = LaserHit.Second;
                }
                else
                {
                    if (rightHit == LaserHit.First)
                        stampNow(r3, -2);
                    if (rightHit == LaserHit.Second)
                        stampNow(r4, -2);
                    // The left beam also stamps r2, so r2 is only reversed here when the left beam
                    // is not still on it.
                    if (rightHit == LaserHit.Third && smallBallLaserLeft.laserHit != r2)
                        stampNow(r2, -2);
                    if (rightHit == LaserHit.Fourth)
                        stampNow(r1, -2);
                    rightHit = LaserHit.None;
                }
            }

            // Both balls must agree on the same slot. laserUnlit is cleared when that beam is
            // already lit, so an aimed pair held in place does not restart the timer and action
            // camera every frame.
            if (rightHit == leftHit && rightHit != LaserHit.None)
            {
                bool laserUnlit = true;
                switch (rightHit)
                {
                    case LaserHit.First:
                        if (laserFirst.visible) laserUnlit = false;
                        break;
                    case LaserHit.Second:
                        if (laserSecond.visible) laserUnlit = false;
                        break;
                    case LaserHit.Third:
                        if (laserThird.visible) laserUnlit = false;
                        break;
                    case LaserHit.Fourth:
                        if (laserFourth.visible) laserUnlit = false;
                        break;
                }
                // This also skips while an earlier delay is pending; the beam to light is chosen
                // when that delay ends.
                if (laserUnlit && dFrontLasers == -1)
                {
                    stampTimer(ref dFrontLasers);
                    CameraControls.showActionCamera(camFinalRing, 2);
                }
            }

            // The first ring animates while r1l1 shows. Once the ring is solved, the delayed step
            // hides r1l1, which stops this loop and lets the second-ring block below run.
            if (r1l1.visible)
            {
                bool closeEnough = true;
                for (int i = 0; i < firstRot.Length; i++)
                {
                    // Each frame raises current by Time.deltaTime until it passes target, then
                    // snaps it to target and commits. A target of 1 wraps to 0 instead. At 60
                    // frames per second, a move from 0.33 to 0.5 reaches 0.497 after 10 frames and
                    // passes the target on the 11th.
                    if (firstRot[i].current < firstRot[i].target) firstRot[i].current += Time.deltaTime;
                    if (firstRot[i].current > firstRot[i].target)
                    {
                        if (firstRot[i].target != 1)
                        {
                            firstRot[i].current = firstRot[i].target;
                            firstRot[i].commited = firstRot[i].target;
                        }
                        else
                        {
                            firstRot[i].target = 0;
                            firstRot[i].current = 0;
                            firstRot[i].commited = 0;
                        }
                    }

                    // Snapping sets current to the target itself, so an exact 0 comes from the
                    // wrap step. Any segment off 0 keeps the ring unsolved.
                    if (firstRot[i].current != 0)
                        closeEnough = false;
                }
                // Solving shows the first ring's action camera, opens the steps to the second ring
                // and starts the delay that hides r1l1 to r1l4.
                if (closeEnough && dFirstGate == -1)
                {
                    stampTimer(ref dFirstGate);
                    CameraControls.showActionCamera(camActionFirstRing, 2);
                    stepsSecondRingZoom.usable = true;
                    solveQuest("SolvePipes1");
                }
            }
        }

        // Runs after the first ring's lasers go out and until the second ring's go out. It sits
        // outside the Update branch, so it also steps on Up events.
        if (!r1l1.visible && r2l1.visible)
        {
            bool closeEnough = true;
            for (int i = 0; i < secondRot.Length; i++)
            {
                if (secondRot[i].current < secondRot[i].target) secondRot[i].current += Time.deltaTime;
                if (secondRot[i].current > secondRot[i].target)
                {
                    if (secondRot[i].target != 1)
                    {
                        secondRot[i].current = secondRot[i].target;
                        secondRot[i].commited = secondRot[i].target;
                    }
                    else
                    {
                        secondRot[i].target = 0;
                        secondRot[i].current = 0;
                        secondRot[i].commited = 0;
                    }
                }

                // Once a segment fails the check, the remaining segments are still animated but no
                // longer checked.
                if (closeEnough)
                {
                    closeEnough = checkIfSecondRotElementInGoodPlace(secondRot[i]);
                }
            }

            // Solving opens finalRingZoom and starts the delay that hides the r2 lasers, which
            // ends this block.
            if (closeEnough && dSecondGate == -1)
            {
                stampTimer(ref dSecondGate);
                CameraControls.showActionCamera(camActionSecondRing, 2);
                finalRingZoom.usable = true;
                solveQuest("SolvePipes2");
            }
        }

        // The left ball puzzle animates while its laser is hidden, with the same step, snap and
        // wrap rules as the rings.
        if (!smallBallLaserLeft.visible)
        {
            for (int i = 0; i < p1.Length; i++)
            {
                if (p1[i].current < p1[i].target) p1[i].current += Time.deltaTime;
                if (p1[i].current > p1[i].target)
                {
                    if (p1[i].target != 1)
                    {
                        p1[i].current = p1[i].target;
                        p1[i].commited = p1[i].target;
                    }
                    else
                    {
                        p1[i].target = 0;
                        p1[i].current = 0;
                        p1[i].commited = 0;
                    }
                }
            }

            // Aligned when closeEnough, given 0.01, accepts each segment's current against
            // p1[0].current; p1[0] is compared with itself.
            bool allAligned = p1.All(x => closeEnough(x.current, p1[0].current, 0.01f));

            // Solving locks the four segments and starts the delay that shows smallBallLaserLeft.
            // That ends this block and starts left-beam tracking in the Update branch.
            if (allAligned && dLeftLaser == -1)
            {
                stampTimer(ref dLeftLaser);
                p1c1.usable = p1c2.usable = p1c3.usable = p1c4.usable = false;
                CameraControls.showActionCamera(camLeftBall, 2);
                solveQuest("LeftRotationLaser");
            }
        }

        if (!smallBallLaserRight.visible)
        {
            for (int i = 0; i < p2.Length; i++)
            {
                if (p2[i].current < p2[i].target) p2[i].current += Time.deltaTime;
                if (p2[i].current > p2[i].target)
                {
                    if (p2[i].target != 1)
                    {
                        p2[i].current = p2[i].target;
                        p2[i].commited = p2[i].target;
                    }
                    else
                    {
                        p2[i].target = 0;
                        p2[i].current = 0;
                        p2[i].commited = 0;
                    }
                }
            }

            // Same alignment rule as p1, measured against p2[0].current.
            bool allAligned = p2.All(x => closeEnough(x.current, p2[0].current, 0.01f));

            // Solving locks the right puzzle's segments and starts the delay that shows
            // smallBallLaserRight.
            if (allAligned && dRightLaser == -1)
            {
                stampTimer(ref dRightLaser);
                p2c1.usable = p2c2.usable = p2c3.usable = p2c4.usable = false;
                CameraControls.showActionCamera(camRightBall, 2);
                solveQuest("RightRotationLaser");
            }
        }

        // These are the delayed steps of the triggers above. Hiding r1l1 ends the first-ring loop
        // and lets the second-ring block run.
        if (waitForTimer(ref dFirstGate, 1))
        {
            r1l1.visible = r1l2.visible = r1l3.visible = r1l4.visible = false;
            AudioPlayer.play2D(new Sound(AudioLib.laserTurnOff, 0.7f));
        }
        // Hiding r2l1 makes the second-ring block's condition false, so that block stops running.
        if (waitForTimer(ref dSecondGate, 1))
        {
            r2l1.visible = r2l2.visible = r2l3.visible = r2l4.visible = false;
            AudioPlayer.play2D(new Sound(AudioLib.laserTurnOff, 0.7f));
        }
        // Showing a small-ball laser ends its p2 or p1 loop and starts tracking of its beam.
        if (waitForTimer(ref dRightLaser, 1))
        {
            smallBallLaserRight.visible = true;
        }
        if (waitForTimer(ref dLeftLaser, 1))
        {
            smallBallLaserLeft.visible = true;
        }
        // The beam to light is chosen from rightHit when the delay ends, not when it began. Each
        // branch lights only a beam that is still hidden, so each quest here is solved once, and
        // every newly lit beam rechecks whether all four are on. laserSecond has no quest of its
        // own.
        if (waitForTimer(ref dFrontLasers, 1, true))
        {
            switch (rightHit)
            {
                case LaserHit.First:
                    if (!laserFirst.visible)
                    {
                        laserFirst.visible = true;
                        openKeyPillarIfCorrect();
                        solveQuest("LaserSnake");
                    }
                    break;
                case LaserHit.Second:
                    if (!laserSecond.visible)
                    {
                        laserSecond.visible = true;
                        openKeyPillarIfCorrect();
                    }
                    break;
                case LaserHit.Third:
                    if (!laserThird.visible)
                    {
                        laserThird.visible = true;
                        openKeyPillarIfCorrect();
                        solveQuest("LaserRocket");
                    }
                    break;
                case LaserHit.Fourth:
                    if (!laserFourth.visible)
                    {
                        laserFourth.visible = true;
                        openKeyPillarIfCorrect();
                        solveQuest("LaserHang");
                    }
                    break;
            }
        }

        // With both beams on r2 the flap is stamped. When stampNow returns true, note3 becomes
        // usable and the first-ring puzzle camera is shown.
        if (smallBallLaserLeft.laserHit == r2 && smallBallLaserRight.laserHit == r2)
        {
            if (stampNow(flap, 1f, 0.75f))
            {
                note3.usable = true;
                CameraControls.showActionCamera(camFirstRingPuzzle, 2, 0.5f);
            }
        }

        // This is the second step of the key pillar sequence, 0.5 after openKeyPillarIfCorrect
        // started it. It opens portalKeyPlacementCover and lets the screw go into the portal cover
        // keyhole.
        if (waitForTimer(ref dPortalKeyholeCover, 0.5f))
        {
            stampNow(portalKeyPlacementCover, 1);
            portalCoverKeyhole.usable = true;
        }
    }

    /// <summary>
    /// Runs after each front laser lights. Only when all four are on and the placement cover has
    /// not been stamped does it lift the keyhole cover's cover and start the delay handled at the
    /// end of processEvent.
    /// </summary>
    private static void openKeyPillarIfCorrect()
    {
        if (laserFirst.visible && laserSecond.visible && laserThird.visible && laserFourth.visible &&
            !wasStamped(portalKeyPlacementCover))
        {
            stampNow(portalKeyholeCoverCover, 1);
            stampTimer(ref dPortalKeyholeCover);
        }
    }

    /// <summary>
    /// A suffix test on element.name. Names ending in 8, 9, 17 or 1 may rest at 0 or at 0.5, and
    /// all others only at 0, with both compared exactly. EndsWith also matches longer endings, so
    /// names ending in 11, 18 or 19 take the first branch too.
    /// </summary>
    private static bool checkIfSecondRotElementInGoodPlace(Element element)
    {
        if (element.name.EndsWith("8") || element.name.EndsWith("9") || element.name.EndsWith("17") || element.name.EndsWith("1"))
        {
            if (element.current != 0 && element.current != 0.5)
            {
                return false;
            }
        }
        else
        {
            if (element.current != 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Built by regularHotspots(6) in init and shared by every tappable segment of both rings and
    /// both ball puzzles.
    /// </summary>
    private static Hotspot[] hotspots6;

    /// <summary>
    /// This moves the segment's target to the next stop. When the next index reaches the last
    /// hotspot or beyond (6 of the seven from 0 to 1), the target becomes 1, which the Update loop
    /// wraps to 0. For example, a segment at hotspot 5 moves to target 1 and ends at 0.
    /// </summary>
    private static void setNextHotspot6(Element element)
    {
        int index = pickHotspotIndex(element, hotspots6) + 1;
        if (index >= hotspots6.Length - 1)
        {
            element.target = 1;
        }
        else
        {
            element.target = hotspots6[index].position;
        }
    }

    /// <summary>
    /// Quest ids that processEvent passes to solveQuest, given as both arguments of initQuests.
    /// </summary>
    static string[] quests = { "SolvePipes1", "SolvePipes2", "GetScrew", "LeftRotationLaser", "RightRotationLaser", "LaserSnake", "LaserRocket", "LaserHang", "GetKey", "PlaceKey" };

    /// <summary>
    /// Slots a small-ball beam can rest on. Both beams use the same values, so equal values mean
    /// both aim at the same front laser.
    /// </summary>
    enum LaserHit
    {
        None,
        First,
        Second,
        Third,
        Fourth,
    }

    /// <summary>
    /// Filled by init; processEvent indexes these arrays on every event.
    /// </summary>
    private static Element[] firstRot;
    private static Element[] secondRot;
    private static Element[] p1;
    private static Element[] p2;
    /// <summary>
    /// These initializers apply once, when the type loads; init sets both fields again for each
    /// load.
    /// </summary>
    private static LaserHit leftHit = LaserHit.None;
    private static LaserHit rightHit = LaserHit.None;
    /// <summary>
    /// Delay stamps for the one-shot follow-ups in processEvent; -1 means not started.
    /// </summary>
    private static float dFirstGate;
    private static float dSecondGate;
    private static float dLeftLaser;
    private static float dRightLaser;
    private static float dFrontLasers;

    private static float dPortalKeyholeCover;
}
