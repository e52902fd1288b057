/*
 * Runs one level's puzzle chain. init builds every array, flag, timer and sound from the scene
 * elements, and processEvent reacts to drag, click and per-frame update events. The stages pass
 * control through shared static state. Knight boards open lids and count into ksSolved, which
 * raises the front door. Timed button puzzles open one another and arm an ordered button sequence
 * that opens the middle doors. Rotations then route blue and red beams, and lighting both targets
 * starts a timer for the last doors, while a key placed in the final room opens the portal. init
 * must run before processEvent, since every array and timer it reads is created there.
 */
using UnityEngine;

public class Level17 : LevelBase17
{
	/// <summary>
	/// Quest ids given to initQuests; every solveQuest call below passes one of these literals,
	/// including "SolveTime3" exactly as spelled here, so renaming one means changing both places.
	/// </summary>
	static string[] quests = {
		"SolveKnight1",
		"SolveKnight4",
		"SolveKnight3",
		"SolveKnight2",
		"SolveTimer1",
		"SolveTimer2",
		"SolveTime3",
		"SolveTimer5",
		"SolveSequence",
		"GetKey",
		"CrossTheBridge",
		"SolveRLasers",
		"SolveBLasers",
		"UseKey"
	};

	/// <summary>
	/// Item slots; Key is cast to int for takeItem and usingItem, and initItems receives one offset
	/// and one pickup element per value, in enum order.
	/// </summary>
	enum Items {
		Key
	};

	/// <summary>
	/// hotspots4 drives the laser rotations and hotspots5 gives reset sequence buttons their
	/// target. The three target arrays hold, per element, the hotspot it is moving toward, with
	/// null meaning idle; Update moves each non-null entry and clears it on arrival.
	/// </summary>
	static Hotspot[] hotspots4;
	static Hotspot[] hotspots5;
	static Hotspot[] sequenceButtonsTargetHotspots;
	static Hotspot[] bLasersTargetHotspots;
	static Hotspot[] rLasersTargetHotspots;

	/// <summary>
	/// Timed puzzle 1: its rows of buttons (one inner array per row), the one correct button per
	/// row, the row indicators shown while a row is live or not, the run time and each row's
	/// result. The p2, p3 and p5 groups repeat this layout.
	/// </summary>
	static Element[][] p1;
	static Element[] p1CorrectElements;
	static Element[] p1Active;
	static Element[] p1Inactive;
	/// <summary>
	/// -1 means idle; startPuzzle sets 0 and doPuzzle adds one unit per 1.5 seconds, so the integer
	/// part is the live row.
	/// </summary>
	static float p1Time;
	/// <summary>
	/// Indexed by row; doPuzzle stores whether the row's single press was correct, and startPuzzle
	/// clears it for each run.
	/// </summary>
	static bool[] p1DoneElements;

	static Element[][] p2;
	static Element[] p2CorrectElements;
	static Element[] p2Active;
	static Element[] p2Inactive;
	static float p2Time;
	static bool[] p2DoneElements;

	static Element[][] p3;
	static Element[] p3CorrectElements;
	static Element[] p3Active;
	static Element[] p3Inactive;
	static float p3Time;
	static bool[] p3DoneElements;

	static Element[][] p5;
	static Element[] p5CorrectElements;
	static Element[] p5Active;
	static Element[] p5Inactive;
	static float p5Time;
	static bool[] p5DoneElements;

	/// <summary>
	/// Knight board 1: the piece shown now, the ordered target squares, a hint marker per target,
	/// dimmed markers for targets 2 onward, then the 20 squares and their glow overlays by index.
	/// The k2, k3 and k4 groups repeat this layout.
	/// </summary>
	static Element k1CurrentElement;
	static Element[] k1TargetElements;
	static Element[] k1TargetElementsHints;
	static Element[] k1TargetElementsHintsInactive;
	static Element[] k1Elements;
	static Element[] k1GlowElements;

	static Element k2CurrentElement;
	static Element[] k2TargetElements;
	static Element[] k2TargetElementsHints;
	static Element[] k2TargetElementsHintsInactive;
	static Element[] k2Elements;
	static Element[] k2GlowElements;

	static Element k3CurrentElement;
	static Element[] k3TargetElements;
	static Element[] k3TargetElementsHints;
	static Element[] k3TargetElementsHintsInactive;
	static Element[] k3Elements;
	static Element[] k3GlowElements;

	static Element k4CurrentElement;
	static Element[] k4TargetElements;
	static Element[] k4TargetElementsHints;
	static Element[] k4TargetElementsHintsInactive;
	static Element[] k4Elements;
	static Element[] k4GlowElements;

	static Element[] sequenceButtons;

	static Element[] bLaserRotations;
	static Element[] rLaserRotations;

	static Element[] bLasers;
	static Element[] rLasers;

	/// <summary>
	/// ksSolved counts finished boards 2 and 3, the only two that add to it, and sets the front
	/// door's target state; pSolved counts finished timed puzzles 1 and 2.
	/// </summary>
	static int ksSolved;
	static int pSolved;
	/// <summary>
	/// Index of the next sequence button that must be pressed; reaching 4 solves the sequence.
	/// </summary>
	static int currentSequence;
	/// <summary>
	/// Delay timers where -1 means not running; stampTimer starts one, and Update only checks each
	/// with waitForTimer while it is not -1.
	/// </summary>
	static float dEndGate;
	static float dActivateSequenceButtons;
	static float dResetSequence;
	/// <summary>
	/// Seconds the laserB3Miss beam has stayed visible without a break; 0 also stands for not being
	/// timed.
	/// </summary>
	static float secretLaserShootingTime;
	/// <summary>
	/// Let the bridge and laser quests fire once, although their triggers can repeat.
	/// </summary>
	static bool solvedCrossTheBridge;
	static bool solvedRLasers;
	static bool solvedBLasers;

	static ParticleSystem pParticlesSand;

