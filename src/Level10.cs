/*
 * Sets up and runs one puzzle level. init gives the scene objects their starting visibility,
 * sounds, item slots, quests and camera-to-camera footstep sounds, and processEvent then reacts to
 * Drag, DragEnd, Up and Update events. Four buttons record press durations into rolling histories,
 * which are matched against short and long patterns to open doors or a flap. Three 3x3 grids of
 * toggles are matched against rows of hintMap, and two pullers choose which row the b slots
 * display. The conductor, pole, plank and key are used in a chain: placing the conductor powers
 * the laser, the laser makes the pole usable, the pole and plank build the fence, the fence
 * releases the key, and the key opens the portal. The puzzle state lives in static fields, so init
 * must run before processEvent.
 */
using UnityEngine;

public class Level10 : LevelBase10 {
	// signal phases
	const float min = 0, mid = 0.55f, max = 8;

	/// <summary>
	/// Time.time when the current press on button began, or -1 while no press is under way.
	/// signals1 holds the last four press durations in seconds, oldest first.
	/// </summary>
	static float signal1;
	static float[] signals1;

	/// <summary>
	/// Press start time and four-press history for button3.
	/// </summary>
	static float signal3;
	static float[] signals3;

	/// <summary>
	/// Press start time for button2, which feeds the same duration into both histories below.
	/// </summary>
	static float signal2;
	static float[] signals2A;
	static float[] signals2B;

	/// <summary>
	/// Press start time and seven-press history for button4.
	/// </summary>
	static float signal4;
	static float[] signals4;

	/// <summary>
	/// The order must match the item objects passed to initItems, which usingItem and takeItem rely
	/// on.
	/// </summary>
	enum Items { Key, Pole, Plank, Conductor } // remembers items list in scene exactly, dont forget
	/// <summary>
	/// Hotspots shared by both pullers. The hint lookup in Update multiplies puller1's index by 2
	/// and adds puller2's, so each index must be 0 or 1 to stay inside the four rows of hintMap.
	/// </summary>
	static Hotspot[] pullerHotspots;

	/// <summary>
	/// Timer for the laser ray display: -1 until the conductor is placed and stampTimer starts it.
	/// Update shows a ray only while waitForTimer with the .75 delay returns true.
	/// </summary>
	static float showLaser;

	// key doors
	static float[] signals1KeyMin = new float[] { 0, mid, 0, 0 };
	/// <summary>
	/// Slot i passes when KeyMin[i] &lt;= duration &lt; KeyMax[i], so these pairs spell short,
	/// long, short, short for button, oldest press first. For example, presses of 0.3, 1.2, 0.2 and
	/// 0.4 seconds pass, while any slot still at its starting -1 fails the zero minimum.
	/// </summary>
	static float[] signals1KeyMax = new float[] { mid, max, mid, mid };

	/// <summary>
	/// Button3's pattern: short, short, long, short.
	/// </summary>
	static float[] signals3KeyMin = new float[] { 0, 0, mid, 0 };
	static float[] signals3KeyMax = new float[] { mid, mid, max, mid };

	/// <summary>
	/// Four-press pattern short, long, long, short, checked against button2's history signals2A.
	/// </summary>
	static float[] signals2AKeyMin = new float[] { 0, mid, mid, 0 };
	static float[] signals2AKeyMax = new float[] { mid, max, max, mid };

	/// <summary>
	/// Five-press pattern long, short, short, short, long, checked against signals2B, which button2
	/// fills with the same durations.
	/// </summary>
	static float[] signals2BKeyMin = new float[] { mid, 0, 0, 0, mid };
	static float[] signals2BKeyMax = new float[] { max, mid, mid, mid, max };

	/// <summary>
	/// Seven-press pattern long, long, short, short, short, long, long for button4.
	/// </summary>
	static float[] signals4KeyMin = new float[] { mid, mid, 0, 0, 0, mid, mid };
	static float[] signals4KeyMax = new float[] { max, max, mid, mid, mid, max, max };

