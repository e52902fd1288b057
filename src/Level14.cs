/*
 * Runs one puzzle level. init sets up the items, quests, hidden and locked elements, random ring
 * positions, sounds and the start camera, and processEvent then handles every input and frame
 * update. Taps push cameras, pick up items or use them on targets, drags turn a view or pull a
 * lever, and frame updates animate rings, check the puzzles and stamp what they unlock. Puzzles
 * pass progress to each other mainly through stamps: wasStamped on one element gates the next
 * step, such as the broken lower wall before the lever, or the ball and laser together before the
 * portal bridge. init must run before processEvent, because processEvent reads the camera stack
 * and the ring arrays that init fills.
 */
#pragma warning disable 0649
#pragma warning disable 414
#pragma warning disable 169

using UnityEngine;
using System;

public class Level14 : LevelBase14
{
	/// <summary>
	/// The order must match the element array given to initItems and the int casts in takeItem and
	/// usingItem, so PickAxe is 0 and Key is 1.
	/// </summary>
	enum Items
	{
		PickAxe,
		Key
	};

	/// <summary>
	/// Stops shared by every ball and laser ring: init picks random start stops from them and
	/// setNextHotspot7 steps through them.
	/// </summary>
	private static Hotspot[] hotspots7;
	/// <summary>
	/// The three ball rings that checkIfRotationCorrect reads.
	/// </summary>
	private static Element[] ball1r;
	/// <summary>
	/// Rings of all four machines. Update animates them, checkIfMachine1Correct reads the m1 pair
	/// and checkIfLaserRotationCorrect reads the m2 to m4 pairs.
	/// </summary>
	private static Element[] laserr;
	/// <summary>
	/// Started by stampTimer once both the ball and the laser are stamped; waitForTimer then fires
	/// the chest camera and the bridge.
	/// </summary>
	private static float dShowKeyCamera;
	/// <summary>
	/// Guards the SolveWind2 quest so that the laser check, which runs every frame, solves it only
	/// once.
	/// </summary>
	private static bool solvedWind2;

	static string[] quests = {
		"GetPickaxe",
		"GetKey",
		"OpenLid1",
		"SolveWind1",
		"BreakWall",
		"SolveWind2",
		"BreakPillars",
		"SolveRotations",
		"UseKey"
	};

	public static void init()
	{
		initLevel();

		initItems(
			typeof(Items),
			new ItemTransformOffset[]{
				new ItemTransformOffset(-0.17f, 0.53f, -0.2567689f, -70.146f, -42.682f, -315.782f, 10),
				new ItemTransformOffset(0f, 0f, 0f, 165.1f, 127.2f, 42.8f, 25)	
			},
			new Element[]{ LevelBase14.item_pick, LevelBase14.item_chestKeyPickUp }
		);

		initQuests(quests, quests);

		solvedWind2 = false;

		camMiddle.cameraType = camTopLeft.cameraType = CameraType.LookX50;

		camDownLeftUp.cameraType = CameraType.LookX100;
		camDownMiddle.cameraType = CameraType.LookX200;

		topZoom.visible =
			chestKeyPlaced.visible = false;

		hotspots7 = regularHotspots(6);
		ball1r = new Element[] { ball1r1, ball1r2, ball1r3 };
		laserr = new Element[] { m1r1, m1r2, m2r1, m2r2, m3r1, m3r2, m4r1, m4r2 };

		for (int i = 0; i < ball1r.Length; i++)
		{
			CameraControls.setElementAxis(ball1r[i], Vector3.right);
			// Random.Range with int bounds excludes the max, so the start index is 1 to Length - 2
			// and a ring never starts on the first or last stop. For example, a length of 7 gives
			// an index from 1 to 5.
			ball1r[i].current = ball1r[i].target = ball1r[i].commited = hotspots7[UnityEngine.Random.Range(1, hotspots7.Length - 1)].position;
		}

		for (int i = 0; i < laserr.Length; i++)
		{
			CameraControls.setElementAxis(laserr[i], Vector3.forward);
			// Same random start as the ball rings, and this includes the m1 rings that the stairs
			// check reads.
			laserr[i].current = laserr[i].target = laserr[i].commited = hotspots7[UnityEngine.Random.Range(1, hotspots7.Length - 1)].position;
		}

		// Set to -1 before any stampTimer call; waitForTimer reads it every Update.
		dShowKeyCamera = -1;
		// These parts loop, and Update pushes each one by 0.2 per second through stateOffset, so
		// one unit takes 5 seconds.
		machine1s1.repeatMode = machine1s2.repeatMode = machine1s3.repeatMode = RepeatMode.LoopUntilStamped;
		machine2s1.repeatMode = machine2s2.repeatMode = machine2s3.repeatMode = RepeatMode.LoopUntilStamped;
		machine3s1.repeatMode = machine3s2.repeatMode = machine3s3.repeatMode = RepeatMode.LoopUntilStamped;
		machine4s1.repeatMode = machine4s2.repeatMode = machine4s3.repeatMode = RepeatMode.LoopUntilStamped;
		// Stays locked until the secret pattern in stampKeyIfSecretSolved opens the flap.
		note3.usable = false;


		// Parented with worldPositionStays false so it takes portalEnergy's local frame. It stays
		// inactive until the key is placed.
		portalParticles = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("PortalParticlesLevel14"));
		portalParticles.transform.SetParent(portalEnergy.gameObject.transform, false);
		portalParticles.SetActive(false);

