/*
 * Runs one level's puzzles. init sets up items, quests, sounds, camera links and starting
 * visibility, and processEvent then handles every interaction event by its type. Drag and DragEnd
 * drive four press-timing puzzles and a row of swinging elements. Up handles moving between
 * cameras, picking up pies and placing them in slots or on scales, whose arrangements unlock
 * doors, locks and boards. Update animates the swings, resets lit blinks and returning buttons,
 * and checks the swing pattern that frees the chest key. All state is static, so init must run
 * before processEvent, and init resets the pie, slot, scale and swing arrays.
 */
using UnityEngine;

public class Level15 : LevelBase15 {

	/// <summary>
	/// Bounds, in seconds, for classifying a press duration: [min, mid) counts as short and [mid,
	/// max) as long.
	/// </summary>
	private const float min = 0f;
	private const float mid = 0.55f;
	private const float max = 8f;

	/// <summary>
	/// Per pie, whether its GetPie quest was already solved, so picking the pie up again does not
	/// solve it twice.
	/// </summary>
	private static bool[] solvedGetPies;
	/// <summary>
	/// Per slot in cList, the 0-based index into item_pieList of the pie sitting there, or -1 when
	/// the slot is empty.
	/// </summary>
	private static int[] placed;
	/// <summary>
	/// Per spot in ssList, the 1-based pie number lying there, or 0 when empty; the board equations
	/// below add and subtract these values directly.
	/// </summary>
	private static int[] scales;

	private static ParticleSystem pParticlesSand;

	/// <summary>
	/// Enum order fixes the item numbers: Key is 0 and Pie1..Pie5 are 1..5, which is why pies are
	/// taken and tested as 1 + index.
	/// </summary>
	private enum Items { Key, Pie1, Pie2, Pie3, Pie4, Pie5 };

	/// <summary>
	/// keys[0] is the short range and keys[1] the long range; the signalsNKeys arrays index into
	/// it. A 0.3 s press fits keys[0], a 1.2 s press fits keys[1], and a 9 s press fits neither.
	/// </summary>
	private static Vector2[] keys = new Vector2[] { new Vector2(min, mid), new Vector2(mid, max) };
	/// <summary>
	/// Each puzzle keeps signalN, the Time.time at which the current press began (-1 while none is
	/// in progress), and signalsN, its latest durations with the oldest first. signalsNKeys is the
	/// required pattern, e.g. short, short, short, long for puzzle 1. The -1 starting entries fall
	/// inside no range, so a full window of presses is needed.
	/// </summary>
	private static float signal1 = -1f;
	private static float[] signals1 = new float[] { -1f, -1f, -1f, -1f };
	private static int[] signals1Keys = new int[] { 0, 0, 0, 1 };
	private static float signal2 = -1f;
	private static float[] signals2 = new float[] { -1f, -1f, -1f, -1f };
	private static int[] signals2Keys = new int[] { 0, 0, 1, 0 };
	private static float signal3 = -1f;
	private static float[] signals3 = new float[] { -1f, -1f, -1f, -1f, -1f };
	private static int[] signals3Keys = new int[] { 0, 1, 0, 0, 1 };
	private static float signal4 = -1f;
	private static float[] signals4 = new float[] { -1f, -1f, -1f, -1f, -1f, -1f };
	private static int[] signals4Keys = new int[] { 0, 1, 0, 0, 1, 0 };

	/// <summary>
	/// Quest identifiers, passed to initQuests and later solved by name.
	/// </summary>
	private static string[] quests = new string[] { "GetPie4", "SolveSimon1", "GetPie3", "SolveSimon2", "GetPie1", "SolveSimon3", "GetPie2",
		"SolveSimon4", "GetPie5", "OpenClosed", "SolveBoard1", "SolveBoard2", "SolveBoard3", "SolveBoard4", "SolveBoard5",
		"SolveLight", "GetKey", "UseKey" };

	/// <summary>
	/// Per bList element, the time from which its swing is measured; init writes one entry per
	/// bList element, so bList may hold at most 9.
	/// </summary>
	private static float[] stamps = new float[9];

	/// <summary>
	/// Pie indices required in slots 0..4 to open the closed door, e.g. slot 0 must hold index 3,
	/// which is Pie4. The two Secret arrays are alternative arrangements that open the flap
	/// instead.
	/// </summary>
	private static int[] correctPlaced = new int[] { 3, 1, 4, 2, 0 };
	private static int[] correctPlacedSecret = new int[] { 2, 0, 4, 3, 1 };
	private static int[] correctPlacedSecret2 = new int[] { 0, 2, 4, 1, 3 };