	// 1 = target up, -1 = target down
	static float[] hintMap = new float[] {
			1, 1, 1, 1, 1, 1, 1, 1, 1,
			-1, -1, -1, -1, 1, -1, -1, -1, -1,
			1, -1, 1, -1, -1, -1, 1, -1, 1,
			-1, 1, -1, 1, -1, 1, -1, 1, -1,
	};


	/// <summary>
	/// Quest names passed to initQuests; each solveQuest call below uses one of these names.
	/// </summary>
	static string[] quests = new string[] {
		"OpenRightDoor1", "OpenRightDoor2", "GetPlank", "GetScrew", "UseScrew", "GetPole", "OpenPoleAndPlankDoor", "UsePole", "UsePlank", "OpenKeyDoor", "GetKey", "UseKey",
	};

	/// <summary>
	/// Must run before any processEvent call, since it fills pullerHotspots, sets every press
	/// history to -1 and clears the laser timer; running it again resets those states.
	/// </summary>
	public static void init() {
		LevelBase10.initLevel();
		// The second list holds the same twelve names as quests, with GetPole and
		// OpenPoleAndPlankDoor swapped.
		LevelBase.initQuests(quests, new string[] { "OpenRightDoor1", "OpenRightDoor2", "GetPlank", "GetScrew", "UseScrew", "OpenPoleAndPlankDoor", "GetPole", "UsePole", "UsePlank", "OpenKeyDoor", "GetKey", "UseKey" });
		// The four offsets and the four scene objects line up by position with Items, so
		// item_chestKeyFloor is the Key and item_conductor the Conductor.
		LevelBase.initItems(typeof(Items), new ItemTransformOffset[] { new ItemTransformOffset(00, 00, 00, +165.1f, +127.2f, +42.8f, 12), new ItemTransformOffset(.03f, .1f, 00, -124.2470f, -138.624f, -3.96499f, 26), new ItemTransformOffset(00, 00, 00, -64f, +136.09f, -85.3f, 16), new ItemTransformOffset(-.01f, -.15f, 00, -83.3f, +502.2f, 00, 26) }, item_chestKeyFloor, item_pole, item_plank, item_conductor);

		// access item alt objects directly
		LevelBase.itemAltObjects[(int)Items.Pole] = item_poleInventory;
		LevelBase.itemAltObjects[(int)Items.Plank] = item_plankInventory;

		// Both pullers pick from this one hotspot set in Update.
		pullerHotspots = LevelBase.regularHotspots(1);

		// state control
		CameraControls.setElementAxis(rotatorHint, UnityEngine.Vector3.up);
		CameraControls.setElementAxis(rotatorHint2, UnityEngine.Vector3.up);
		CameraControls.setElementAxis(rotatorHint3, UnityEngine.Vector3.up);

		camStep1.cameraType = camStep2.cameraType = camRight3.cameraType = CameraType.LookX100;
		camInsideTurn.cameraType = CameraType.LookX360;

		// No laser is shown until the conductor is placed and starts this timer.
		showLaser = -1;

		artifact.usable = false;
		chestKey.visible = false;

		// set start states
		button4.visible = false;
		// button4 and note3 stay out of play until the key sits in place and the button4 pattern
		// opens the flap.
		note3.usable = false;

		// add portal particles
		LevelBase.portalParticles = (GameObject)GameObject.Instantiate(Resources.Load("PortalParticles"));
		// Parented under portalEnergy without keeping its world position, and hidden until the key
		// is used.
		LevelBase.portalParticles.transform.SetParent(portalEnergy.gameObject.transform, false);
		LevelBase.portalParticles.SetActive(false);

		chestKey.visible = portalEnergy.visible = false;
		portal.usable = false;

		foreach (var l in jList) l.animateMaterialTo = 1;
		foreach (var l in gList) l.animateMaterialTo = 1;
		foreach (var l in hList) l.animateMaterialTo = 1;

		foreach (var l in blinkShortList) l.animateMaterialTo = -1;
		foreach (var l in blinkLongList) l.animateMaterialTo = -1;

		button.animateMaterialTo = 1;
		button2.animateMaterialTo = 1;
		button3.animateMaterialTo = 1;

		// -1 marks that no press is under way. The -1 slots in each history fail every key's
		// minimum of 0, so a door opens only after its button has been pressed at least as many
		// times as its pattern is long.
		signal4 = signal3 = signal2 = signal1 = -1;
		signals1 = new float[] { -1, -1, -1, -1 };
		signals3 = new float[] { -1, -1, -1, -1 };
		signals2A = new float[] { -1, -1, -1, -1 };
		signals2B = new float[] { -1, -1, -1, -1, -1 };
		signals4 = new float[] { -1, -1, -1, -1, -1, -1, -1 };

		conductorPlaced.visible = false;
		conductorPowerActive.visible = false;

		// The pole can't be picked up until the laser check in Update makes it usable.
		item_pole.usable = false;
		plankPlaced.visible = false;
		polePlaced.visible = false;

		// set sounds
		chestKey.soundActivate = new Sound(AudioLib.gateStoneInsert);
		portal.soundLoop = new Sound(AudioLib.portalAmbience, true);
		portalEnergy.soundActivate = new Sound(AudioLib.portalOpen);
		foreach (var l in jList) l.soundActivate = new Sound(AudioLib.stoneClick);
		foreach (var l in gList) l.soundActivate = new Sound(AudioLib.stoneClick);
		foreach (var l in hList) l.soundActivate = new Sound(AudioLib.stoneClick);
		doorStraight.soundSlide = new Sound(AudioLib.hugeStoneSlide, true);
		doorLeft.soundSlide = new Sound(AudioLib.hugeStoneSlide, true);
		gate2.soundSlide = new Sound(AudioLib.hugeStoneSlide, true);
		doorLeft4.soundSlide = new Sound(AudioLib.hugeStoneSlide, true);
		doorRight1.soundSlide = new Sound(AudioLib.hugeStoneSlide, true);
		doorRight2.soundSlide = new Sound(AudioLib.hugeStoneSlide, true);
		doorRight3.soundSlide = new Sound(AudioLib.hugeStoneSlide, true);
		doorRight4.soundSlide = new Sound(AudioLib.hugeStoneSlide, true);
		rotatorHint.soundLoop = new Sound(AudioLib.stoneCaseSlide, true, 0, 8);
		rotatorHint2.soundLoop = new Sound(AudioLib.stoneCaseSlide, true, 0, 9);
		rotatorHint3.soundLoop = new Sound(AudioLib.stoneCaseSlide, true, 0, 9);
		foreach (var l in blinkShortList) l.soundActivate = new Sound(AudioLib.lightSignalShort, .5f);
		foreach (var l in blinkLongList) l.soundActivate = new Sound(AudioLib.lightSignalLong, .5f);

		puller1.soundSlide = new Sound(AudioLib.stoneSlide, true, 5, 10);
		puller2.soundSlide = new Sound(AudioLib.stoneSlide, true, 5, 10);
		// Every third b slot shares one of three stoneClickLong settings, cycling by i % 3.
		for (var i = 0; i < bList.Length; i++) {
			if (i % 3 == 0) {
				bList[i].soundSlide = new Sound(AudioLib.stoneClickLong, 0, .1f);
			} else if (i % 3 == 1) {
				bList[i].soundSlide = new Sound(AudioLib.stoneClickLong, .15f, .25f);
			} else if (i % 3 == 2) {
				bList[i].soundSlide = new Sound(AudioLib.stoneClickLong, .3f, .4f);
			}
		}

		conductorPlaced.soundActivate = new Sound(AudioLib.stoneScrew, false, 60, 80);

		rayBounce.soundLoop = new Sound(AudioLib.laserLoop, true, 50, 65, .8f);
		rayBounceBad.soundLoop = new Sound(AudioLib.laserLoop, true, 50, 65, .8f);
		rayPass.soundLoop = new Sound(AudioLib.laserLoop, true, 50, 65, .8f);
		rayBounce.soundActivate = new Sound(AudioLib.laserTurnOn, .8f);
		rayBounceBad.soundActivate = new Sound(AudioLib.laserTurnOn, .8f);
		rayPass.soundActivate = new Sound(AudioLib.laserTurnOn, .8f);

		receiver.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, .5f);