		chestKeyPlaced.visible = false;
		portalEnergy.visible = false;
		// The portal becomes usable only when the key is placed on portalPlacement.
		portal.usable = false;

		// All four lists are indexed with k1bList.Length, so they must have the same length.
		for (int i = 0; i < k1bList.Length; i++)
		{
			k1bList[i].animateMaterialTo = 1;
			k2bList[i].animateMaterialTo = 1;
			k3bList[i].animateMaterialTo = 1;
			k4bList[i].animateMaterialTo = 1;
		}

		receiverEyeActive.animateMaterialTo = -1;

		chestKeyPlaced.soundActivate = new Sound(AudioLib.gateStoneInsert);
		portal.soundLoop = new Sound(AudioLib.portalAmbience, true);
		portalEnergy.soundActivate = new Sound(AudioLib.portalOpen);

		foreach (Element e in ball1rList)
		{
			e.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, .6f);
		}
		submitBtn.soundSlide = new Sound(AudioLib.stoneClickLong, true);

		foreach (Element e in k1bList)
		{
			e.soundSlide = new Sound(AudioLib.stoneSlide, true, 1, 12, 1f);
		}
		foreach (Element e in k2bList)
		{
			e.soundSlide = new Sound(AudioLib.stoneSlide, true, 1, 12, 1f);
		}
		foreach (Element e in k3bList)
		{
			e.soundSlide = new Sound(AudioLib.stoneSlide, true, 1, 12, 1f);
		}
		foreach (Element e in k4bList)
		{
			e.soundSlide = new Sound(AudioLib.stoneSlide, true, 1, 12, 1f);
		}

		keyLid.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, .7f);
		stairs.soundSlide = new Sound(AudioLib.hugeStoneSlide, true);
		portalBridge.soundSlide = new Sound(AudioLib.hugeStoneSlide, true);

		for (int i = 0; i < laserr.Length; i++)
		{
			laserr[i].soundSlide = new Sound(AudioLib.stoneSlide, true);
		}

		downCrackedWall1.soundActivate = new Sound(AudioLib.hitStonesDrop, .6f);
		downCrackedLever.soundSlide = new Sound(AudioLib.stoneSlide, true);
		topCrackedWall6.soundActivate = new Sound(AudioLib.stonePillarsHitCrash, .5f);
		crackedPillar1.soundActivate = new Sound(AudioLib.stonePillarsHitCrash2, .5f);
		bigBallLaser.soundLoop = new Sound(AudioLib.laserLoop, true, 30, 50);
		receiverEyeActive.soundActivate = new Sound(AudioLib.laserTurnOn, false, 200, 600, .7f);


		wind1stPuzzleLid.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 20, 70, 1f);
		flap.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, .6f);

		// Each entry ties two camera stops to the walking sound played between them; the first
		// entry has no start camera.
		initMovementSounds(
			new CameraPairSound(null, camDownMiddle, new Sound(AudioLib.stoneWalk, true)),
			new CameraPairSound(camDownMiddle, camDownRightUp, new Sound(AudioLib.stoneRun, true)),
			new CameraPairSound(camDownMiddle, camMachine3, new Sound(AudioLib.stoneRun, true)),
			new CameraPairSound(camDownMiddle, camDownLeftUp, new Sound(AudioLib.stoneRun, true)),
			new CameraPairSound(camDownMiddle, camDownRightPuzzle, new Sound(AudioLib.stoneRun, true)),
			new CameraPairSound(camDownMiddle, camLeftMiddleLever, new Sound(AudioLib.stoneRun, true)),
			new CameraPairSound(camDownMiddle, camMiddle, new Sound(AudioLib.stoneRun, true)),
			new CameraPairSound(camMiddle, camAirPuzzle_1, new Sound(AudioLib.stoneRun, true)),
			new CameraPairSound(camMiddle, camMiddleAfterSteps, new Sound(AudioLib.stoneRun, true)),
			new CameraPairSound(camMiddleAfterSteps, camStepsUp, new Sound(AudioLib.stoneRun, true)),
			new CameraPairSound(camMiddleAfterSteps, camMachine4, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camStepsUp, camMachine2, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camStepsUp, camDoor, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camDoor, camTop, new Sound(AudioLib.sandStoneWalk, true)),
			new CameraPairSound(camTop, camTopMiddle, new Sound(AudioLib.sandRun, true)),
			new CameraPairSound(camTop, camTopLeft, new Sound(AudioLib.sandStoneRun, true)),
			new CameraPairSound(camTopLeft, camMachine1, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camTopLeft, camLeftPuzzle, new Sound(AudioLib.sandStoneRun, true)),
			new CameraPairSound(camMiddle, camChest, new Sound(AudioLib.stoneWalk, true))
		);

		// processEvent reads the top of this stack, so the stack must hold a camera before the
		// first event arrives.
		CameraControls.pushCamera(camDownMiddle);
	}

	/// <summary>
	/// Dispatches by event type. Update and DragEnd share the drag handling, Up handles taps, and
	/// Update alone runs the frame animation and puzzle checks. On an Update, both the first and
	/// the last blocks run, in that order.
	/// </summary>
	public static void processEvent(InteractionEventType type)
	{
		if (type == InteractionEventType.Update ||
			type == InteractionEventType.DragEnd)
		{
			bool end = type == InteractionEventType.DragEnd;
			// The top of the camera stack is the view the player is in.
			Element curr = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;

			// rotate puzzle air1
			if (curr == camDownRightPuzzle)
			{
				// A horizontal drag turns the view about the puzzle's centre by difference.x *
				// deltaTime * 40 degrees. For example, difference.x 10 at 0.016 s gives 6.4
				// degrees.
				camDownRightPuzzle.gameObject.transform.RotateAround(aroundPuzzle.gameObject.transform.position, Vector3.up, CameraControls.difference.x * Time.deltaTime * 40);
			}

			// The lever can be dragged only after the pickaxe has broken the lower wall, and only
			// until the lever step is stamped.
			if (leverSteps.focused && wasStamped(downCrackedWall1) && !wasStamped(leverSteps))
			{
				// A vertical drag moves the lever; end is true on DragEnd.
				LevelBase.stateOffset(downCrackedLever, CameraControls.difference.y, end);

				// Past 0.6 the lever is committed. When stampNow returns true, the lid, lever
				// step, camera and quest run once, and stamping leverSteps closes the outer
				// condition.
				if (downCrackedLever.current > 0.6f)
					if (stampNow(downCrackedLever, 1))
					{
						stampNow(wind1stPuzzleLid, 1f, 0.7f);
						stampNow(leverSteps, 1);

						CameraControls.showActionCamera(camActionLever, 2f, 0.25f);
						solveQuest("OpenLid1");
					}
			}
		}

		// Each focused element pushes a camera, takes an item, toggles a button or applies the
		// held item. Several of these checks can run on one tap.
		if (type == InteractionEventType.Up)
		{
			if (downRightSteps.focused)
			{
				CameraControls.pushCamera(camDownRightUp);
			}

			if (downRightPuzzle.focused)
			{
				CameraControls.pushCamera(camDownRightPuzzle, camDownRightPuzzleVia, 0.6f);
			}

			// The chest view can be reached only after the key-camera timer has stamped the portal
			// bridge.
			if (chest.focused && wasStamped(portalBridge))
			{
				CameraControls.pushCamera(camChest);
			}

			if (machine3Zoom.focused)
			{
				CameraControls.pushCamera(camMachine3);
			}

			if (downLeftUp.focused)
			{
				CameraControls.pushCamera(camDownLeftUp);
			}

			if (middle.focused)
			{
				CameraControls.pushCamera(camMiddle);
			}

			if (middleLeft.focused)
			{
				CameraControls.pushCamera(camLeftMiddleLever, camLeftMiddleLeverVia);
			}

			// Blocked until the machine 1 check stamps the stairs.
			if (middleAfterSteps.focused && wasStamped(stairs))
			{
				CameraControls.pushCamera(camMiddleAfterSteps);
			}

			if (machine4Zoom.focused)
			{
				CameraControls.pushCamera(camMachine4);
			}

			if (steps.focused)
			{
				CameraControls.pushCamera(camStepsUp);
			}

			if (topDoor.focused)
			{
				CameraControls.pushCamera(camDoor);
			}

			if (topZoom.focused)
			{
				CameraControls.pushCamera(camTop, camTopVia);
			}

			if (machine2Zoom.focused)
			{
				CameraControls.pushCamera(camMachine2);
			}

			if (topMiddle.focused)
			{
				CameraControls.pushCamera(camTopMiddle, null, 0.5f);
			}

			if (machine1Zoom.focused)
			{
				CameraControls.pushCamera(camMachine1);
			}

			if (topLeft.focused)
			{
				CameraControls.pushCamera(camTopLeft);
			}

			if (leftPuzzle.focused)
			{
				CameraControls.pushCamera(camLeftPuzzle, camLeftPuzzleVia);
			}

			if (airPuzzle_1.focused)
			{
				CameraControls.pushCamera(camAirPuzzle_1);
			}

			if (item_pick.focused)
			{
				CameraControls.takeItem(LevelBase14.item_pick, (int)Items.PickAxe, true);
				solveQuest("GetPickaxe");
			}

			// The key can be taken only once the key chest pattern has stamped keyLid.
			if (item_chestKeyPickUp.focused && wasStamped(keyLid))
			{
				CameraControls.takeItem(LevelBase14.item_chestKeyPickUp, (int)Items.Key, true);
				solveQuest("GetKey");
			}

			// Only a tap with little horizontal movement toggles the buttons, so dragging across
			// them changes nothing.
			if (Mathf.Abs(CameraControls.difference.x) < 0.5f)
			{
				// Toggle: a button above 0.9 gets -1 and any other button gets 1. The pattern
				// checks need exactly 0 or 1, so a button that is still moving matches neither.
				if (k1b1.focused) stampNow(k1b1, k1b1.current > 0.9f ? -1 : 1);
				if (k1b2.focused) stampNow(k1b2, k1b2.current > 0.9f ? -1 : 1);
				if (k1b3.focused) stampNow(k1b3, k1b3.current > 0.9f ? -1 : 1);
				if (k1b4.focused) stampNow(k1b4, k1b4.current > 0.9f ? -1 : 1);
				if (k2b1.focused) stampNow(k2b1, k2b1.current > 0.9f ? -1 : 1);
				if (k2b2.focused) stampNow(k2b2, k2b2.current > 0.9f ? -1 : 1);
				if (k2b3.focused) stampNow(k2b3, k2b3.current > 0.9f ? -1 : 1);
				if (k2b4.focused) stampNow(k2b4, k2b4.current > 0.9f ? -1 : 1);
				if (k3b1.focused) stampNow(k3b1, k3b1.current > 0.9f ? -1 : 1);
				if (k3b2.focused) stampNow(k3b2, k3b2.current > 0.9f ? -1 : 1);
				if (k3b3.focused) stampNow(k3b3, k3b3.current > 0.9f ? -1 : 1);
				if (k3b4.focused) stampNow(k3b4, k3b4.current > 0.9f ? -1 : 1);
				if (k4b1.focused) stampNow(k4b1, k4b1.current > 0.9f ? -1 : 1);
				if (k4b2.focused) stampNow(k4b2, k4b2.current > 0.9f ? -1 : 1);
				if (k4b3.focused) stampNow(k4b3, k4b3.current > 0.9f ? -1 : 1);
				if (k4b4.focused) stampNow(k4b4, k4b4.current > 0.9f ? -1 : 1);
			}

			if (portal.focused)
			{
				// finishLevel hands off to camThroughPortal, and the portal ambience loop is muted
				// at once.
				CameraControls.finishLevel(camThroughPortal);
				portal.soundLoop.source.mute = true;
			}

			// The short-circuit order matters: stampNow runs only when the key is used on
			// portalPlacement, and its result gates the rest, which turns the portal on and
			// portalPlacement off.
			if (usingItem((int)Items.Key) && portalPlacement.hit && stampNow(chestKeyPlaced, 2))
			{
				portal.usable = true;
				portalPlacement.usable = false;

				CameraControls.removeUsedItem();

				chestKeyPlaced.visible =
				portalEnergy.visible = true;
				// Unity's bool conversion skips a particle object that is missing or destroyed.
				if (portalParticles)
					portalParticles.SetActive(true);

				solveQuest("UseKey");
			}

			// Stamping downCrackedWall1 here is what unlocks the lever drag.
			if (usingItem((int)Items.PickAxe) && downCrackedWall.hit)
			{
				stampNow(downCrackedWall1);
				stampNow(downCrackedWall2);
				stampNow(downCrackedWall3);

				downCrackedWall.visible = false;
			}

			// topZoom was hidden in init and appears only after this wall breaks.
			if (usingItem((int)Items.PickAxe) && topCrackedWall.hit)
			{
				stampNow(topCrackedWall1);
				stampNow(topCrackedWall2);
				stampNow(topCrackedWall3);
				stampNow(topCrackedWall4);
				stampNow(topCrackedWall5);
				stampNow(topCrackedWall6);
				stampNow(topCrackedWall7);
				stampNow(topCrackedWall8);

				topCrackedWall.visible = false;
				topZoom.visible = true;
				solveQuest("BreakWall");
			}

			if (usingItem((int)Items.PickAxe) && crackedPillar.hit)
			{
				stampNow(crackedPillar1);
				stampNow(crackedPillar2);
				stampNow(crackedPillar3);

				crackedPillar.visible = false;
				solveQuest("BreakPillars");
			}



			// The ball rings and the submit button respond only until the ball is stamped.
			if (!wasStamped(ball))
			{
				for (int i = 0; i < ball1r.Length; i++)
				{
					if (ball1r[i].focused)
					{
						setNextHotspot7(ball1r[i]);
					}
				}

				// A press counts only when the button rests near either end (above 0.9 or below
				// 0.1), so presses while it is moving are ignored.
				if (submitBtn.focused && (submitBtn.current > 0.9f || submitBtn.current < 0.1f))
				{
					stampNow(submitBtn, submitBtn.current > 0.9f ? -1 : 1);

					// When checkIfRotationCorrect returns true, it also solves SolveRotations.
					if (checkIfRotationCorrect(ball1r) && !wasStamped(ball))
					{
						stampNow(ball, 0.5f, 0.5f);
						submitBtn.usable = false;
						CameraControls.showActionCamera(camTopMiddle, 3f, 0.25f);

						// Whichever of the ball and the laser finishes second starts the
						// key-camera timer; the laser side does the same in Update.
						if (wasStamped(bigBallLaser))
							stampTimer(ref dShowKeyCamera);
					}
				}
			}

			// laserr includes the m1 rings, so they also stop responding once bigBallLaser is
			// stamped.
			if (!wasStamped(bigBallLaser))
			{
				for (int i = 0; i < laserr.Length; i++)
				{
					if (laserr[i].focused)
					{
						setNextHotspot7(laserr[i]);
					}
				}
			}
		}

		if (type == InteractionEventType.Update)
		{
			// Each button pattern is checked every frame until its result is stamped, so each one
			// fires only once.
			if (!wasStamped(keyLid))
			{
				stampKeyIfKeyChestSolved();
			}
			if (!wasStamped(flap))
			{
				stampKeyIfSecretSolved();
			}

			// assure ball wraps about 100% of the way
			for (int i = 0; i < ball1r.Length; i++)
			{
				// Rings move toward their target at 1 unit per second. At 60 fps, for example,
				// each frame adds about 0.0167.
				if (ball1r[i].current < ball1r[i].target)
				{
					ball1r[i].current += Time.deltaTime;
				}

				// An overshoot snaps to the target. When the target is 1, set past the last stop,
				// the ring resets to 0 instead, so it wraps around.
				if (ball1r[i].current > ball1r[i].target)
				{
					if (ball1r[i].target != 1f)
					{
						ball1r[i].current = ball1r[i].target;
						ball1r[i].commited = ball1r[i].target;
					}
					else
					{
						ball1r[i].target = 0f;
						ball1r[i].current = 0f;
						ball1r[i].commited = 0f;
					}
				}
			}

			// The laser rings follow the same wrap rule.
			for (int i = 0; i < laserr.Length; i++)
			{
				if (laserr[i].current < laserr[i].target)
				{
					laserr[i].current += Time.deltaTime;
				}

				if (laserr[i].current > laserr[i].target)
				{
					if (laserr[i].target != 1f)
					{
						laserr[i].current = laserr[i].target;
						laserr[i].commited = laserr[i].target;
					}
					else
					{
						laserr[i].target = 0f;
						laserr[i].current = 0f;
						laserr[i].commited = 0f;
					}
				}
			}

			// The stairs need the lid opened by the lever and a correct machine 1; stamping the
			// stairs ends this check.
			if (!wasStamped(stairs) && wasStamped(wind1stPuzzleLid) && checkIfMachine1Correct())
			{
				CameraControls.showActionCamera(camActionStairs, 2f, 0.25f);
				stampNow(stairs, 0.5f, 0.5f);

				solveQuest("SolveWind1");
			}

			// Checked every frame until stamped. checkIfLaserRotationCorrect also solves
			// SolveWind2 once.
			if (!wasStamped(bigBallLaser))
			{
				if (checkIfLaserRotationCorrect())
				{
					CameraControls.showActionCamera(camActionBall, 3f, 0f);
					stampNow(bigBallLaser);

					if (wasStamped(ball))
						stampTimer(ref dShowKeyCamera);
				}
			}

			// Exact equality means the eye turns on only when both have fully reached 1, and
			// wasStamped keeps it to one time.
			if (bigBallLaser.current == 1 && ball.current == 1 && !wasStamped(receiverEyeActive))
			{
				LevelBase.stampNow(receiverEyeActive, 1, 0f);
			}

			// When waitForTimer reports that the 3.5 s wait is done, the chest camera shows and
			// the bridge is stamped, which unlocks the chest tap.
			if (waitForTimer(ref dShowKeyCamera, 3.5f, true))
			{
				CameraControls.showActionCamera(camActionChest, 2.5f, 0f);
				stampNow(portalBridge, 1f, 0.75f);
			}


			// Moves each machine part by 0.2 per second of game time; init set these parts to
			// LoopUntilStamped.
			stateOffset(machine1s1, Time.deltaTime * 0.2f);
			stateOffset(machine1s2, Time.deltaTime * 0.2f);
			stateOffset(machine1s3, Time.deltaTime * 0.2f);
			stateOffset(machine2s1, Time.deltaTime * 0.2f);
			stateOffset(machine2s2, Time.deltaTime * 0.2f);
			stateOffset(machine2s3, Time.deltaTime * 0.2f);

			stateOffset(machine3s1, Time.deltaTime * 0.2f);
			stateOffset(machine3s2, Time.deltaTime * 0.2f);
			stateOffset(machine3s3, Time.deltaTime * 0.2f);
			stateOffset(machine4s1, Time.deltaTime * 0.2f);
			stateOffset(machine4s2, Time.deltaTime * 0.2f);
			stateOffset(machine4s3, Time.deltaTime * 0.2f);
		}
	}

	/// <summary>
	/// Moves the target to the stop after the one pickHotspotIndex returns. If that next index is
	/// the last or beyond, the target becomes 1 instead, and the Update wrap loop runs current past
	/// 1 and resets it to 0. For example, with 7 stops, index 5 leads to 6, which equals Length -
	/// 1, so the target is 1.
	/// </summary>
	static void setNextHotspot7(Element element)
	{
		int index = pickHotspotIndex(element, hotspots7) + 1;

		if (index >= hotspots7.Length - 1)
		{
			element.target = 1;
		}
		else
			element.target = hotspots7[index].position;
	}

	/// <summary>
	/// Returns true only when the current of every ring is exactly 0, and an empty array also
	/// returns true. Each time it returns true, it solves SolveRotations as a side effect.
	/// </summary>
	static bool checkIfRotationCorrect(Element[] elements)
	{
		for (int i = 0; i < elements.Length; i++)
		{
			if (elements[i].current != 0)
			{
				return false;
			}
		}

		solveQuest("SolveRotations");

		return true;
	}

	/// <summary>
	/// Compares all 16 buttons exactly against the rows 1010, 0001, 0110 and 0100 (k1 to k4, b1 to
	/// b4), and the else-if chain stops at the first mismatch. A match stamps keyLid and the key
	/// pickup, which the Up handler requires before the key can be taken.
	/// </summary>
	static void stampKeyIfKeyChestSolved()
	{
		bool ok = true;

		if (k1b1.current != 1) { ok = false; }
		else if (k1b2.current != 0) { ok = false; }
		else if (k1b3.current != 1) { ok = false; }
		else if (k1b4.current != 0) { ok = false; }
		else if (k2b1.current != 0) { ok = false; }
		else if (k2b2.current != 0) { ok = false; }
		else if (k2b3.current != 0) { ok = false; }
		else if (k2b4.current != 1) { ok = false; }
		else if (k3b1.current != 0) { ok = false; }
		else if (k3b2.current != 1) { ok = false; }
		else if (k3b3.current != 1) { ok = false; }
		else if (k3b4.current != 0) { ok = false; }
		else if (k4b1.current != 0) { ok = false; }
		else if (k4b2.current != 1) { ok = false; }
		else if (k4b3.current != 0) { ok = false; }
		else if (k4b4.current != 0) { ok = false; }

		if (ok)
		{
			stampNow(keyLid);
			stampNow(item_chestKeyPickUp);
		}
	}

	/// <summary>
	/// Same comparison, for the pattern 1110 on every row. A match shows the lever camera, opens
	/// the flap and makes note3 usable. Both patterns read the same buttons.
	/// </summary>
	static void stampKeyIfSecretSolved()
	{
		bool ok = true;

		if (k1b1.current != 1) { ok = false; }
		else if (k1b2.current != 1) { ok = false; }
		else if (k1b3.current != 1) { ok = false; }
		else if (k1b4.current != 0) { ok = false; }
		else if (k2b1.current != 1) { ok = false; }
		else if (k2b2.current != 1) { ok = false; }
		else if (k2b3.current != 1) { ok = false; }
		else if (k2b4.current != 0) { ok = false; }
		else if (k3b1.current != 1) { ok = false; }
		else if (k3b2.current != 1) { ok = false; }
		else if (k3b3.current != 1) { ok = false; }
		else if (k3b4.current != 0) { ok = false; }
		else if (k4b1.current != 1) { ok = false; }
		else if (k4b2.current != 1) { ok = false; }
		else if (k4b3.current != 1) { ok = false; }
		else if (k4b4.current != 0) { ok = false; }

		if (ok)
		{
			CameraControls.showActionCamera(camLeftMiddleLever, 2f, 0.25f);
			stampNow(flap, 1, 0.5f);
			note3.usable = true;
		}
	}

	/// <summary>
	/// Each m2 to m4 ring must be exactly 0 or round to 0.33, and the two rings of each pair must
	/// differ after rounding, so one ring of every pair sits at 0 and the other at 0.33. For
	/// example, m2r1 at 0.3312 rounds to 0.33 and passes with m2r2 at 0, while both at 0.33 fail
	/// the pair test.
	/// </summary>
	static bool checkIfLaserRotationCorrect()
	{
		bool correct = true;

		float m2r1Rounded = (float)Math.Round(m2r1.current, 2);
		float m2r2Rounded = (float)Math.Round(m2r2.current, 2);
		float m3r1Rounded = (float)Math.Round(m3r1.current, 2);
		float m3r2Rounded = (float)Math.Round(m3r2.current, 2);
		float m4r1Rounded = (float)Math.Round(m4r1.current, 2);
		float m4r2Rounded = (float)Math.Round(m4r2.current, 2);

		if (m2r1.current != 0 && m2r1Rounded != 0.33f)
		{
			correct = false;
		}
		else if (m2r2.current != 0 && m2r2Rounded != 0.33f)
		{
			correct = false;
		}
		else if (m3r1.current != 0 && m3r1Rounded != 0.33f)
		{
			correct = false;
		}
		else if (m3r2.current != 0 && m3r2Rounded != 0.33f)
		{
			correct = false;
		}
		else if (m4r1.current != 0 && m4r1Rounded != 0.33f)
		{
			correct = false;
		}
		else if (m4r2.current != 0 && m4r2Rounded != 0.33f)
		{
			correct = false;
		}

		// The first time the combined test passes, SolveWind2 is solved; solvedWind2 keeps later
		// frames from solving it again.
		if (correct && m2r1Rounded != m2r2Rounded && m3r1Rounded != m3r2Rounded && m4r1Rounded != m4r2Rounded && !solvedWind2)
		{
			solvedWind2 = true;
			solveQuest("SolveWind2");
		}

		return correct && m2r1Rounded != m2r2Rounded && m3r1Rounded != m3r2Rounded && m4r1Rounded != m4r2Rounded;
	}

	/// <summary>
	/// Rounds m1r1 and m1r2 to two decimals; each must be 0 or 0.83 and they must differ, so one
	/// sits at 0 and the other at 0.83. Unlike the laser check, the 0 test uses the rounded value,
	/// so 0.004 counts as 0.
	/// </summary>
	static bool checkIfMachine1Correct()
	{
		bool correct = true;

		float m1r1Rounded = (float)Math.Round(m1r1.current, 2);
		float m1r2Rounded = (float)Math.Round(m1r2.current, 2);
		if (m1r1Rounded != 0 && m1r1Rounded != 0.83f)
		{
			correct = false;
		}
		else if (m1r2Rounded != 0 && m1r2Rounded != 0.83f)
		{
			correct = false;
		}

		return correct && m1r1Rounded != m1r2Rounded;
	}
}