	public static void init() {

		CameraControls.cameraDistanceThreshold = 150f;

		LevelBase15.initLevel();
		LevelBase.initItems(typeof(Items),
			new ItemTransformOffset[] {
				new ItemTransformOffset(-0.01f, 0f, 0f, -11.4f, -56.46f, -137.2f, 25),
				new ItemTransformOffset(-0.02f, 0.07f, 0f, -14.25f, 171.8f, -8.9f, 10.85225f),
				new ItemTransformOffset(-0.02f, 0.07f, 0f, -14.25f, 171.8f, -8.9f, 10.85225f),
				new ItemTransformOffset(-0.02f, 0.07f, 0f, -14.25f, 171.8f, -8.9f, 10.85225f),
				new ItemTransformOffset(-0.02f, 0.07f, 0f, -14.25f, 171.8f, -8.9f, 10.85225f),
				new ItemTransformOffset(-0.02f, 0.07f, 0f, -14.25f, 171.8f, -8.9f, 10.85225f)
			},
			new Element[] {
				item_chestKeyPickup, item_pie1, item_pie2, item_pie3, item_pie4, item_pie5
			}
		);
		// The same quest array is passed as both arguments.
		LevelBase.initQuests(quests, quests);

		// These arrays are rebuilt on each init, so re-entering the level starts with no pies
		// collected or placed.
		solvedGetPies = new bool[5];
		placed = new int[] { -1, -1, -1, -1, -1 };
		scales = new int[18];

		for (int i = 0; i < bList.Length; i++) {
			// A stamp far in the past makes dif huge in the Update swing formula, so the swing
			// starts at rest: at dif = 10000 the denominator is about 2.25e7 and the angle is
			// effectively 0.
			stamps[i] = -10000;
			CameraControls.setElementAxis(bList[i], Vector3.up);
		}

		CameraControls.setElementAxis(rotatorHint1, Vector3.up);
		CameraControls.setElementAxis(rotatorHint2, Vector3.up);
		CameraControls.setElementAxis(rotatorHint3, Vector3.up);

		camDeviceD.cameraCrane = deviceDCrane;
		camDeviceD.cameraType = CameraType.LookCraneHorizontal;
		camDeviceD.cameraCrane = deviceDCrane;
		camDeviceD.cameraType = CameraType.LookCraneHorizontal;
		camDeviceD.cameraCrane = deviceDCrane;
		camDeviceD.cameraType = CameraType.LookCraneHorizontal;

		foreach (Element b in blinkShortList)
			b.animateMaterialTo = -1f;
		foreach (Element b in blinkLongList)
			b.animateMaterialTo = -1f;

		// These start disabled and are enabled by puzzles: the key pickup by the swing pattern,
		// item_pie5 by button4, chestZoom by board 5, note3 by a secret arrangement and the portal
		// by the key.
		item_chestKeyPickup.usable = false;
		item_pie5.usable = false;
		chestZoom.usable = false;
		chestKey.visible = false;
		note3.usable = false;

		// The particles are parented with worldPositionStays false, so they take the portal
		// energy's position, and they stay inactive until the key is used.
		portalParticles = (GameObject) GameObject.Instantiate(Resources.Load("PortalParticles"));
		portalParticles.transform.SetParent(portalEnergy.gameObject.transform, false);
		portalParticles.SetActive(false);

		chestKey.visible = false;
		portalEnergy.visible = false;
		portal.usable = false;

		button4.dragPriority = true;

		chestKey.soundActivate = new Sound(AudioLib.gateStoneInsert, false, 50f, 70f, 1f);
		portal.soundLoop = new Sound(AudioLib.portalAmbience, true, 50f, 70f, 1f);
		portalEnergy.soundActivate = new Sound(AudioLib.portalOpen, false, 50f, 70f, 1f);
		foreach (Element e in rotatorHintList)
			e.soundLoop = new Sound(AudioLib.stoneCaseSlide, true, 1f, 18f, 0.8f);
		foreach (Element e in blinkShortList)
			e.soundActivate = new Sound(AudioLib.lightSignalShort, 0.35f);
		foreach (Element e in blinkLongList)
			e.soundActivate = new Sound(AudioLib.lightSignalLong, 0.35f);
		blockerB.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 150f, 350f, 1f);
		blockerC.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 150f, 550f, 1f);
		blockerD.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 150f, 550f, 1f);
		blockerE.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.6f);
		noteRock.soundActivate = new Sound(AudioLib.stoneDrop, 0.5f);
		foreach (Element e in item_pieList)
			e.soundActivate = new Sound(AudioLib.stoneClickShort, false, 50f, 70f, 1f);
		closed2.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 100f, 150f, 1f);
		foreach (Element e in lockList)
			e.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 150f, 1f);
		doorOne.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 100f, 200f, 1f);
		foreach (Element e in bList)
			e.soundCustom = new Sound(AudioLib.smallStoneSwing, 0.6f);
		keyDoorR.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 1f);
		flap.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.6f);
		
		// The scene must contain an object named PParticlesSand with a ParticleSystem; it is
		// stopped here and played when the correct pie arrangement opens the door.
		pParticlesSand = GameObject.Find("PParticlesSand").GetComponent<ParticleSystem>();
		pParticlesSand.Stop();

		// Footstep sound to play for each listed pair of cameras.
		LevelBase.initMovementSounds(new CameraPairSound[] {
			new CameraPairSound(null, camMain, new Sound(AudioLib.sandWalk, true, 50f, 70f, 1f)),
			new CameraPairSound(camMain, camDeviceA, new Sound(AudioLib.sandWalk, true, 50f, 70f, 1f)),
			new CameraPairSound(camMain, camDeviceB, new Sound(AudioLib.sandWalk, true, 50f, 70f, 1f)),
			new CameraPairSound(camMain, camDeviceC, new Sound(AudioLib.sandRun, true, 50f, 70f, 1f)),
			new CameraPairSound(camMain, camDeviceD, new Sound(AudioLib.sandRun, true, 50f, 70f, 1f)),
			new CameraPairSound(camMain, camFront, new Sound(AudioLib.sandWalk, true, 50f, 70f, 1f)),
			new CameraPairSound(camFront, camTablePuzzle, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound(camFront, camDeviceC, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound(camFront, camDeviceD, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound(camFront, camDown1, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown1, camDown2, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown2, camBoard1, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown2, camDown3, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown3, camBoard2, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown3, camDown4, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown4, camBoard3, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown4, camDown5, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown5, camBoard4, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown5, camDown6, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown6, camBoard5, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown6, camDown7, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown7, camLaserPuzzle, new Sound(AudioLib.sandRun, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown7, camDown8, new Sound(AudioLib.sandRun, true, 50f, 70f, 1f)),
			new CameraPairSound(camDown7, camChest, new Sound(AudioLib.sandRun, true, 50f, 70f, 1f))
		});

		// Starts the level at the main camera.
		CameraControls.pushCamera(camMain, null, 1f);
	}

	/// <summary>
	/// Returns true only on the DragEnd whose recorded duration completes the button's pattern,
	/// otherwise false. The timing state is passed by ref so one routine serves all four buttons.
	/// While the button is held, its state advances by 4 per second.
	/// </summary>
	private static bool handleTimedSignal(InteractionEventType type, Element button, 
			ref float signal, ref float[] signals, ref int[] signalKeys, Element blinkShort, Element blinkLong) {

		if (type == InteractionEventType.Drag || type == InteractionEventType.DragEnd) {

			bool ended = type == InteractionEventType.DragEnd;

			if (button.focused) {
				
				LevelBase.stateOffset(button, Time.deltaTime * 4, true);

				// The start is only captured once per press. Repeated Drag events while held keep
				// the original time.
				if (signal == -1f)
					signal = Time.time;
				// On release the window slides left by one, dropping the oldest duration and
				// appending the new one, and the matching short or long blink lights as feedback.
				if (ended) {

					for (int i = 0; i < signals.Length - 1; i++)
						signals[i] = signals[i + 1];
					signals[signals.Length - 1] = Time.time - signal;
					signal = -1;

					LevelBase.stampNow(
						signals[signals.Length - 1] >= 0f && signals[signals.Length - 1] < mid ? blinkShort : blinkLong,
						5f, 0f, false);

					// Every entry must lie in its key's range. For example, signals1 = [0.2, 0.3,
					// 0.1, 1.0] against keys 0, 0, 0, 1 passes; a single 0.6 s press in the first
					// three places fails.
					bool correct = true;
					for (int i = 0; i < signals.Length; i++) {
						Vector2 key = keys[signalKeys[i]];
						correct = correct && (signals[i] >= key.x && signals[i] < key.y);
					}

					if (correct) {
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns false if any listed scale spot is empty, so an equation cannot pass on zeros such as
	/// 0 == 0 + 0.
	/// </summary>
	private static bool scalesValid(int[] notZero) {
		foreach (int i in notZero)
			if (scales[i] == 0)
				return false;
		return true;
	}

	/// <summary>
	/// Handles one interaction event. All four timed buttons are checked on every event; each
	/// solved pattern opens a blocker and shows the main camera.
	/// </summary>
	public static void processEvent(InteractionEventType type) {

		if (handleTimedSignal(type, button1, ref signal1, ref signals1, ref signals1Keys, blinkShort1, blinkLong1)) {
			LevelBase.stampNow(blockerB, 0.5f, 0.25f, false);
			CameraControls.showActionCamera(camMain, 1.5f, 0.25f);
			LevelBase.solveQuest("SolveSimon1");
		}
		if (handleTimedSignal(type, button2, ref signal2, ref signals2, ref signals2Keys, blinkShort2, blinkLong2)) {
			LevelBase.stampNow(blockerC, 0.5f, 0.25f, false);
			CameraControls.showActionCamera(camMain, 1.5f, 0.25f);
			LevelBase.solveQuest("SolveSimon2");
		}
		if (handleTimedSignal(type, button3, ref signal3, ref signals3, ref signals3Keys, blinkShort3, blinkLong3)) {
			LevelBase.stampNow(blockerD, 0.5f, 0.25f, false);
			CameraControls.showActionCamera(camMain, 1.5f, 0.25f);
			LevelBase.solveQuest("SolveSimon3");
		}
		// Button 4 also makes the fifth pie available, then shows the table.
		if (handleTimedSignal(type, button4, ref signal4, ref signals4, ref signals4Keys, blinkShort4, blinkLong4)) {
			item_pie5.usable = true;
			LevelBase.stampNow(blockerE, 0.5f, 0.25f, false);
			CameraControls.showActionCamera(camTablePuzzle, 1.5f, 0.25f);
			LevelBase.solveQuest("SolveSimon4");
		}

		if (type == InteractionEventType.Drag || type == InteractionEventType.DragEnd) {

			bool ended = type == InteractionEventType.DragEnd;

			for (int i = 0; i < bList.Length; i++)
				if (bList[i].focused) {
					// While dragging, the stamp is now minus the drag offset, with difference.x *
					// 0.5 clamped to ±0.3. That shifts the swing's phase with the drag.
					stamps[i] = Time.time - Mathf.Clamp(CameraControls.difference.x * 0.5f, -0.3f, 0.3f);
					if (ended) {
						// On release the drag size is normalised to 0..1, and smaller drags push
						// the stamp further back along the decaying curve, giving a weaker swing.
						// For example, difference.x = 0.12 gives dif = 0.2, which subtracts 8π/9 ≈
						// 2.79 s. Below 0.1 it subtracts 4π/3 ≈ 4.19 s, below 0.7 it subtracts
						// 4π/9 ≈ 1.40 s, and from 0.7 up nothing is subtracted.
						float dif = Mathf.Abs(CameraControls.difference.x) * 0.5f / 0.3f;
						if (dif < 0.1)
							stamps[i] -= 2 * Mathf.PI * 2 / 3;
						else if (dif < 0.4)
							stamps[i] -= 2 * Mathf.PI * 4 / 9;
						else if (dif < 0.7)
							stamps[i] -= 2 * Mathf.PI * 2 / 9;
					}
				}

		}

		if (type == InteractionEventType.Up) {

			if (noteRock.focused) {
				LevelBase.stampNow(noteRock, 1f, 0f, false);
			}

			if (portal.focused) {
				CameraControls.finishLevel(camThroughPortal);
				// The portal ambience is muted once the level is finished through it.
				portal.soundLoop.source.mute = true;
			}		

			if (item_chestKeyPickup.focused) {
				CameraControls.takeItem(Items.Key, true);
				LevelBase.solveQuest("GetKey");
			}

			// Using the key on placeKey runs only when stampNow on chestKey returns true. It
			// consumes the key and enables and reveals the portal.
			if (LevelBase.usingItem((int) Items.Key) && placeKey.hit) {
				if (LevelBase.stampNow(chestKey, 2f, 0f, false)) {
					portal.usable = true;
					placeKey.usable = false;
					CameraControls.removeUsedItem();
					chestKey.visible = true;
					portalEnergy.visible = true;
					if (LevelBase.portalParticles)
						LevelBase.portalParticles.SetActive(true);
					LevelBase.solveQuest("UseKey");
				}
			}

			if (left.focused) {
				CameraControls.pushCamera(camDeviceA, null, 0.8f);
			}
			// Some moves are gated on earlier puzzles: camDeviceB, C and D need blockers B, C and
			// D stamped by buttons 1 to 3, down1 needs closed2 from the pie slots, and boards 2 to
			// 5 need locks 1 to 4 from the previous boards.
			if (right.focused && LevelBase.wasStamped(blockerB)) {
				CameraControls.pushCamera(camDeviceB, null, 1f);
			}
			if (backRight.focused && LevelBase.wasStamped(blockerC)) {
				CameraControls.pushCamera(camDeviceC, null, 1.5f);
			}
			if (backLeft.focused && LevelBase.wasStamped(blockerD)) {
				CameraControls.pushCamera(camDeviceD, null, 1.5f);
			}
			if (front.focused) {
				CameraControls.pushCamera(camFront, null, 1f);
			}
			if (table.focused) {
				CameraControls.pushCamera(camTablePuzzle, null, 1f);
			}
			if (chestZoom.focused) {
				CameraControls.pushCamera(camChest, null, 1f);
			}
			if (down1.focused && LevelBase.wasStamped(closed2)) {
				CameraControls.pushCamera(camDown1, null, 1f);
			}
			if (down2.focused) {
				CameraControls.pushCamera(camDown2, null, 1f);
			}
			if (down3.focused) {
				CameraControls.pushCamera(camDown3, null, 1f);
			}
			if (down4.focused) {
				CameraControls.pushCamera(camDown4, null, 1f);
			}
			if (down5.focused) {
				CameraControls.pushCamera(camDown5, null, 1f);
			}
			if (down6.focused) {
				CameraControls.pushCamera(camDown6, null, 1f);
			}
			if (down7.focused) {
				CameraControls.pushCamera(camDown7, null, 1f);
			}
			if (down8.focused) {
				CameraControls.pushCamera(camDown8, null, 1f);
			}
			if (laserPuzzle.focused) {
				CameraControls.pushCamera(camLaserPuzzle, null, 1f);
			}
			if (board1.focused) {
				CameraControls.pushCamera(camBoard1, null, 1f);
			}
			if (board2.focused && LevelBase.wasStamped(lock1)) {
				CameraControls.pushCamera(camBoard2, null, 1f);
			}
			if (board3.focused && LevelBase.wasStamped(lock2)) {
				CameraControls.pushCamera(camBoard3, null, 1f);
			}
			if (board4.focused && LevelBase.wasStamped(lock3)) {
				CameraControls.pushCamera(camBoard4, null, 1f);
			}
			if (board5.focused && LevelBase.wasStamped(lock4)) {
				CameraControls.pushCamera(camBoard5, null, 1f);
			}

			// item becomes the 1-based number of the pie currently in use, or stays null. The same
			// loop picks up any pie clicked in the world and solves its GetPie quest the first
			// time.
			int? item = null;
			for (int i = 0; i < placed.Length; i++) {
				if (item_pieList[i].focused) {
					CameraControls.takeItem(item_pieList[i], 1 + i, true);
					if (!solvedGetPies[i]) {
						solvedGetPies[i] = true;
						LevelBase.solveQuest("GetPie" + (i + 1));
					}
				}
				if (LevelBase.usingItem(1 + i))
					item = 1 + i;
			}

			// With no pie in hand, clicking a filled slot or scale spot returns that pie to the
			// inventory and empties the place.
			if (!item.HasValue) {
				for (int i = 0; i < placed.Length; i++) {
					if (cList[i].focused && placed[i] != -1) {
						CameraControls.takeItem(item_pieList[placed[i]], 1 + placed[i], true);
						placed[i] = -1;
					}
				}
				for (int i = 0; i < ssList.Length; i++) {
					if (ssList[i].hit && scales[i] != 0) {
						CameraControls.takeItem(item_pieList[scales[i] - 1], 1 + scales[i] - 1, true);
						scales[i] = 0;
					}
				}
			} else {
				// With a pie in hand, the pie goes onto the hit slot, first returning any pie
				// already there, and takes the slot's transform. The three match flags are
				// computed over all slots in the same pass, after any placement.
				bool matchesCorrect = true;
				bool matchesSecret = true;
				bool matchesSecret2 = true;
				for (int i = 0; i < placed.Length; i++) {
					if (cList[i].hit) {
						if (placed[i] != -1) {
							CameraControls.takeItem(item_pieList[placed[i]], 1 + placed[i], true);
						}
						item_pieList[item.Value - 1].gameObject.transform.position = cList[i].gameObject.transform.position;
						item_pieList[item.Value - 1].gameObject.transform.rotation = cList[i].gameObject.transform.rotation;
						item_pieList[item.Value - 1].gameObject.transform.localScale = cList[i].gameObject.transform.localScale;
						item_pieList[item.Value - 1].visible = true;
						item_pieList[item.Value - 1].usable = false;
						CameraControls.removeUsedItem();
						placed[i] = item.Value - 1;
						Debug.Log("placed[" + i + "] = " + placed[i]);
					}
					if (placed[i] != correctPlaced[i])
						matchesCorrect = false;
					if (placed[i] != correctPlacedSecret[i])
						matchesSecret = false;
					if (placed[i] != correctPlacedSecret2[i])
						matchesSecret2 = false;
				}
				// The correct arrangement opens closed1 and, only if that stamp succeeds, closed2,
				// which also unlocks down1 navigation.
				if (matchesCorrect) { // real
					if (LevelBase.stampNow(closed1, 1f, 0f, false)) {
						LevelBase.stampNow(closed2, 1f, 0f, false);
						CameraControls.showActionCamera(camActionDoorOpen, 1.5f, 0f);
						pParticlesSand.Play();
						LevelBase.solveQuest("OpenClosed");
					}
				}
				if (matchesSecret || matchesSecret2) { // secrets
					if (LevelBase.stampNow(flap, 1f, 0.5f, false)) {
						CameraControls.showActionCamera(camDeviceB, 2f, 0.25f);
						note3.usable = true;
					}
				}

				// Scale spots store the 1-based pie number, so 0 still means empty.
				for (int i = 0; i < ssList.Length; i++) {
					if (ssList[i].hit) {
						if (scales[i] != 0) {
							CameraControls.takeItem(item_pieList[scales[i] - 1], 1 + scales[i] - 1, true);
						}
						item_pieList[item.Value - 1].gameObject.transform.position = ssList[i].gameObject.transform.position;
						item_pieList[item.Value - 1].gameObject.transform.rotation = ssList[i].gameObject.transform.rotation;
						item_pieList[item.Value - 1].gameObject.transform.localScale = ssList[i].gameObject.transform.localScale;
						item_pieList[item.Value - 1].visible = true;
						item_pieList[item.Value - 1].usable = false;
						CameraControls.removeUsedItem();
						scales[i] = item.Value - 1 + 1;
					}
				}
				
				// Each board is an equation over its spots. Board 1 needs s0 = s1 + s2, e.g. pies
				// 5, 2 and 3 give 5 = 2 + 3. These checks run only on Up events with a pie in
				// hand.
				if (scales[0] == scales[1] + scales[2] && scalesValid(new int[] { 0, 1, 2 })) {
					LevelBase.stampNow(lock1, 1f, 0.5f, false);
					CameraControls.showActionCamera(camActionBoard1, 2f, 0.25f);
					LevelBase.solveQuest("SolveBoard1");
				}
				if (scales[3] + scales[4] == scales[5] + scales[6] && scalesValid(new int[] { 3, 4, 5, 6 })) {
					LevelBase.stampNow(lock2, 1f, 0.5f, false);
					CameraControls.showActionCamera(camActionBoard2, 2f, 0.25f);
					LevelBase.solveQuest("SolveBoard2");
				}
				// Board 3, for example, passes with pies 1, 4 and 3, since 1 = 4 - 3.
				if (scales[7] == scales[8] - scales[9] && scalesValid(new int[] { 7, 8, 9 })) {
					LevelBase.stampNow(lock3, 1f, 0.5f, false);
					CameraControls.showActionCamera(camActionBoard3, 2f, 0.25f);
					LevelBase.solveQuest("SolveBoard3");
				}
				if (scales[10] - scales[11] == scales[12] - scales[13] && scalesValid(new int[] { 10, 11, 12, 13 })) {
					LevelBase.stampNow(lock4, 1f, 0.5f, false);
					CameraControls.showActionCamera(camActionBoard4, 2f, 0.25f);
					LevelBase.solveQuest("SolveBoard4");
				}
				// For example, s14..s17 = 2, 5, 4, 1 gives -2 = -5 + 4 - 1, which opens doorOne
				// and enables the chest view.
				if (-scales[14] == -scales[15] + scales[16] - scales[17] && scalesValid(new int[] { 14, 15, 16, 17 })) {
					if (LevelBase.stampNow(doorOne, 1f, 0.5f, false)) {
						chestZoom.usable = true;
						CameraControls.showActionCamera(camActionBoard5, 2f, 0.25f);
						LevelBase.solveQuest("SolveBoard5");
						
					}
				}
				
			}
		}
		

		if (type == InteractionEventType.Update) {

			// The hint rotators turn continuously, the second in the opposite direction.
			LevelBase.stateOffset(rotatorHint1, Time.deltaTime * 0.2f, true);
			LevelBase.stateOffset(rotatorHint2, -Time.deltaTime * 0.2f, true);
			LevelBase.stateOffset(rotatorHint3, Time.deltaTime * 0.2f, true);

			// A blink lit by handleTimedSignal is stamped again with -3 once its value reaches
			// exactly 1.
			foreach (Element e in blinkShortList)
				if (e.current == 1f)
					LevelBase.stampNow(e, -3f, 0f, false);
			foreach (Element e in blinkLongList)
				if (e.current == 1f)
					LevelBase.stampNow(e, -3f, 0f, false);

			// Each swing follows a damped oscillation of the time since its stamp. At dif = 0.35
			// the angle is about 0.97, giving state 0.166, and at dif = 2 it is about 0.217. Each
			// frame rsList is shown and rList hidden first, then the two swap while |angle| > 0.2.
			for (int i = 0; i < bList.Length; i++) {
				rsList[i].visible = true;
				rList[i].visible = false;
				float prev = bList[i].current;
				float dif = Time.time - stamps[i];
				float angle = Mathf.Sin(4.5f * dif) / (0.225f * dif * dif + 1);
				LevelBase.stateSet(bList[i], angle * 0.17f, true);
				float cur = bList[i].current;
				// The swing sound plays when the angle is beyond ±0.4 and the state is moving back
				// toward zero, and only if it is not already playing.
				if (angle >  0.4f && cur < prev && !bList[i].soundCustom.isPlaying()) {
					AudioPlayer.play(bList[i].soundCustom);
				}
				if (angle < -0.4f && cur > prev && !bList[i].soundCustom.isPlaying()) {
					AudioPlayer.play(bList[i].soundCustom);
				}
				if (Mathf.Abs(angle) > 0.2f) {
					rsList[i].visible = false;
					rList[i].visible = true;
				}
			}

			// Every one of r3, r5, r7, r9 must be visible and every one of r1, r2, r4, r6, r8
			// hidden in the same frame. This test sits after the loop that sets those
			// visibilities. It opens the key doors only when stampNow on keyDoorR succeeds.
			if (r3.visible && r5.visible && r7.visible && r9.visible &&
				!r1.visible && !r2.visible && !r4.visible && !r6.visible && !r8.visible) {

				if (LevelBase.stampNow(keyDoorR, 0.5f, 0f, false)) {
					LevelBase.stampNow(keyDoorL, 0.5f, 0f, false);
					item_chestKeyPickup.usable = true;
					CameraControls.showActionCamera(camActionLaserPuzzle, 1.5f, 0f);
					LevelBase.solveQuest("SolveLight");
				}
			}

			// A released button returns at 8 per second, twice the rate at which it is pressed in.
			if (!button1.focused)
				LevelBase.stateOffset(button1, -Time.deltaTime * 8, true);
			if (!button2.focused)
				LevelBase.stateOffset(button2, -Time.deltaTime * 8, true);
			if (!button3.focused)
				LevelBase.stateOffset(button3, -Time.deltaTime * 8, true);
			if (!button4.focused)
				LevelBase.stateOffset(button4, -Time.deltaTime * 8, true);
		}
	}
}