		item_pole.soundActivate = new Sound(AudioLib.dropMetalBar, false);
		polePlaced.soundActivate = new Sound(AudioLib.putMetalPole, .5f);
		plankPlaced.soundActivate = new Sound(AudioLib.putMetalPlank, false);
		pp1.soundActivate = new Sound(AudioLib.stonePillarsCrashDelayed, .5f);

		flap.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, .6f);

		// Each pair gives the footstep sound for moving between two cameras; the first entry
		// starts from null.
		LevelBase.initMovementSounds(new CameraPairSound[] {
			new CameraPairSound(null, camMain, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camMain, camStep1, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camStep1, camStep2, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camStep2, camSimon1, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camStep2, camRight1, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camRight1, camSimon3, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camRight1, camRight2, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camRight2, camHint, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camRight2, camRight3, new Sound(AudioLib.sandRun, true)),
			new CameraPairSound(camRight3, camSimon2, new Sound(AudioLib.sandRun, true)),
			new CameraPairSound(camRight3, camRamp, new Sound(AudioLib.sandRun, true)),
			new CameraPairSound(camRight3, camBack2, new Sound(AudioLib.sandRun, true)),
			new CameraPairSound(camStep2, camStep3, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camStep3, camC1, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camStep3, camStep4, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camStep1, camC2, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camStep1, camLeft2, new Sound(AudioLib.sandRun, true)),
			new CameraPairSound(camLeft2, camLookout, new Sound(AudioLib.stoneWalk, true)),
			new CameraPairSound(camLeft2, camInsideTurn, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camInsideTurn, camLeftB, new Sound(AudioLib.sandRun, true)),
			new CameraPairSound(camLeftB, camC3, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camLeftB, camLeft4, new Sound(AudioLib.sandWalk, true)),
			new CameraPairSound(camLeft4, camTop, new Sound(AudioLib.stoneRun, true)),
		});

		// The level starts at camMain.
		CameraControls.pushCamera(camMain);
	}

	/// <summary>
	/// Drag and DragEnd drive dragged elements and time button presses, Up handles clicks and item
	/// use, and Update advances animations by Time.deltaTime and checks the puzzles.
	/// </summary>
	public static void processEvent(InteractionEventType type) {
		if (type == InteractionEventType.Drag || type == InteractionEventType.DragEnd) {
			var end = type == InteractionEventType.DragEnd;
			// Dragging the pointer up lowers the receiver's state, at half the pointer's vertical
			// difference.
			if (receiver.focused) {
				LevelBase.stateOffset(receiver, -CameraControls.difference.y * .5f, end);
			}
			// The proxy moves gate2 and gate3 by the same offset so they stay in step; after the
			// proxy is released, Update finishes the motion.
			if (gate2Proxy.focused) {
				LevelBase.stateOffset(LevelBase10.gate2, CameraControls.difference.y * .2f, end);
				LevelBase.stateOffset(LevelBase10.gate3, CameraControls.difference.y * .2f, end);
			}
			if (puller1.focused) LevelBase.stateOffset(puller1, CameraControls.difference.y, end);
			if (puller2.focused) LevelBase.stateOffset(puller2, CameraControls.difference.y, end);
			if (button.focused) {
				// The press itself is timed from the first Drag event while focused. Only DragEnd
				// commits a duration.
				LevelBase.stateOffset(button, Time.deltaTime * 4, true);
				if (signal1 == -1) signal1 = Time.time;
				if (end) {
					for (var i = 0; i < signals1.Length - 1; i++) signals1[i] = signals1[i + 1];
					// The history shifts left, dropping the oldest duration and putting the newest
					// last. For example, {0.3, 1.2, 0.2, 0.4} followed by a 0.9 s press becomes
					// {1.2, 0.2, 0.4, 0.9}.
					signals1[signals1.Length - 1] = Time.time - signal1;
					signal1 = -1;
					// Flashes the short light for a press under mid and the long light otherwise;
					// Update sends it back once it reaches 1.
					LevelBase.stampNow(signals1[signals1.Length - 1] >= 0 && signals1[signals1.Length - 1] < mid ? blinkShort1 : blinkLong1, 5);
					var valid = true;
					// Every slot must fall in its window, so one wrong press spoils the pattern
					// until enough correct presses push it out of the history.
					for (var i = 0; i < signals1.Length; i++) valid &= signals1[i] >= signals1KeyMin[i] && signals1[i] < signals1KeyMax[i];
					// The quest is solved only when the stampNow call on doorRight1 also returns
					// true.
					if (valid && LevelBase.stampNow(doorRight1, 1)) LevelBase.solveQuest("OpenRightDoor1");
				}
			}
			if (button2.focused) {
				LevelBase.stateOffset(button2, Time.deltaTime * 4, true);
				if (signal2 == -1) signal2 = Time.time;
				if (end) {
					for (var i = 0; i < signals2A.Length - 1; i++) signals2A[i] = signals2A[i + 1];
					for (var i = 0; i < signals2B.Length - 1; i++) signals2B[i] = signals2B[i + 1];
					// Both histories take the same duration, so one sequence on button2 is checked
					// against two patterns at once.
					signals2A[signals2A.Length - 1] = signals2B[signals2B.Length - 1] = Time.time - signal2;
					signal2 = -1;
					LevelBase.stampNow(signals2A[signals2A.Length - 1] >= 0 && signals2A[signals2A.Length - 1] < mid ? blinkShort3 : blinkLong3, 5);
					var valid1 = true;
					var valid2 = true;
					for (var i = 0; i < signals2A.Length; i++) valid1 &= signals2A[i] >= signals2AKeyMin[i] && signals2A[i] < signals2AKeyMax[i];
					for (var i = 0; i < signals2B.Length; i++) valid2 &= signals2B[i] >= signals2BKeyMin[i] && signals2B[i] < signals2BKeyMax[i];
					// If the four-press pattern opens doorRight3, valid2 is cleared so the same
					// press can't also open doorRight4.
					if (valid1 && LevelBase.stampNow(doorRight3, 1)) { LevelBase.solveQuest("OpenPoleAndPlankDoor"); valid2 = false; }
					if (valid2 && LevelBase.stampNow(doorRight4, 1)) { LevelBase.solveQuest("OpenKeyDoor"); valid1 = false; }
				}
			}
			if (button3.focused) {
				LevelBase.stateOffset(button3, Time.deltaTime * 4, true);
				if (signal3 == -1) signal3 = Time.time;
				if (end) {
					for (var i = 0; i < signals3.Length - 1; i++) signals3[i] = signals3[i + 1];
					signals3[signals3.Length - 1] = Time.time - signal3;
					signal3 = -1;
					LevelBase.stampNow(signals3[signals3.Length - 1] >= 0 && signals3[signals3.Length - 1] < mid ? blinkShort2 : blinkLong2, 5);
					var valid = true;
					for (var i = 0; i < signals3.Length; i++) valid &= signals3[i] >= signals3KeyMin[i] && signals3[i] < signals3KeyMax[i];
					if (valid && LevelBase.stampNow(doorRight2, 1)) LevelBase.solveQuest("OpenRightDoor2");
				}
			}
			if (button4.focused) {
				LevelBase.stateOffset(button4, Time.deltaTime * 4, true);
				if (signal4 == -1) signal4 = Time.time;
				if (end) {
					for (var i = 0; i < signals4.Length - 1; i++) signals4[i] = signals4[i + 1];
					signals4[signals4.Length - 1] = Time.time - signal4;
					signal4 = -1;
					LevelBase.stampNow(signals4[signals4.Length - 1] >= 0 && signals4[signals4.Length - 1] < mid ? blinkShort4 : blinkLong4, 5);
					var valid = true;
					for (var i = 0; i < signals4.Length; i++) valid &= signals4[i] >= signals4KeyMin[i] && signals4[i] < signals4KeyMax[i];
					// A correct seven-press sequence stamps the flap, shows camLeftB and makes
					// note3 usable, but only when that stampNow call returns true.
					if (valid && LevelBase.stampNow(flap, 1, .5f)) {
						CameraControls.showActionCamera(camLeftB, 2, .25f);
						note3.usable = true;
					}
				}
			}
		}
		if (type == InteractionEventType.Up) {
			// cameras near doors
			if (insideTurnAround.focused && gate2.current > .8f) CameraControls.pushCamera(camInsideTurn);
			if (step1.focused) CameraControls.pushCamera(camStep1);
			if (lookoutZoom.focused) CameraControls.pushCamera(camLookout);
			if (step2.focused) CameraControls.pushCamera(camStep2);
			if (step3.focused) CameraControls.pushCamera(camStep3);
			if (zoomC1.focused) CameraControls.pushCamera(camC1);
			if (zoomC2.focused) CameraControls.pushCamera(camC2);

			if (sim1.focused) CameraControls.pushCamera(camSimon1);
			if (sim2.focused) CameraControls.pushCamera(camSimon2);
			if (sim3.focused) CameraControls.pushCamera(camSimon3);

			if (zoomHint.focused) CameraControls.pushCamera(camHint);

			// Stepping through one of these doors needs that door above .9.
			if (stepLeft1.focused && doorLeft.current > .9f) CameraControls.pushCamera(camLeft2, camLeft1, .8f);
			if (stepRight1.focused && doorRight1.current > .9f) CameraControls.pushCamera(camRight1);
			if (stepRight2.focused && doorRight2.current > .9f) CameraControls.pushCamera(camRight2);

			for (var i = 0; i < 9; i++) {
				// The first click on a grid cell stamps it toward 1, and later clicks stamp it
				// against its current direction, so each click reverses it.
				if (gList[i].focused) LevelBase.stampNow(gList[i], !LevelBase.wasStamped(gList[i]) ? 1 : -gList[i].direction);
				if (hList[i].focused) LevelBase.stampNow(hList[i], !LevelBase.wasStamped(hList[i]) ? 1 : -hList[i].direction);
				if (jList[i].focused) LevelBase.stampNow(jList[i], !LevelBase.wasStamped(jList[i]) ? 1 : -jList[i].direction);
			}
			// player plant pole and plank into plank fence
			if (LevelBase.usingItem((int)Items.Pole) && placePole.hit) {
				polePlaced.visible = true;
				CameraControls.removeUsedItem();
				LevelBase.solveQuest("UsePole");
			}
			// After the plank is placed, placePole is made unusable.
			if (LevelBase.usingItem((int)Items.Plank) && placePole.hit && polePlaced.visible) {
				placePole.usable = false;
				plankPlaced.visible = true;
				CameraControls.removeUsedItem();
				LevelBase.solveQuest("UsePlank");
			}
			// Clicking the finished fence stamps item_chestKeyFloor, pp1, pp2 and plankPlaced
			// together; the key can then be taken once its state passes .9.
			if (plankPlaced.focused) {
				LevelBase.stampNow(item_chestKeyFloor);
				LevelBase.stampNow(pp1);
				LevelBase.stampNow(pp2);
				LevelBase.stampNow(plankPlaced);
			}
			// pick up conductor, pole and plank
			if (item_conductor.focused) {
				CameraControls.takeItem(Items.Conductor);
				LevelBase.solveQuest("GetScrew");
			}
			if (item_pole.focused) {
				CameraControls.takeItem(Items.Pole);
				LevelBase.solveQuest("GetPole");
			}
			if (item_plank.focused) {
				CameraControls.takeItem(Items.Plank);
				LevelBase.solveQuest("GetPlank");
			}
			// conductor into receiver
			if (LevelBase.usingItem((int)Items.Conductor) && placeConductor.hit) {
				conductorPlaced.visible = true;
				CameraControls.removeUsedItem();
				CameraControls.showActionCamera(camLookLaserActivated, 1, .3f);
				LevelBase.stampTimer(ref showLaser);
				conductorPowerActive.visible = true;
				conductorPowerInactive.visible = false;
				LevelBase.solveQuest("UseScrew");
			}
			if (step4.focused && doorStraight.current > .9f) CameraControls.pushCamera(camStep4);
			if (stepRight3.focused) CameraControls.pushCamera(camRight3, null, 0.8f);
			if (zoomLeft3.focused) CameraControls.pushCamera(camLeftB, camLeftBVia, .9f);
			if (zoomC3.focused) CameraControls.pushCamera(camC3);
			if (zoomLeft5.focused) CameraControls.pushCamera(camTop, camLeft6, .8f);
			// camBack2 is reached through two via cameras.
			if (stepRight5.focused && doorRight4.current > .9f) CameraControls.pushCamera(camBack2, new Element[] { camBackVia1, camBackVia2 });
			if (zoomLeft4.focused && doorLeft4.current > .9f) CameraControls.pushCamera(camLeft4);
			if (stepRight4.focused && doorRight3.current > .9f) CameraControls.pushCamera(camRamp);

			// item get
			if (item_chestKeyFloor.focused && item_chestKeyFloor.current > .9f) {
				CameraControls.takeItem(Items.Key);
				LevelBase.solveQuest("GetKey");
			}

			// portal
			if (portal.focused) {
				// Mutes the portal's looping sound as the level ends.
				CameraControls.finishLevel(camThroughPortal);
				LevelBase10.portal.soundLoop.source.mute = true;
			}
			// The stampNow on chestKey is part of the condition, so the key is used only when that
			// call returns true. When chestKey's state later reaches 1, Update brings out button4.
			if (LevelBase.usingItem((int)Items.Key) && placeKey.hit && LevelBase.stampNow(chestKey, 2)) {
				portal.usable = true;
				placeKey.visible = false;
				CameraControls.removeUsedItem();
				chestKey.visible = true;
				portalEnergy.visible = true;
				// enable portal particles
				if (LevelBase.portalParticles) {
					LevelBase.portalParticles.SetActive(true);
				}
				LevelBase.solveQuest("UseKey");
			}
		}
		if (type == InteractionEventType.Update) {
			// blinks off after signaling
			foreach (var b in blinkShortList) if (b.current == 1) LevelBase.stampNow(b, -3);
			foreach (var b in blinkLongList) if (b.current == 1) LevelBase.stampNow(b, -3);

			// gate2 state control
			if (!gate2Proxy.focused && gate2.current > .5f) {
				LevelBase.stateOffset(LevelBase10.gate2, Time.deltaTime * .5f, true);
				LevelBase.stateOffset(LevelBase10.gate3, Time.deltaTime * .5f, true);
			}
			if (!gate2Proxy.focused && gate2.current < .2f) {
				LevelBase.stateOffset(LevelBase10.gate2, -Time.deltaTime * .5f, true);
				LevelBase.stateOffset(LevelBase10.gate3, -Time.deltaTime * .5f, true);
			}

			// All three rays are hidden first, so at most one shows per update. With gate2 under
			// .075 the ray bounces, as rayBounce if the receiver is past .9 and rayBounceBad
			// otherwise; with the gate higher, rayPass shows.
			rayBounceBad.visible = rayBounce.visible = rayPass.visible = false;
			if (LevelBase.waitForTimer(ref showLaser, .75f)) {
				if (gate2.current < .075f) {
					if (receiver.current > .9f) rayBounce.visible = true;
					else rayBounceBad.visible = true;
				} else rayPass.visible = true;
			}

			// With the receiver past .9, gate2 under .075 and the conductor placed, the clamp1
			// stamp gates the rest. If it returns true, camOverview shows, clamp2 and item_pole
			// are stamped and the pole becomes usable.
			if (receiver.current > .9f && gate2.current < .075f && conductorPlaced.visible && LevelBase.stampNow(clamp1, 1, 1)) {
				CameraControls.showActionCamera(camOverview, 2.5f);
				LevelBase.stampNow(clamp2, 1, 1);
				LevelBase.stampNow(item_pole, 1, 1);
				item_pole.usable = true;
			}

			// secret passage
			var gMatch = true;
			var hMatch = true;
			var jMatch = true;
			for (var i = 0; i < 9; i++) {
				gMatch &= gList[i].current < .1f && hintMap[18 + i] == 1 || gList[i].current > .9f && hintMap[18 + i] == -1;
				hMatch &= hList[i].current < .1f && hintMap[27 + i] == 1 || hList[i].current > .9f && hintMap[27 + i] == -1;
				jMatch &= jList[i].current < .1f && hintMap[9 + i] == 1 || jList[i].current > .9f && hintMap[9 + i] == -1;
			}
			// A matched grid stamps its door and shows its camera: hList drives doorLeft4, jList
			// doorLeft and gList doorStraight.
			if (hMatch && LevelBase.stampNow(doorLeft4, .5f, .2f)) CameraControls.showActionCamera(camLookC3, 1f);
			if (jMatch && LevelBase.stampNow(doorLeft, .5f, .2f)) CameraControls.showActionCamera(camLookC2, 1f);
			if (gMatch && LevelBase.stampNow(doorStraight, .5f, .2f)) CameraControls.showActionCamera(camLookC1, 1);

			// buttons animate back if not focused
			if (!button.focused) LevelBase.stateOffset(button, -Time.deltaTime * 8, true);
			if (!button2.focused) LevelBase.stateOffset(button2, -Time.deltaTime * 8, true);
			if (!button3.focused) LevelBase.stateOffset(button3, -Time.deltaTime * 8, true);
			if (!button4.focused) LevelBase.stateOffset(button4, -Time.deltaTime * 8, true);

			// pullers animate to hotspots
			if (!puller1.focused) LevelBase.moveTowardsHotspot(puller1, LevelBase.pickHotspot(puller1, pullerHotspots), Time.deltaTime * .1f);
			if (!puller2.focused) LevelBase.moveTowardsHotspot(puller2, LevelBase.pickHotspot(puller2, pullerHotspots), Time.deltaTime * .1f);

			// b slots animate to puzzle hint
			var hintsIndex = LevelBase.pickHotspotIndex(puller1, pullerHotspots) * 2 + LevelBase.pickHotspotIndex(puller2, pullerHotspots);
			for (var i = 0; i < bList.Length; i++) {
				LevelBase.stateOffset(bList[i], hintMap[hintsIndex * 9 + i] * Time.deltaTime, true);
			}
			// The rotators turn continuously, the third in the opposite direction.
			LevelBase.stateOffset(rotatorHint, Time.deltaTime * .2f, true);
			LevelBase.stateOffset(rotatorHint2, Time.deltaTime * .2f, true);
			LevelBase.stateOffset(rotatorHint3, -Time.deltaTime * .2f, true);

			// button 4 appears when the artifact is in place
			if (chestKey.current == 1 && !button4.visible) {
				chestKey.visible = false;
				button4.visible = true;
			}
		}
	}
}