	/// <summary>
	/// Builds all level state before any event arrives. It collects elements into arrays and hides
	/// lights, glows and later hints. It sets starting states, randomizes the laser rotations,
	/// attaches sounds and pushes the main camera.
	/// </summary>
	public static void init () {		
		initLevel ();

		// One offset and one pickup element per Items value, in enum order.
		initItems(
			typeof(Items),
			new ItemTransformOffset[] {
				new ItemTransformOffset(0f, 0f, 0f,     -3.53f,-52.8f,-137.2f,33f),    // Pickup
			}, new Element[] {
				item_chestKeyPickup
			});


		initQuests (quests, quests);
		solvedCrossTheBridge = false;
		solvedRLasers = false;
		solvedBLasers = false;

		// One slot per sequence button, all null until a reset sends the buttons toward a hotspot.
		sequenceButtonsTargetHotspots = new Hotspot[4];
		hotspots4 = regularHotspots (4);
		hotspots5 = regularHotspots (5);

		// Three rows of one button each, so any press counts as correct; puzzle 1 only tests
		// pressing each row while it is live.
		p1 = new Element[][] {
			new Element[] {
				p1r1b1
			}, new Element[] {
				 p1r2b1
			}, new Element[] {
				p1r3b1
			}
		};
		p1CorrectElements = new Element[] {
			p1r1b1,
			p1r2b1,
			p1r3b1
		};
		p1Active = new Element[] {
			p1a1,
			p1a2,
			p1a3
		};
		p1Inactive = new Element[] {
			p1i1,
			p1i2,
			p1i3
		};
		p1Time = -1;
		// One flag per row, since each row has exactly one correct element.
		p1DoneElements = new bool[p1CorrectElements.Length];
		for (int i = 0; i < p1Active.Length; i++) {
			p1Active[i].visible = false;
		}
		// Every button gets animateMaterialTo 1; the p2, p3 and p5 blocks below repeat this and
		// the hiding of lit indicators.
		for (int i = 0; i < p1.Length; i++) {
			for (int j = 0; j < p1[i].Length; j++) {
				p1[i][j].animateMaterialTo = 1f;
			}
		}

		p2 = new Element[][] {
			new Element[] {
				p2r1b1,
				p2r1b2
			}, new Element[] {
				p2r2b1,
				p2r2b2
			}
		};
		// Correct picks: first button in row 1, second in row 2.
		p2CorrectElements = new Element[] {
			p2r1b1,
			p2r2b2
		};
		p2Active = new Element[] {
			p2a1,
			p2a2
		};
		p2Inactive = new Element[] {
			p2i1,
			p2i2
		};
		p2Time = -1;
		p2DoneElements = new bool[p2CorrectElements.Length];
		for (int i = 0; i < p2Active.Length; i++) {
			p2Active [i].visible = false;
		}
		for (int i = 0; i < p2.Length; i++) {
			for (int j = 0; j < p2 [i].Length; j++) {
				p2 [i] [j].animateMaterialTo = 1f;
			}
		}

		p3 = new Element[][] {
			new Element[] {
				p3r1b1,
				p3r1b2,
				p3r1b3,
			}, new Element[] {
				p3r2b1,
				p3r2b2,
				p3r2b3,
			}, new Element[] {
				p3r3b1,
				p3r3b2,
				p3r3b3,
			}
		};
		// Correct picks per row: third, first, first.
		p3CorrectElements = new Element[] {
			p3r1b3,
			p3r2b1,
			p3r3b1
		};
		p3Active = new Element[] {
			p3a1,
			p3a2,
			p3a3
		};
		p3Inactive = new Element[] {
			p3i1,
			p3i2,
			p3i3
		};
		p3Time = -1;
		p3DoneElements = new bool[p3CorrectElements.Length];
		for (int i = 0; i < p3Active.Length; i++) {
			p3Active [i].visible = false;
		}
		for (int i = 0; i < p3.Length; i++) {
			for (int j = 0; j < p3 [i].Length; j++) {
				p3 [i] [j].animateMaterialTo = 1f;
			}
		}

		p5 = new Element[][] {
			new Element[] {
				p5r1b1,
				p5r1b2,
				p5r1b3,
			}, new Element[] {
				p5r2b1,
				p5r2b2,
				p5r2b3,
			}, new Element[] {
				p5r3b1,
				p5r3b2,
				p5r3b3,
			}, new Element[] {
				p5r4b1,
				p5r4b2,
				p5r4b3,
			}
		};
		// Correct picks per row: third, second, second, third.
		p5CorrectElements = new Element[] {
			p5r1b3,
			p5r2b2,
			p5r3b2,
			p5r4b3
		};
		p5Active = new Element[] {
			p5a1,
			p5a2,
			p5a3,
			p5a4
		};
		p5Inactive = new Element[] {
			p5i1,
			p5i2,
			p5i3,
			p5i4
		};
		p5Time = -1;
		p5DoneElements = new bool[p5CorrectElements.Length];
		for (int i = 0; i < p5Active.Length; i++) {
			p5Active [i].visible = false;
		}
		for (int i = 0; i < p5.Length; i++) {
			for (int j = 0; j < p5 [i].Length; j++) {
				p5 [i] [j].animateMaterialTo = 1f;
			}
		}

		// The piece starts on square 15. The board helpers take 1-based square numbers while the
		// arrays are 0-based, so k1o15 sits at index 14 and the helper below is given 15, just as
		// later calls pass toChange + 1.
		k1CurrentElement = k1o15;
		k1TargetElements = new Element[] {
			k1o3,
			k1o2,
			k1o18,
			k1o19
		};
		k1TargetElementsHints = new Element[] {
			k1Target1,
			k1Target2,
			k1Target3,
			k1Target4
		};
		// One entry shorter than the hints: entry n is the dimmed marker for target n + 2, so
		// reaching target n + 1 hides entry n as that next hint lights.
		k1TargetElementsHintsInactive = new Element[] {
			k1Target2Inactive,
			k1Target3Inactive,
			k1Target4Inactive
		};
		// Starts at 1 so only the first target's hint shows at the start.
		for (int i = 1; i < k1TargetElementsHints.Length; i++) {
			k1TargetElementsHints [i].visible = false;
		}
		// Index i holds square i + 1, matching the numbers the board helpers receive.
		k1Elements = new Element[] {
			k1o1, k1o2, k1o3, k1o4, k1o5,
			k1o6, k1o7, k1o8, k1o9, k1o10,
			k1o11, k1o12, k1o13, k1o14, k1o15,
			k1o16, k1o17, k1o18, k1o19, k1o20
		};
		k1GlowElements = new Element[] {
			k1Glow1, k1Glow2, k1Glow3, k1Glow4, k1Glow5,
			k1Glow6, k1Glow7, k1Glow8, k1Glow9, k1Glow10,
			k1Glow11, k1Glow12, k1Glow13, k1Glow14, k1Glow15,
			k1Glow16, k1Glow17, k1Glow18, k1Glow19, k1Glow20
		};
		// Hides every piece except the starting one and every glow, before the board helper is
		// handed the board from square 15.
		for (int i = 0; i < k1Elements.Length; i++) {
			if (k1Elements [i] != k1CurrentElement) {
				k1Elements [i].visible = false;
			}
			k1GlowElements [i].visible = false;
		}
		Level13.setGlowingPiecesknightBoard(15, k1GlowElements, k1Elements, k1TargetElementsHintsInactive, k1TargetElements);

		k2CurrentElement = k2o8;
		k2TargetElements = new Element[] {
			k2o3,
			k2o16,
			k2o5,
			k2o13
		};
		k2TargetElementsHints = new Element[] {
			k2Target1,
			k2Target2,
			k2Target3,
			k2Target4
		};
		k2TargetElementsHintsInactive = new Element[] {
			k2Target2Inactive,
			k2Target3Inactive,
			k2Target4Inactive
		};
		for (int i = 1; i < k2TargetElementsHints.Length; i++) {
			k2TargetElementsHints [i].visible = false;
		}
		// null marks a square absent from this board (4, 6 and 14); each loop over these arrays
		// skips nulls, and the glow array has the same holes.
		k2Elements = new Element[] {
			k2o1, k2o2, k2o3, null, k2o5,
			null, k2o7, k2o8, k2o9, k2o10,
			k2o11, k2o12, k2o13, null, k2o15,
			k2o16, k2o17, k2o18, k2o19, k2o20
		};
		k2GlowElements = new Element[] {
			k2Glow1, k2Glow2, k2Glow3, null, k2Glow5,
			null, k2Glow7, k2Glow8, k2Glow9, k2Glow10,
			k2Glow11, k2Glow12, k2Glow13, null, k2Glow15,
			k2Glow16, k2Glow17, k2Glow18, k2Glow19, k2Glow20
		};
		for (int i = 0; i < k2Elements.Length; i++) {
			if (k2Elements[i] != null && k2Elements [i] != k2CurrentElement) {
				k2Elements [i].visible = false;
			}
			if (k2GlowElements [i] != null) {
				k2GlowElements [i].visible = false;
			}
		}
		// Square 8 matches the starting piece k2o8.
		Level13.setGlowingPiecesknightBoard(8, k2GlowElements, k2Elements, k2TargetElementsHintsInactive, k2TargetElements);

		k3CurrentElement = k3o12;
		k3TargetElements = new Element[] {
			k3o10,
			k3o1,
			k3o11,
			k3o14,
			k3o9
		};
		k3TargetElementsHints = new Element[] {
			k3Target1,
			k3Target2,
			k3Target3,
			k3Target4,
			k3Target5
		};
		k3TargetElementsHintsInactive = new Element[] {
			k3Target2Inactive,
			k3Target3Inactive,
			k3Target4Inactive,
			k3Target5Inactive
		};
		for (int i = 1; i < k3TargetElementsHints.Length; i++) {
			k3TargetElementsHints [i].visible = false;
		}
		// Holes at squares 3, 8 and 18, mirrored in the glow array.
		k3Elements = new Element[] {
			k3o1, k3o2, null, k3o4, k3o5,
			k3o6, k3o7, null, k3o9, k3o10,
			k3o11, k3o12, k3o13, k3o14, k3o15,
			k3o16, k3o17, null, k3o19, k3o20
		};
		k3GlowElements = new Element[] {
			k3Glow1, k3Glow2, null, k3Glow4, k3Glow5,
			k3Glow6, k3Glow7, null, k3Glow9, k3Glow10,
			k3Glow11, k3Glow12, k3Glow13, k3Glow14, k3Glow15,
			k3Glow16, k3Glow17, null, k3Glow19, k3Glow20
		};
		for (int i = 0; i < k3Elements.Length; i++) {
			if (k3Elements[i] != null && k3Elements [i] != k3CurrentElement) {
				k3Elements [i].visible = false;
			}
			if (k3GlowElements [i] != null) {
				k3GlowElements [i].visible = false;
			}
		}
		// Square 12 matches the starting piece k3o12.
		Level13.setGlowingPiecesknightBoard(12, k3GlowElements, k3Elements, k3TargetElementsHintsInactive, k3TargetElements);

		k4CurrentElement = k4o8;
		k4TargetElements = new Element[] {
			k4o13,
			k4o7,
			k4o18,
			k4o9,
			k4o3
		};
		k4TargetElementsHints = new Element[] {
			k4Target1,
			k4Target2,
			k4Target3,
			k4Target4,
			k4Target5
		};
		k4TargetElementsHintsInactive = new Element[] {
			k4Target2Inactive,
			k4Target3Inactive,
			k4Target4Inactive,
			k4Target5Inactive		};
		for (int i = 1; i < k4TargetElementsHints.Length; i++) {
			k4TargetElementsHints [i].visible = false;
		}
		// Holes at squares 1 and 5, mirrored in the glow array.
		k4Elements = new Element[] {
			null, k4o2, k4o3, k4o4, null,
			k4o6, k4o7, k4o8, k4o9, k4o10,
			k4o11, k4o12, k4o13, k4o14, k4o15,
			k4o16, k4o17, k4o18, k4o19, k4o20
		};
		k4GlowElements = new Element[] {
			null, k4Glow2, k4Glow3, k4Glow4, null,
			k4Glow6, k4Glow7, k4Glow8, k4Glow9, k4Glow10,
			k4Glow11, k4Glow12, k4Glow13, k4Glow14, k4Glow15,
			k4Glow16, k4Glow17, k4Glow18, k4Glow19, k4Glow20
		};
		for (int i = 0; i < k4Elements.Length; i++) {
			if (k4Elements[i] != null && k4Elements [i] != k4CurrentElement) {
				k4Elements [i].visible = false;
			}
			if (k4GlowElements [i] != null) {
				k4GlowElements [i].visible = false;
			}
		}
		// Square 8 matches the starting piece k4o8.
		Level13.setGlowingPiecesknightBoard(8, k4GlowElements, k4Elements, k4TargetElementsHintsInactive, k4TargetElements);

		// Order matters: processEvent accepts a press only when the button's index equals
		// currentSequence.
		sequenceButtons = new Element[4];
		sequenceButtons [0] = seqb1;
		sequenceButtons [1] = seqb2;
		sequenceButtons [2] = seqb3;
		sequenceButtons [3] = seqb4;
		// Locked until puzzle 5 is solved; enableSequenceButtons starts the timer that makes them
		// usable.
		for (int i = 0; i < sequenceButtons.Length; i++) {
			sequenceButtons [i].usable = false;
			sequenceButtons [i].animateMaterialTo = 1f;
		}

		// Progress counters start at zero each time init runs.
		ksSolved = 0;
		pSolved = 0;
		currentSequence = 0;
		// Temple entry waits for the front door to reach 1, and the middle start waits for the
		// finished sequence.
		templeEnterZoom.usable = templeMidStartZoom.usable = false;

		bLaserRotations = new Element[] {
			b1,
			b2,
			b3,
			b4
		};
		rLaserRotations = new Element[] {
			r1,
			r2
		};
		bLasersTargetHotspots = new Hotspot[bLaserRotations.Length];
		rLasersTargetHotspots = new Hotspot[rLaserRotations.Length];
		// Each rotation turns about the forward axis and starts on a random hotspot. Random.Range
		// with int arguments excludes its upper bound, so indices 1 through hotspots4.Length - 2
		// can come up, never 0 or the last.
		for (int i = 0; i < bLaserRotations.Length; i++) {
			CameraControls.setElementAxis (bLaserRotations [i], Vector3.forward);
			// current and commited are set together so both agree at the start.
			bLaserRotations [i].current = bLaserRotations [i].commited = hotspots4 [Random.Range (1, hotspots4.Length - 1)].position;
		}
		for (int i = 0; i < rLaserRotations.Length; i++) {
			CameraControls.setElementAxis (rLaserRotations [i], Vector3.forward);
			rLaserRotations [i].current = rLaserRotations [i].commited = hotspots4 [Random.Range (1, hotspots4.Length - 1)].position;
		}

		// Every segment after the first has a hit beam and a miss beam; setLasers hides them all,
		// then reveals the chain that the current rotations produce.
		bLasers = new Element[] {
			laserB1,
			laserB2, laserB2Miss,
			laserB3, laserB3Miss,
			laserB4, laserB4Miss,
			laserB5, laserB5Miss
		};
		rLasers = new Element[] {
			laserR1,
			laserR2, laserR2Miss,
			laserR3, laserR3Miss		
		};

		// Targets start at -1; setLasers stamps each to 1 when its beam arrives.
		targetBActive.animateMaterialTo = -1;
		targetRActive.animateMaterialTo = -1;

		// Computes the initial beams from the random rotations before any input.
		setLasers ();

		// "custom" cams type
		camStep1.cameraType = camStep2.cameraType = camStep3.cameraType = CameraType.LookX50;
		camTempleEnter.cameraType = camTempleMiddleStart.cameraType = camLaserRight.cameraType = CameraType.LookX100;
		camTempleEnter2.cameraType = camLaserMid.cameraType = CameraType.LookX200;
		camButtonsPuzzle.cameraType = CameraType.LookX360;

		// reset timers
		dEndGate = -1;
		dActivateSequenceButtons = -1;
		dResetSequence = -1;
		// 0 means the hidden beam is not being timed.
		secretLaserShootingTime = 0;

		note3.usable = false;
		targetNoteActive.animateMaterialTo = -1;

		// Passing false to SetParent keeps the local transform under portalEnergy; the effect
		// stays inactive until the key is placed.
		portalParticles = (GameObject)Instantiate (Resources.Load ("PortalParticlesLevel17"));
		portalParticles.transform.SetParent(portalEnergy.gameObject.transform, false);
		portalParticles.SetActive(false);

		// portal
		chestKey.visible = false;
		portalEnergy.visible = false;
		portal.usable = false;

		chestKey.soundActivate = new Sound (AudioLib.gateStoneInsert, false, 50f, 70f, 1f);
		portal.soundLoop = new Sound (AudioLib.portalAmbience, true, 50f, 70f, 1f);
		portalEnergy.soundActivate = new Sound (AudioLib.portalOpen, false, 50f, 70f, 1f);

		// knight puzzles
		for (int i = 0; i < k1Elements.Length; i++) {
			if (k1Elements[i] == null) {
				continue;
			}
			k1Elements [i].soundActivate = new Sound (AudioLib.stoneClickShort, false, 50f, 70f, 1f);
		}
		// Only every third glow gets a sound, alternating two ranges: indices 0, 6, 12, 18 use the
		// first and 3, 9, 15 the second, so at most seven of twenty glows sound; the rest stay
		// silent.
		for (int i = 0; i < k1GlowElements.Length; i++) {
			if (k1GlowElements[i] == null) {
				continue;
			}
			if (i % 6 == 0) {
				k1GlowElements [i].soundActivate = new Sound (AudioLib.stoneClickShort, 0.1f, 0.2f);
			} else if (i % 6 == 3) {
				k1GlowElements [i].soundActivate = new Sound (AudioLib.stoneClickShort, 0.25f, 0.35f);
			}
		}

		for (int i = 0; i < k2Elements.Length; i++) {
			if (k2Elements[i] == null) {
				continue;
			}
			k2Elements [i].soundActivate = new Sound (AudioLib.stoneClickShort, false, 50f, 70f, 1f);
		}
		for (int i = 0; i < k2GlowElements.Length; i++) {
			if (k2GlowElements[i] == null) {
				continue;
			}
			if (i % 6 == 0) {
				k2GlowElements [i].soundActivate = new Sound (AudioLib.stoneClickShort, 0.1f, 0.2f);
			} else if (i % 6 == 3) {
				k2GlowElements [i].soundActivate = new Sound (AudioLib.stoneClickShort, 0.25f, 0.35f);
			}
		}

		for (int i = 0; i < k3Elements.Length; i++) {
			if (k3Elements[i] == null) {
				continue;
			}
			k3Elements [i].soundActivate = new Sound (AudioLib.stoneClickShort, false, 50f, 70f, 1f);
		}
		for (int i = 0; i < k3GlowElements.Length; i++) {
			if (k3GlowElements[i] == null) {
				continue;
			}
			if (i % 6 == 0) {
				k3GlowElements [i].soundActivate = new Sound (AudioLib.stoneClickShort, 0.1f, 0.2f);
			} else if (i % 6 == 3) {
				k3GlowElements [i].soundActivate = new Sound (AudioLib.stoneClickShort, 0.25f, 0.35f);
			}
		}

		for (int i = 0; i < k4Elements.Length; i++) {
			if (k4Elements[i] == null) {
				continue;
			}
			k4Elements [i].soundActivate = new Sound (AudioLib.stoneClickShort, false, 50f, 70f, 1f);
		}
		for (int i = 0; i < k4GlowElements.Length; i++) {
			if (k4GlowElements[i] == null) {
				continue;
			}
			if (i % 6 == 0) {
				k4GlowElements [i].soundActivate = new Sound (AudioLib.stoneClickShort, 0.1f, 0.2f);
			} else if (i % 6 == 3) {
				k4GlowElements [i].soundActivate = new Sound (AudioLib.stoneClickShort, 0.25f, 0.35f);
			}
		}

		k2Lid.soundSlide = new Sound (AudioLib.stoneCaseSlide, true, 50f, 70f, 0.6f);
		k3Lid.soundSlide = new Sound (AudioLib.stoneCaseSlide, true, 50f, 70f, 0.6f);
		frontDoor.soundSlide = new Sound (AudioLib.hugeStoneSlide, true, 50f, 70f, 1f);

		// p1
		p1start.soundSlide = new Sound (AudioLib.stoneSlide, true, 0, 3, 1);
		p1a1.soundActivate = new Sound (AudioLib.lightSignalLong, 0.3f);
		p1a2.soundActivate = new Sound (AudioLib.lightSignalLong, 0.3f);
		p1a3.soundActivate = new Sound (AudioLib.lightSignalLong, 0.3f);
		p1r1b1.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p1r2b1.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p2r2b1.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p2r2b2.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p1r3b1.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		puzzleRot1_Lid.soundSlide = new Sound (AudioLib.stoneCaseSlide, true, 50f, 70f, 0.6f);

		// p2
		p2start.soundSlide = new Sound (AudioLib.stoneSlide, true, 0, 3, 1);
		p2a1.soundActivate = new Sound (AudioLib.lightSignalLong, 0.3f);
		p2a2.soundActivate = new Sound (AudioLib.lightSignalLong, 0.3f);
		p2r1b1.soundActivate =  new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p2r1b2.soundActivate =  new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p2r2b1.soundActivate =  new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p2r2b2.soundActivate =  new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		puzzleRot2_Lid.soundSlide = new Sound (AudioLib.stoneCaseSlide, true, 50f, 70f, 0.6f);

		// p3
		p3Lid.soundSlide = new Sound (AudioLib.stoneCaseSlide, true, 30f, 55f, 1);
		p3start.soundSlide = new Sound (AudioLib.stoneSlide, true, 0, 3, 1);
		p3r1b1.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p3r1b2.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p3r1b3.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p3r2b1.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p3r2b2.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p3r2b3.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p3r3b1.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p3r3b2.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p3r3b3.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		p3a1.soundActivate = new Sound (AudioLib.lightSignalLong, 0.3f);
		p3a2.soundActivate = new Sound (AudioLib.lightSignalLong, 0.3f);
		p3a3.soundActivate = new Sound (AudioLib.lightSignalLong, 0.3f);

		// p5
		p5Lid.soundSlide = new Sound (AudioLib.stoneCaseSlide, true, 50f, 100f, 0.6f);
		p5start.soundSlide = new Sound (AudioLib.stoneSlide, true, 0, 3, 1);
		foreach (Element[] row in p5) {
			foreach (Element button in row) {
				button.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
			}
		}
		p5a1.soundActivate = new Sound (AudioLib.lightSignalLong, 0.3f);
		p5a2.soundActivate = new Sound (AudioLib.lightSignalLong, 0.3f);
		p5a3.soundActivate = new Sound (AudioLib.lightSignalLong, 0.3f);
		p5a4.soundActivate = new Sound (AudioLib.lightSignalLong, 0.3f);
		puzzleRot5_Lid.soundSlide = new Sound (AudioLib.stoneCaseSlide, true, 50f, 70f, 0.6f);

		//seqb1
		seqb1.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		seqb2.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		seqb3.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		seqb4.soundActivate = new Sound (AudioLib.stoneClick, false, 50f, 70f, 1f);
		door2Left.soundSlide = new Sound (AudioLib.hugeStoneSlide, true, 15f, 40f, 1f);
		door2Right.soundSlide = new Sound (AudioLib.hugeStoneSlide, true, 15f, 40f, 1f);

		// blue laser room
		step1r3piece1.soundActivate = new Sound (AudioLib.rocksSink, 0.7f);
		step1r2piece1.soundActivate = new Sound (AudioLib.rocksSink, 0.7f);
		step2r1piece3.soundActivate = new Sound (AudioLib.rocksSink, 0.7f);
		step2r3piece2.soundActivate = new Sound (AudioLib.rocksSink, 0.7f);
		step3r3piece2.soundActivate = new Sound (AudioLib.rocksSink, 0.7f);
		step3r2piece1.soundActivate = new Sound (AudioLib.rocksSink, 0.7f);
		step4r2piece1.soundActivate = new Sound (AudioLib.rocksSink, 0.7f);
		step4r1piece1.soundActivate = new Sound (AudioLib.rocksSink, 0.7f);
		r1.soundSlide = new Sound (AudioLib.stoneSlide, true, 50f, 70f, 1f);
		r2.soundSlide = new Sound (AudioLib.stoneSlide, true, 50f, 70f, 1f);
		b1.soundSlide = new Sound (AudioLib.stoneSlide, true, 50f, 70f, 1f);
		b2.soundSlide = new Sound (AudioLib.stoneSlide, true, 50f, 70f, 1f);
		b3.soundSlide = new Sound (AudioLib.stoneSlide, true, 50f, 70f, 1f);
		b4.soundSlide = new Sound (AudioLib.stoneSlide, true, 50f, 70f, 1f);

		// red laser room
		laserOriginB.soundLoop = new Sound (AudioLib.laserLoop, true, 5f, 15f, 1f);
		laserOriginR.soundLoop = new Sound (AudioLib.laserLoop, true, 5f, 15f, 1f);
		laserR2.soundLoop = new Sound (AudioLib.laserLoop, true, 5f, 15f, 1f);
		laserR3Miss.soundLoop = new Sound (AudioLib.laserLoop, true, 5f, 15f, 1f);
		laserR3.soundLoop = new Sound (AudioLib.laserLoop, true, 5f, 15f, 1f);
		laserB2Miss.soundLoop = new Sound (AudioLib.laserLoop, true, 5f, 15f, 1f);
		laserB2.soundLoop = new Sound (AudioLib.laserLoop, true, 5f, 15f, 1f);
		laserB3.soundLoop = new Sound (AudioLib.laserLoop, true, 5f, 15f, 1f);
		laserB4.soundLoop = new Sound (AudioLib.laserLoop, true, 5f, 15f, 1f);
		laserB4Miss.soundLoop = new Sound (AudioLib.laserLoop, true, 5f, 15f, 1f);
		laserB5Miss.soundLoop = new Sound (AudioLib.laserLoop, true, 5f, 15f, 1f);
		laserB5.soundLoop = new Sound (AudioLib.laserLoop, true, 5f, 15f, 1f);

		doorLastLeft.soundSlide = new Sound (AudioLib.hugeStoneSlide, true, 50f, 70f, 1f);
		targetRActive.soundActivate = new Sound (AudioLib.laserDetect, false, 50f, 70f, 1f);
		targetBActive.soundActivate = new Sound (AudioLib.laserDetect, false, 50f, 70f, 1f);

		noteRock.soundActivate = new Sound (AudioLib.stoneDrop2, 0.8f);
		targetNoteActive.soundActivate = new Sound (AudioLib.laserDetect, false, 50f, 130f, 1f);

		// final
		flap.soundSlide = new Sound (AudioLib.stoneCaseSlide, true, 50f, 70f, 1f);

		// Found by scene object name, stopped here, and played when the first of boards 2 and 3 is
		// solved.
		pParticlesSand = GameObject.Find("PParticlesSand").GetComponent<ParticleSystem>();
		pParticlesSand.Stop();

		// movement sounds
		initMovementSounds (new CameraPairSound[] {

			new CameraPairSound(null, camMain, new Sound (AudioLib.sandRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camMain, camChessPuzzle1, new Sound (AudioLib.sandRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camMain, camChessPuzzle2, new Sound (AudioLib.sandRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camMain, camFrontSteps, new Sound (AudioLib.sandStoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camFrontSteps, camChessPuzzle3, new Sound (AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camFrontSteps, camChessPuzzle4, new Sound (AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camFrontSteps, camTempleEnter, new Sound (AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camTempleEnter, camPuzzle1, new Sound (AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound (camTempleEnter, camPuzzle2, new Sound (AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound (camTempleEnter, camPuzzle3, new Sound (AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camTempleEnter, camPuzzle5, new Sound (AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camTempleEnter, camButtonsPuzzle, new Sound (AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound (camButtonsPuzzle, camTempleMiddleStart, new Sound (AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound (camTempleMiddleStart, camStep1, new Sound (AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound (camStep1, camStep2, new Sound (AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound (camStep2, camStep3, new Sound (AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound (camStep3, camStep4, new Sound (AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound (camStep4, camTempleEnter2, new Sound (AudioLib.stoneWalk, true, 50f, 70f, 1f)),
			new CameraPairSound (camTempleEnter2, camLaserLeft, new Sound (AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camTempleEnter2, camLaserRight, new Sound (AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camTempleEnter2, camLaserMid, new Sound (AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camLaserRight, camLaserMid, new Sound (AudioLib.stoneRun, true, 50f, 70f, 1f)),
			new CameraPairSound (camLaserMid, camEnd, new Sound (AudioLib.stoneWalk, true, 50f, 70f, 1f))
			});

		// camMain is the base of the camera stack whose top several branches below read.
		CameraControls.pushCamera (camMain);
	}

	/// <summary>
	/// Single entry for events. Drag events move start levers and may start a timed puzzle. Up
	/// events handle clicks, and Update advances movements, timers and running puzzles every frame.
	/// Several branches read the top of CameraControls.cameraStack to learn which view is active.
	/// </summary>
	public static void processEvent(InteractionEventType type) {
		if (type == InteractionEventType.Drag || type == InteractionEventType.DragEnd) {
			bool isDragend = type == InteractionEventType.DragEnd;

			if (p1start.focused) {
				// Vertical drag distance times 0.4 moves the lever; the same call runs on DragEnd
				// with isDragend true.
				stateOffset (p1start, CameraControls.difference.y * 0.4f, isDragend);
			}
			if (p2start.focused) {
				stateOffset (p2start, CameraControls.difference.y * 0.4f, isDragend);
			}
			if (p3start.focused) {
				stateOffset (p3start, CameraControls.difference.y * 0.4f, isDragend);
			}
			if (p5start.focused) {
				stateOffset (p5start, CameraControls.difference.y * 0.4f, isDragend);
			}

			// A puzzle starts only on release, and only if the active camera is its own, its lever
			// is past 0.75 and still focused; puzzles 3 and 5 also need their lid stamped.
			if (isDragend) {
				Element cam = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;
				if (cam == camPuzzle1 && p1start.current > 0.75f && p1start.focused) {
					startPuzzle (p1, p1Active, p1Inactive, p1start, p1DoneElements, ref p1Time);
				}
				if (cam == camPuzzle2 && p2start.current > 0.75f && p2start.focused) {
					startPuzzle (p2, p2Active, p2Inactive, p2start, p2DoneElements, ref p2Time);
				}
				if (cam == camPuzzle3 && p3start.current > 0.75f && p3start.focused && wasStamped(p3Lid)) {
					startPuzzle (p3, p3Active, p3Inactive, p3start, p3DoneElements, ref p3Time);
				}
				if (cam == camPuzzle5 && p5start.current > 0.75f && p5start.focused && wasStamped(p5Lid)) {
					startPuzzle (p5, p5Active, p5Inactive, p5start, p5DoneElements, ref p5Time);
				}
			}
		}
		if (type == InteractionEventType.Up) {

			if (noteRock.focused) {
				stampNow (noteRock, 1f, 0f, false);
			}

			if (chessPuzzle1Zoom.focused) {
				CameraControls.pushCamera (camChessPuzzle1);
			}

			if (chessPuzzle2Zoom.focused) {
				CameraControls.pushCamera (camChessPuzzle2);
			}

			if (frontStepsZoom.focused) {
				CameraControls.pushCamera (camFrontSteps);
			}

			if (chessPuzzle3Zoom.focused) {
				CameraControls.pushCamera(camChessPuzzle3);
			}
			if (chessPuzzle4Zoom.focused) {
				CameraControls.pushCamera (camChessPuzzle4);
			}
			if (templeEnterZoom.focused) {
				CameraControls.pushCamera (camTempleEnter);
			}
			if (puzzle1Zoom.focused) {
				CameraControls.pushCamera (camPuzzle1);
			}
			if (puzzle2Zoom.focused) {
				CameraControls.pushCamera (camPuzzle2);
			}
			if (puzzle3Zoom.focused) {
				CameraControls.pushCamera (camPuzzle3);
			}
			if (puzzle5Zoom.focused) {
				CameraControls.pushCamera (camPuzzle5);
			}
			if (buttonsZoom.focused) {
				CameraControls.pushCamera (camButtonsPuzzle);
			}
			if (templeMidStartZoom.focused) {
				CameraControls.pushCamera (camTempleMiddleStart);
			}
			// The bridge quest is solved the first time this entrance is reached; the flag stops
			// later visits from repeating it.
			if (templeEnter2Zoom.focused) {
				CameraControls.pushCamera (camTempleEnter2);
				if (!solvedCrossTheBridge) {
					solvedCrossTheBridge = true;
					solveQuest ("CrossTheBridge");
				}
			}
			if (laserLeftZoom.focused) {
				CameraControls.pushCamera (camLaserLeft);
			}
			if (laserRightZoom.focused) {
				CameraControls.pushCamera (camLaserRight);
			}
			if (laserMidZoom.focused) {
				CameraControls.pushCamera (camLaserMid);
			}
			// The end room opens only after doorLastLeft is stamped, which the dEndGate timer does
			// once both laser targets are lit.
			if (endLastRoomZoom.focused && wasStamped(doorLastLeft)) {
				CameraControls.pushCamera (camEnd);
			}

			// blue laser room
			if (step1r1Area.focused) {
				CameraControls.pushCamera (camStep1);
			}
 			// Stepping-stone areas either move the camera to the next step or sink a group of
 			// pieces; step2r1Area is also hidden after use.
 			if (step1r2Area.focused) {
				stampNow (step1r2piece1, 1, 0, false);
				stampNow (step1r2piece2, 1, 0, false);
				stampNow (step1r2piece3, 1, 0, false);
			}
			if (step1r3Area.focused) {
				stampNow (step1r3piece1, 1, 0, false);
				stampNow (step1r3piece2, 1, 0, false);
				stampNow (step1r3piece3, 1, 0, false);
			}
			if (step2r1Area.focused) {
				stampNow (step2r1piece1, 1, 0, false);
				stampNow (step2r1piece2, 1, 0, false);
				stampNow (step2r1piece3, 1, 0, false);
				stampNow (step2r1piece4, 1, 0, false);
				stampNow (step2r1piece5, 1, 0, false);
				step2r1Area.visible = false;
			}
			if (step2r3Area.focused) {
				stampNow (step2r3piece1, 1, 0, false);
				stampNow (step2r3piece2, 1, 0, false);
				stampNow (step2r3piece3, 1, 0, false);
				stampNow (step2r3piece4, 1, 0, false);
			}
			if (step2r2Area.focused) {
				CameraControls.pushCamera (camStep2);
			}
			// Taking the key puts it in the Key slot that usingItem checks when it is placed.
			if (item_chestKeyPickup.focused) {
				CameraControls.takeItem (item_chestKeyPickup, (int)Items.Key);
				solveQuest ("GetKey");
			}
			if (step3r1Area.focused) {
				CameraControls.pushCamera (camStep3);
			}
			if (step3r2Area.focused) {
				stampNow (step3r2piece1, 1, 0, false);
				stampNow (step3r2piece2, 1, 0, false);
				stampNow (step3r2piece3, 1, 0, false);
			}
			if (step3r3Area.focused) {
				stampNow (step3r3piece1, 1, 0, false);
				stampNow (step3r3piece2, 1, 0, false);
				stampNow (step3r3piece3, 1, 0, false);
			}
			if (step4r1Area.focused) {
				stampNow (step4r1piece1, 1, 0, false);
				stampNow (step4r1piece2, 1, 0, false);
				stampNow (step4r1piece3, 1, 0, false);
			}
			if (step4r2Area.focused) {
				stampNow (step4r2piece1, 1, 0, false);
				stampNow (step4r2piece2, 1, 0, false);
				stampNow (step4r2piece3, 1, 0, false);
				stampNow (step4r2piece4, 1, 0, false);
			}
			if (step4r3Area.focused) {
				CameraControls.pushCamera (camStep4);
			}

			// A correct press advances currentSequence and pushes that button down.
			for (int i = 0; i < sequenceButtons.Length; i++) {
				if (sequenceButtons [i].focused) {
					if (currentSequence == i) {
						currentSequence++;
						stampNow (sequenceButtons [i], 1, 0, false);
						// After presses of buttons 0, 1, 2 and 3 the count is 4: the middle doors
						// open, the middle-start zoom becomes usable and the quest is solved.
						if (currentSequence == 4) {							
							CameraControls.showActionCamera (camActionTempleEnterDoor, 2, 0);
							stampNow (door2Left, 1, 1, false);
							stampNow (door2Right, 1, 1, false);
							templeMidStartZoom.usable = true;
							solveQuest ("SolveSequence");
						}
					} else {
						// A wrong press starts the 0.5 s reset timer, then pushes every button
						// down and locks it, so no press counts until Update releases them.
						stampTimer (ref dResetSequence);
						for (int j = 0; j < sequenceButtons.Length; j++) {
							stampNow (sequenceButtons [j], 1, 0, false);
							sequenceButtons [j].usable = false;
						}
					}
				}
			}


			// The active camera's name picks which knight board gets the click. The mapping is
			// camChessPuzzle1 to k1, camChessPuzzle4 to k2, camChessPuzzle3 to k3 and
			// camChessPuzzle2 to k4.
			if (CameraControls.cameraStack.Count > 0) {
				string name = CameraControls.cameraStack [CameraControls.cameraStack.Count - 1].reference.name;
				int targetSolved;
				int toChange;
				switch (name) {
				case "camChessPuzzle1":
					
					// targetSolved is an index into the target hints or -1, and toChange is an
					// index into k1Elements for the piece's new square or -1.
					targetSolved = Level13.handleKnightPuzzle (k1GlowElements, k1Elements, out toChange, k1TargetElements, k1TargetElementsHints);
					// Starts true so that only reaching the final target counts as solved; with
					// targetSolved at -1 it stays true but is not acted on.
					bool k1Solved = true;
					// With four targets, targetSolved 0, 1 or 2 hides that hint, lights the next
					// and clears its dimmed marker; targetSolved 3 ends the board.
					if (targetSolved != -1) {
						k1TargetElementsHints [targetSolved].visible = false;
						// Moving past the last target leaves k1Solved true, and that branch
						// finishes the board.
						if (targetSolved < k1TargetElementsHints.Length - 1) {
							k1TargetElementsHints [targetSolved + 1].visible = true;
							k1TargetElementsHintsInactive [targetSolved].visible = false;
							k1Solved = false;
						}
						if (k1Solved) {
							for (int i = 0; i < k1GlowElements.Length; i++) {
								k1GlowElements [i].visible = false;
							}
							// Finishing board 1 opens k2Lid, which unlocks board 2 under
							// camChessPuzzle4.
							stampNow (k2Lid, 1, 0.75f, false);
							CameraControls.showActionCamera (camActionChessPuzzle1, 2.5f, 0.25f);
							solveQuest ("SolveKnight1");
						}
					}
					if (toChange != -1) {
						k1CurrentElement.visible = false;
						k1CurrentElement = k1Elements [toChange];
						k1CurrentElement.visible = true;
						// Glows are recomputed after every move except the one that finishes the
						// board, so a solved board stays dark.
						if (!k1Solved || targetSolved ==  -1) {
							Level13.setGlowingPiecesknightBoard (toChange + 1, k1GlowElements, k1Elements, k1TargetElementsHintsInactive, k1TargetElements);
						}
					}

					break;

				case "camChessPuzzle4":
					// The board ignores clicks until its lid is stamped. return leaves
					// processEvent entirely, so the laser, portal and key checks later in this Up
					// event are skipped as well.
					if (!wasStamped (k2Lid)) {
						return;
					}
					targetSolved = Level13.handleKnightPuzzle (k2GlowElements, k2Elements, out toChange, k2TargetElements, k2TargetElementsHints);
					bool k2Solved = true;
					if (targetSolved != -1) {
						k2TargetElementsHints [targetSolved].visible = false;
						if (targetSolved < k2TargetElementsHints.Length - 1) {
							k2TargetElementsHints [targetSolved + 1].visible = true;
							k2TargetElementsHintsInactive [targetSolved].visible = false;
							k2Solved = false;
						}
						if (k2Solved) {
							for (int i = 0; i < k2GlowElements.Length; i++) {
								if (k2GlowElements [i] != null) {
									k2GlowElements [i].visible = false;
								}
							}
							// Boards 2 and 3 each add one; the first to finish starts the sand
							// particles, and the front door's target rises to ksSolved / 2.
							ksSolved++;
							if (ksSolved == 1) {
								pParticlesSand.Play ();
							}
							CameraControls.showActionCamera (camActionChessPuzzle4, 2, 0.25f);
							solveQuest ("SolveKnight2");
						}
					}
					if (toChange != -1) {
						k2CurrentElement.visible = false;
						k2CurrentElement = k2Elements [toChange];
						k2CurrentElement.visible = true;
						if (!k2Solved || targetSolved ==  -1) {
							Level13.setGlowingPiecesknightBoard (toChange + 1, k2GlowElements, k2Elements, k2TargetElementsHintsInactive, k2TargetElements);
						}
					}

					break;

				case "camChessPuzzle3":
					if (!wasStamped (k3Lid)) {
						return;
					}
					targetSolved = Level13.handleKnightPuzzle (k3GlowElements, k3Elements, out toChange, k3TargetElements, k3TargetElementsHints);
					bool k3Solved = true;
					if (targetSolved != -1) {
						k3TargetElementsHints [targetSolved].visible = false;
						if (targetSolved < k3TargetElementsHints.Length - 1) {
							k3TargetElementsHints [targetSolved + 1].visible = true;
							k3TargetElementsHintsInactive [targetSolved].visible = false;
							k3Solved = false;
						}
						if (k3Solved) {
							for (int i = 0; i < k3GlowElements.Length; i++) {
								if (k3GlowElements [i] != null) {
									k3GlowElements [i].visible = false;
								}
							}
							ksSolved++;
							if (ksSolved == 1) {
								pParticlesSand.Play ();
							}
							CameraControls.showActionCamera (camActionChessPuzzle3, 2, 0.25f);
							solveQuest ("SolveKnight3");
						}
					}
					if (toChange != -1) {
						k3CurrentElement.visible = false;
						k3CurrentElement = k3Elements [toChange];
						k3CurrentElement.visible = true;
						if (!k3Solved || targetSolved ==  -1) {
							Level13.setGlowingPiecesknightBoard (toChange + 1, k3GlowElements, k3Elements, k3TargetElementsHintsInactive, k3TargetElements);
						}
					}

					break;

				case "camChessPuzzle2":
					targetSolved = Level13.handleKnightPuzzle (k4GlowElements, k4Elements, out toChange, k4TargetElements, k4TargetElementsHints);
					bool k4Solved = true;
					if (targetSolved != -1) {
						k4TargetElementsHints [targetSolved].visible = false;
						if (targetSolved < k4TargetElementsHints.Length - 1) {
							k4TargetElementsHints [targetSolved + 1].visible = true;
							k4TargetElementsHintsInactive [targetSolved].visible = false;
							k4Solved = false;
						}
						if (k4Solved) {
							for (int i = 0; i < k4GlowElements.Length; i++) {
								if (k4GlowElements [i] != null) {
									k4GlowElements [i].visible = false;
								}
							}
							// Finishing board 4 opens k3Lid, which unlocks board 3 under
							// camChessPuzzle3.
							stampNow (k3Lid, 1, 0.74f, false);
							CameraControls.showActionCamera (camActionChessPuzzle2, 2.5f, 0.25f);
							solveQuest ("SolveKnight4");
						}
					}
					if (toChange != -1) {
						k4CurrentElement.visible = false;
						k4CurrentElement = k4Elements [toChange];
						k4CurrentElement.visible = true;
						if (!k4Solved || targetSolved ==  -1) {
							Level13.setGlowingPiecesknightBoard (toChange + 1, k4GlowElements, k4Elements, k4TargetElementsHintsInactive, k4TargetElements);
						}
					}

					break;
				}
			}



			// A click on a rotation picks its next hotspot only when it is not already turning;
			// Update then moves it and rebuilds the beams.
			for (int i = 0; i < bLaserRotations.Length; i++) {
				if (bLaserRotations [i].focused && bLasersTargetHotspots[i] == null) {
					bLasersTargetHotspots [i] = getNextlaserHotspot (bLaserRotations[i]); 
				}
			}
			for (int i = 0; i < rLaserRotations.Length; i++) {
				if (rLaserRotations [i].focused && rLasersTargetHotspots[i] == null) {
					rLasersTargetHotspots [i] = getNextlaserHotspot (rLaserRotations[i]); 
				}
			}

			// Entering the portal ends the level and mutes its ambient loop.
			if (portal.focused) {
				CameraControls.finishLevel(camThroughPortal);
				portal.soundLoop.source.mute = true;
			}

			// Placing the key needs the Key item in use, a hit on placeKey and a stamp of
			// chestKey; && short-circuits, so chestKey is stamped only when the first two hold.
			if (usingItem ((int)Items.Key) && placeKey.hit && stampNow(chestKey, 2, 0, false)) {
				portal.usable = true;
				placeKey.usable = false;
				CameraControls.removeUsedItem ();
				chestKey.visible = true;
				portalEnergy.visible = true;
				if(portalParticles) portalParticles.SetActive (true);
				solveQuest ("UseKey");
			}
		}
		// Per-frame work. The top of cameraStack is read without a count check; init pushes
		// camMain so the stack starts non-empty.
		if (type == InteractionEventType.Update) {
			Element cameraFocused = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;

			// Moves each sequence button toward its reset hotspot by Time.deltaTime * 0.3 per
			// frame and clears the target once its state equals the hotspot position exactly.
			for (int i = 0; i < sequenceButtons.Length; i++) {
				if (sequenceButtonsTargetHotspots [i] != null) {
					moveTowardsHotspot (sequenceButtons [i], sequenceButtonsTargetHotspots [i], Time.deltaTime * 0.3f);
					if (sequenceButtons [i].current == sequenceButtonsTargetHotspots [i].position) {
						sequenceButtonsTargetHotspots [i] = null;
					}
				}
			}

			// A timed puzzle advances only while its own camera is active and it is running
			// (p1Time > -1); leaving the view stops doPuzzle being called, so its clock pauses.
			if (cameraFocused == camPuzzle1 && p1Time > -1 && doPuzzle (p1, p1CorrectElements, p1Active, p1Inactive, p1start, ref p1Time, ref p1DoneElements)) {
				p1start.usable = false;
				stampNow (puzzleRot1_Lid, 1, 0, false);
				// Puzzles 1 and 2 share pSolved, and whichever finishes second calls
				// enableHardPuzzles to open p3Lid.
				if (++pSolved == 2) {
					enableHardPuzzles ();
				}
				solveQuest ("SolveTimer1");
			}
			if (cameraFocused == camPuzzle2 && p2Time > -1 && doPuzzle (p2, p2CorrectElements, p2Active, p2Inactive, p2start, ref p2Time, ref p2DoneElements)) {
				p2start.usable = false;
				stampNow (puzzleRot2_Lid, 1, 0, false);
				if (++pSolved == 2) {
					enableHardPuzzles ();
				}
				solveQuest ("SolveTimer2");
			}
			// Puzzle 3 opens p5Lid and shows it through an action camera.
			if (cameraFocused == camPuzzle3 && p3Time > -1 && doPuzzle (p3, p3CorrectElements, p3Active, p3Inactive, p3start, ref p3Time, ref p3DoneElements)) {
				p3start.usable = false;
				stampNow (puzzleRot3_Lid, 1, 0, false);

				CameraControls.showActionCamera (camActionPuzzle5, 2, .5f);
				stampNow (p5Lid, 1, .75f, false);
				solveQuest ("SolveTime3");
			}
			// Puzzle 5 arms the sequence buttons through enableSequenceButtons.
			if (cameraFocused == camPuzzle5 && p5Time > -1 && doPuzzle (p5, p5CorrectElements, p5Active, p5Inactive, p5start, ref p5Time, ref p5DoneElements)) {
				p5start.usable = false;
				stampNow (puzzleRot5_Lid, 1, 0, false);
				enableSequenceButtons ();
				solveQuest ("SolveTimer5");
			}
				
			// A rotation ends on reaching its target or state 0; either way the target is cleared
			// and all beams are rebuilt.
			for (int i = 0; i < rLasersTargetHotspots.Length; i++) {
				if (rLasersTargetHotspots [i] != null) {
					moveTowardsHotspot (rLaserRotations [i], rLasersTargetHotspots [i], Time.deltaTime);
					if (rLaserRotations [i].current == rLasersTargetHotspots [i].position || rLaserRotations[i].current == 0) {
						rLasersTargetHotspots [i] = null;
						setLasers ();
					}
				}
			}
			for (int i = 0; i < bLasersTargetHotspots.Length; i++) {
				if (bLasersTargetHotspots [i] != null) {
					moveTowardsHotspot (bLaserRotations [i], bLasersTargetHotspots [i], Time.deltaTime);
					if (bLaserRotations [i].current == bLasersTargetHotspots [i].position || bLaserRotations[i].current == 0) {
						bLasersTargetHotspots [i] = null;
						setLasers ();
					}
				}
			}

			// The last doors open 2.5 s after the timer that the second lit laser target starts.
			if (dEndGate != -1 && waitForTimer (ref dEndGate, 2.5f, true)) {
				stampNow (doorLastRight, 1, 0.75f, false);
				stampNow (doorLastLeft, 1, 0.75f, false);
				CameraControls.showActionCamera (camActionLaserMidDoor, 2, 0);
			}
			// Half a second after a wrong press, the count restarts. Each button gets min 0.25 and
			// max 1, is stamped back, is sent toward hotspots5[1] and becomes usable again.
			if (dResetSequence != -1 && waitForTimer (ref dResetSequence, 0.5f, true)) {
				currentSequence = 0;
				for (int i = 0; i < sequenceButtons.Length; i++) {

					sequenceButtons [i].min = 0.25f;
					sequenceButtons [i].max = 1f;
					stampNow (sequenceButtons [i], -1, 0f, false);
					sequenceButtonsTargetHotspots [i] = hotspots5 [1];
					sequenceButtons [i].usable = true;
				}
			}
			// 0.75 s after puzzle 5, each button's max is set to 0.25, it is stamped to 0.25 and
			// it becomes usable.
			if (dActivateSequenceButtons != -1 && waitForTimer (ref dActivateSequenceButtons, 0.75f, true)) {
				for (int i = 0; i < sequenceButtons.Length; i++) {
					sequenceButtons [i].max = .25f;
					stampNow (sequenceButtons [i], .25f, 0f, false);
					sequenceButtons [i].usable = true;
				}
			}

			// The front door's target is ksSolved / 2: no boards gives 0, one gives 0.5, two give
			// 1. Only reaching exactly 1 makes the temple entry usable.
			stateTowards (frontDoor, ksSolved / 2f, 0.25f, true);
			if (frontDoor.current == 1 && !templeEnterZoom.usable) {
				templeEnterZoom.usable = true;
			}
			// Released start levers that are still usable slide back to 0. A lever that started a
			// puzzle is unusable, so it stays put until doPuzzle restores it.
			if (!p1start.focused && p1start.usable) {
				stateTowards (p1start, 0, 1, true);
			}
			if (!p2start.focused && p2start.usable) {
				stateTowards (p2start, 0, 1, true);
			}
			if (!p3start.focused && p3start.usable) {
				stateTowards (p3start, 0, 1, true);
			}
			if (!p5start.focused && p5start.usable) {
				stateTowards (p5start, 0, 1, true);
			}

			// While segment 3's miss beam is visible, targetNoteActive lights on the first frame.
			// After 10 unbroken seconds the flap opens once, is shown through camChessPuzzle2, and
			// note3 becomes usable.
			if (laserB3Miss.visible) {
				if (secretLaserShootingTime == 0) {
					stampNow (targetNoteActive, 0.1f, 0, false);
				}
				secretLaserShootingTime += Time.deltaTime;
				if (secretLaserShootingTime >= 10 && !wasStamped (flap)) {
					stampNow (flap, 1, .5f, false);
					CameraControls.showActionCamera (camChessPuzzle2, 2, 0.25f);
					note3.usable = true;
				}
			} else {
				// Any break in that beam resets the count and turns targetNoteActive off if it had
				// been lit.
				if (secretLaserShootingTime != 0) {
					stampNow (targetNoteActive, -1, 0, false);
				}
				secretLaserShootingTime = 0;
			}
		}
	}

	/// <summary>
	/// Resets a timed puzzle for a new run. Every indicator shows inactive except row 0, the lever
	/// is stamped down and locked, all row results are cleared, and pTime 0 marks the puzzle as
	/// running.
	/// </summary>
	static void startPuzzle (Element[][] p, Element[] pActives, Element[] pInactives, Element pStart, bool[] pDoneElements, ref float pTime) {
		for (int i = 0; i < pActives.Length; i++) {
			pActives [i].visible = false;
		}
		for (int i = 0; i < pInactives.Length; i++) {
			pInactives [i].visible = true;
		}
		pActives [0].visible = true;
		stampNow (pStart, 1, 0, false);
		pInactives [0].visible = false;
		pStart.usable = false;
		for (int i = 0; i < pDoneElements.Length; i++) {
			pDoneElements [i] = false;
		}
		pTime = 0;
	}

	/// <summary>
	/// Advances one running timed puzzle by a frame and returns true only on the frame a successful
	/// run ends. Time runs at one row per 1.5 s: with p5's four rows, rows change at 1.5, 3 and 4.5
	/// s, and the run ends once pTime exceeds 4, just over 6 s in.
	/// </summary>
	static bool doPuzzle (Element[][] p, Element[] pCorrect, Element[] pActives, Element[] pInactives, Element pStart, ref float pTime, ref bool[] pDoneElements) {
		pTime += Time.deltaTime / 1.5f;
		int level = (int)pTime;
		// Only the live row takes presses and shows its active indicator. Once pTime reaches
		// p.Length no row matches, so all rows show inactive until the run ends.
		for (int j = 0; j < p.Length; j++) {
			if (j == level) {
				for (int i = 0; i < p [j].Length; i++) {
					if (p [j][i].focused) {
						// A press counts only if no button in the row is already down past 0.1, so
						// each row takes a single press and a wrong one cannot be corrected.
						bool canStamp = true;
						for (int d = 0; d < p [level].Length; d++) {
							if (p [level][d].current > 0.1f) {
								canStamp = false;
							}
						}
						if (canStamp) {
							stampNow (p [j][i], 1, 0, false);
							bool correct = false;
							for (int k = 0; k < pCorrect.Length; k++) {
								if (pCorrect [k] == p [j][i]) {
									correct = true;
								}
							}
							// A row never pressed keeps the false that startPuzzle set.
							pDoneElements [level] = correct;
						}
					}
				}
				pActives [j].visible = true;
				pInactives [j].visible = false;
			} else {
				pActives [j].visible = false;
				pInactives [j].visible = true;
			}
		}

		// The run is over: the lever is released and unlocked, and pTime returns to -1. If any row
		// failed, every pressed button is stamped back for a retry; on success the pressed buttons
		// stay down.
		if (pTime > p.Length) {
			stampNow (pStart, -1, 0, false);
			pStart.usable = true;
			pTime = -1;
			bool isDone = true;
			for (int i = 0; i < pDoneElements.Length; i++) {
				if (!pDoneElements [i]) {
					isDone = false;
					for (int j = 0; j < p.Length; j++) {
						for (int k = 0; k < p [j].Length; k++) {
							if(p[j][k].current > 0.1f) stampNow (p [j][k], -1, 0, false);
						}
					}
				}
			}
			return isDone;
		}
		return false;
	}

	/// <summary>
	/// Shows the button puzzle; dActivateSequenceButtons then makes the buttons usable 0.75 s later
	/// in Update.
	/// </summary>
	static void enableSequenceButtons() {
		CameraControls.showActionCamera (camActionButtonsPuzzle, 2, 0.5f);
		stampTimer (ref dActivateSequenceButtons);
	}

	/// <summary>
	/// Runs when the second of puzzles 1 and 2 is solved. The action camera depends on which of
	/// those views is active, and p3Lid is stamped either way.
	/// </summary>
	static void enableHardPuzzles() {
		Element cameraFocused = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;
		if (cameraFocused == camPuzzle1) {
			CameraControls.showActionCamera (camActionPuzzle3Near, 2, 0f);
		}
		if (cameraFocused == camPuzzle2) {
			CameraControls.showActionCamera (camActionPuzzle3Far, 2, 0f);
		}
		stampNow (p3Lid, 1, 1.5f, false);
	}

	/// <summary>
	/// Maps the exact states 0, 0.25, 0.5 and 0.75 to hotspots4[1] through [4]; for example, state
	/// 0.5 heads for hotspots4[3]. Any other state falls back to pickHotspot.
	/// </summary>
	static Hotspot getNextlaserHotspot (Element laser) {
		float c = laser.current;
		if (c == 0) {
			return hotspots4 [1];
		} else if (c == 0.25f) {
			return hotspots4 [2];
		} else if (c == 0.5f) {
			return hotspots4 [3];
		} else if (c == 0.75f) {
			return hotspots4 [4];
		} else {
			return pickHotspot (laser, hotspots4);
		}
	}

	/// <summary>
	/// Rebuilds beam visibility from the rotation states. Each color is recomputed only while its
	/// first rotation is usable. Everything is hidden and the source segment shown, and each later
	/// segment appears only if the previous one hit. Exact state comparisons choose hit, miss or no
	/// segment.
	/// </summary>
	static void setLasers() {
		if (b1.usable) {
			for (int i = 0; i < bLasers.Length; i++) {
				bLasers [i].visible = false;
			}
			laserB1.visible = true;
			// Blue hits need b1, b2, b3 and b4 at 0. Misses show at 0.75, 0.25, 0.75 and 0.25
			// respectively, and any other state shows no next segment.
			if (b1.current == 0) {
				laserB2.visible = true;
			} else if (b1.current == 0.75f) {
				laserB2Miss.visible = true;
			}

			if (laserB2.visible) {
				if (b2.current == 0) {
					laserB3.visible = true;
				} else if (b2.current == 0.25f) {
					laserB3Miss.visible = true;
				}
				if (laserB3.visible) {
					if (b3.current == 0) {
						laserB4.visible = true;
					} else if (b3.current == 0.75f) {
						laserB4Miss.visible = true;
					}
					if (laserB4.visible) {
						if (b4.current == 0) {
							laserB5.visible = true;
						} else if (b4.current == 0.25f) {
							laserB5Miss.visible = true;
						}
						// stampNow's result gates the target effects, so the action camera and
						// quest run only when the stamp goes through. The end-gate timer starts
						// once both targets are stamped, from whichever color finishes second.
						if (laserB5.visible && stampNow(targetBActive, 1, 0f, false)) {
							CameraControls.showActionCamera (camActionTargetB, 2, 0f);
							if (wasStamped(targetBActive) && wasStamped(targetRActive)) {
								stampTimer (ref dEndGate);
							}
							if (!solvedBLasers) {
								solvedBLasers = true;
								solveQuest ("SolveBLasers");
							}
						}
					}
				}
			}
		}
		if (r1.usable) {
			for (int i = 0; i < rLasers.Length; i++) {
				rLasers [i].visible = false;
			}
			laserR1.visible = true;
			// Red hits need r1 and r2 at 0; misses show at 0.25 for r1 and 0.75 for r2.
			if (r1.current == 0) {
				laserR2.visible = true;
			} else if (r1.current == 0.25f) {
				laserR2Miss.visible = true;
			}

			if (laserR2.visible) {
				if (r2.current == 0) {
					laserR3.visible = true;
				} else if (r2.current == 0.75f) {
					laserR3Miss.visible = true;
				}

				if (laserR3.visible && stampNow(targetRActive, 1, 0f, false)) {
					CameraControls.showActionCamera (camActionTargetR, 2, 0f);
					if (wasStamped(targetBActive) && wasStamped(targetRActive)) {
						stampTimer (ref dEndGate);
					}
					if (!solvedRLasers) {
						solvedRLasers = true;
						solveQuest ("SolveRLasers");
					}
				}
			}
		}
	}

}
