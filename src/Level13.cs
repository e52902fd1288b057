/*
 * Runs one puzzle level built on LevelBase13. init resets every static field, sets up items,
 * quests, sounds and starting positions, and pushes the first camera. processEvent then handles
 * drag, tap and per-frame events. Drags turn dials and open chest lids; taps drive camera zooms,
 * item use, levers and four knight-move boards; frames snap dials to hotspots, animate the pillars
 * and test solved states. Puzzles unlock each other through stamps on shared elements, so the
 * order of progress is enforced by checks such as wasStamped(bridge2) and wasStamped(door1). init
 * must run before any event, since every array processEvent reads is built there.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level13 : LevelBase13{

	/// <summary>
	/// Set once the lowering floor reaches the bottom, so the trapdoor camera is pushed only a
	/// single time per init.
	/// </summary>
	static bool didTrapdorCameraSwitch;

	/// <summary>
	/// hotspots3 holds the pillar stops that setNextRHotspot compares against 0, 0.5 and 1;
	/// hotspots4 holds the quarter stops that getHotspot4 indexes up to entry 4.
	/// </summary>
	static Hotspot[] hotspots3;
	static Hotspot[] hotspots4;

	/// <summary>
	/// The three pillars; indices 0, 1 and 2 are r1, r2 and r3.
	/// </summary>
	static Element[] rObjects;
	/// <summary>
	/// Target hotspot for each pillar while it moves, or null when it is at rest; the Update branch
	/// clears an entry on arrival.
	/// </summary>
	static Hotspot[] rObjectsNextHotspots;

	/// <summary>
	/// Three turning pieces per pillar; setNextRObjectHotspot picks which one turns from the
	/// pillar's current stop.
	/// </summary>
	static Element[] r1Objects;
	static Element[] r2Objects;
	static Element[] r3Objects;

	/// <summary>
	/// Per-piece target hotspots, null when the piece is not turning.
	/// </summary>
	static Hotspot[] r1ObjectNextHotspots;
	static Hotspot[] r2ObjectNextHotspots;
	static Hotspot[] r3ObjectNextHotspots;


	/// <summary>
	/// Knight board 1: the piece's current cell, the targets in the order they must be reached,
	/// their hint markers, the markers that block later targets, the 20 cells and their parallel
	/// glow overlays.
	/// </summary>
	static Element k1CurrentElement;
	static Element[] k1TargetElements;
	static Element[] k1TargetElementsHints;
	static Element[] k1TargetElementsHintsInactive;
	static Element[] k1Elements;
	static Element[] k1GlowElements;

	/// <summary>
	/// Knight board 2, same layout as board 1.
	/// </summary>
	static Element k2CurrentElement;
	static Element[] k2TargetElements;
	static Element[] k2TargetElementsHints;
	static Element[] k2TargetElementsHintsInactive;
	static Element[] k2Elements;
	static Element[] k2GlowElements;

	/// <summary>
	/// Knight board 3, same layout; its cell and glow arrays contain null holes.
	/// </summary>
	static Element k3CurrentElement;
	static Element[] k3TargetElements;
	static Element[] k3TargetElementsHints;
	static Element[] k3TargetElementsHintsInactive;
	static Element[] k3Elements;
	static Element[] k3GlowElements;
    
    /// <summary>
    /// Knight board 4, same layout with six ordered targets.
    /// </summary>
    static Element k4CurrentElement;
    static Element[] k4TargetElements;
    static Element[] k4TargetElementsHints;
    static Element[] k4TargetElementsHintsInactive;
    static Element[] k4Elements;
    static Element[] k4GlowElements;


	/// <summary>
	/// Elements that must be tapped in this exact order; currentSecretIndex counts how many have
	/// been matched so far.
	/// </summary>
	static Element[] secretSequence;
	static int currentSecretIndex;

	/// <summary>
	/// Sand burst played once when the third chest lid opens far enough; didParticles prevents a
	/// replay.
	/// </summary>
	static ParticleSystem pParticlesSand;
	static bool didParticles;


	/// <summary>
	/// Hides the base init and must run before processEvent. Static fields keep their values for
	/// the life of the program, so each flag, index and array is rebuilt here rather than left from
	/// an earlier load.
	/// </summary>
	new public static void init(){

		CameraControls.cameraDistanceThreshold = 150f;

		LevelBase13.initLevel ();

		// The offsets and pickup elements are given in the order of the Items enum, Key first and
		// Block second.
		initItems (typeof(Items), new ItemTransformOffset[]{
			new ItemTransformOffset(0, 0, 0, 165.1f  , 127.2f, 42.8f, 25),
			new ItemTransformOffset(0, 0, 0, -83.3f, 142.2f, 0, 38)
		}, new Element[]{
			LevelBase13.item_portalKeyPickup,
			LevelBase13.item_block3
		});

		initQuests (quests, new string[]{
			"OpenFirstDoor",
			"SolveKnight1",
            "SolveKnight2",
			"OpenLiftButton",
			"SolvePillars",
			"GetKnightPiece",
			"GetKey",
			"SolveKnight4",
			"UseKnightPiece",
			"SolveKnight3",
			"UseKey"

        });
        

		// The inner zoom stays disabled until the front-door combination is matched in the Update
		// branch.
		LevelBase13.frontInZoom.usable = false;
		didTrapdorCameraSwitch = false;
		// setNextRHotspot uses hotspots3 entries 0 to 2, and getHotspot4 uses hotspots4 entries 1
		// to 4.
		hotspots3 = regularHotspots (2);
		hotspots4 = regularHotspots (4);

		rObjects = new Element[]{LevelBase13.r1, LevelBase13.r2, LevelBase13.r3};
		r1Objects = new Element[]{LevelBase13.r1o1, LevelBase13.r1o2, LevelBase13.r1o3};
		r2Objects = new Element[]{LevelBase13.r2o1, LevelBase13.r2o2, LevelBase13.r2o3};
		r3Objects = new Element[]{LevelBase13.r3o1, LevelBase13.r3o2, LevelBase13.r3o3};
		// All four arrays start full of nulls, so no pillar or piece moves until a lever or button
		// is tapped.
		rObjectsNextHotspots = new Hotspot[3];
		r1ObjectNextHotspots = new Hotspot[3];
		r2ObjectNextHotspots = new Hotspot[3];
		r3ObjectNextHotspots = new Hotspot[3];




        // FRONT DOOR PUZZLE

		CameraControls.setElementAxis(LevelBase13.fd1, Vector3.up);
		// The four front-door dials turn about the up axis and the six LRotation dials about
		// forward; drags and snapping then work on their 0 to 1 state.
		CameraControls.setElementAxis(LevelBase13.fd2, Vector3.up);
		CameraControls.setElementAxis(LevelBase13.fd3, Vector3.up);
		CameraControls.setElementAxis(LevelBase13.fd4, Vector3.up);


		CameraControls.setElementAxis(LevelBase13.LRotation1, Vector3.forward);
		CameraControls.setElementAxis(LevelBase13.LRotation2, Vector3.forward);
		CameraControls.setElementAxis(LevelBase13.LRotation3, Vector3.forward);
		CameraControls.setElementAxis(LevelBase13.LRotation4, Vector3.forward);
		CameraControls.setElementAxis(LevelBase13.LRotation5, Vector3.forward);
		CameraControls.setElementAxis(LevelBase13.LRotation6, Vector3.forward);


		// Unity's integer Random.Range excludes its upper bound, so each dial starts at hotspots4
		// entry 1 or 2, never entry 0. current and commited are set together so the first drag
		// begins from the stored position.
		LevelBase13.LRotation1.current = LevelBase13.LRotation1.commited = hotspots4[Random.Range(1, 3)].position;
		LevelBase13.LRotation2.current = LevelBase13.LRotation2.commited = hotspots4[Random.Range(1, 3)].position;
		LevelBase13.LRotation3.current = LevelBase13.LRotation3.commited = hotspots4[Random.Range(1, 3)].position;
		LevelBase13.LRotation4.current = LevelBase13.LRotation4.commited = hotspots4[Random.Range(1, 3)].position;
		LevelBase13.LRotation5.current = LevelBase13.LRotation5.commited = hotspots4[Random.Range(1, 3)].position;
		LevelBase13.LRotation6.current = LevelBase13.LRotation6.commited = hotspots4[Random.Range(1, 3)].position;




        // KNIGHTS

		#region k1
        
        k1CurrentElement = LevelBase13.k1o19;
		// Board 1 starts with its piece on cell 19 and has one target, k1o1, so its inactive list
		// is empty.
		k1TargetElements = new Element[]{LevelBase13.k1o1};

		k1TargetElementsHints = new Element[]{ LevelBase13.k1Target1};
		k1TargetElementsHintsInactive = new Element[0];

		// Cells are numbered 1 to 20 in rows of five; array index i is cell i + 1, and the glow
		// array follows the same indexing.
		k1Elements = new Element[]{
			LevelBase13.k1o1, LevelBase13.k1o2, LevelBase13.k1o3, LevelBase13.k1o4, LevelBase13.k1o5, LevelBase13.k1o6, LevelBase13.k1o7, LevelBase13.k1o8, LevelBase13.k1o9, LevelBase13.k1o10, LevelBase13.k1o11, LevelBase13.k1o12, LevelBase13.k1o13, LevelBase13.k1o14, LevelBase13.k1o15, LevelBase13.k1o16, LevelBase13.k1o17, LevelBase13.k1o18, LevelBase13.k1o19, LevelBase13.k1o20};

		k1GlowElements = new Element[]{
		LevelBase13.k1o1Glow,
		LevelBase13.k1o2Glow,
		LevelBase13.k1o3Glow,
		LevelBase13.k1o4Glow,
		LevelBase13.k1o5Glow,
		LevelBase13.k1o6Glow,
		LevelBase13.k1o7Glow,
		LevelBase13.k1o8Glow,
		LevelBase13.k1o9Glow,
		LevelBase13.k1o10Glow,
		LevelBase13.k1o11Glow,
		LevelBase13.k1o12Glow,
		LevelBase13.k1o13Glow,
		LevelBase13.k1o14Glow,
		LevelBase13.k1o15Glow,
		LevelBase13.k1o16Glow,
		LevelBase13.k1o17Glow,
		LevelBase13.k1o18Glow,
		LevelBase13.k1o19Glow,
		LevelBase13.k1o20Glow,
		};

		// Only the visibility line directly after the if depends on it; the glow overlay is hidden
		// for every cell, while the board piece stays visible only on the current cell.
		for(int i = 0; i < k1Elements.Length; i++){
			if(k1Elements[i] != k1CurrentElement)
			k1Elements[i].visible = false;
			k1GlowElements[i].visible = false;
		}


		// Worked example: cell 19 is row 3, column 4, so of its eight knight offsets only 8, 10
		// and 12 pass the row, column and range checks, and those three glow.
		setGlowingPiecesknightBoard(19, k1GlowElements, k1Elements, k1TargetElementsHintsInactive, k1TargetElements);


		#endregion

		#region k2
        
        // Board 2 starts on cell 8 and has two targets, k2o3 then k2o18.
        k2CurrentElement = LevelBase13.k2o8;
		k2TargetElements = new Element[]{LevelBase13.k2o3, LevelBase13.k2o18};

		k2TargetElementsHints = new Element[]{ LevelBase13.k2Target1, LevelBase13.k2Target2};
		// Every hint except the first starts hidden, so only the first target is announced.
		for(int i = 1; i < k2TargetElementsHints.Length; i++)
			k2TargetElementsHints [i].visible = false;

		// While this marker is visible, setGlowingPiecesknightBoard will not light k2o18, so it
		// can be reached only after k2o3.
		k2TargetElementsHintsInactive = new Element[]{ LevelBase13.k2Target2Inactive};

		k2Elements = new Element[]{
			LevelBase13.k2o1, LevelBase13.k2o2, LevelBase13.k2o3, LevelBase13.k2o4, LevelBase13.k2o5, LevelBase13.k2o6, LevelBase13.k2o7, LevelBase13.k2o8, LevelBase13.k2o9, LevelBase13.k2o10, LevelBase13.k2o11, LevelBase13.k2o12, LevelBase13.k2o13, LevelBase13.k2o14, LevelBase13.k2o15, LevelBase13.k2o16, LevelBase13.k2o17, LevelBase13.k2o18, LevelBase13.k2o19, LevelBase13.k2o20};

		k2GlowElements = new Element[]{
		LevelBase13.k2o1Glow,
		LevelBase13.k2o2Glow,
		LevelBase13.k2o3Glow,
		LevelBase13.k2o4Glow,
		LevelBase13.k2o5Glow,
		LevelBase13.k2o6Glow,
		LevelBase13.k2o7Glow,
		LevelBase13.k2o8Glow,
		LevelBase13.k2o9Glow,
		LevelBase13.k2o10Glow,
		LevelBase13.k2o11Glow,
		LevelBase13.k2o12Glow,
		LevelBase13.k2o13Glow,
		LevelBase13.k2o14Glow,
		LevelBase13.k2o15Glow,
		LevelBase13.k2o16Glow,
		LevelBase13.k2o17Glow,
		LevelBase13.k2o18Glow,
		LevelBase13.k2o19Glow,
		LevelBase13.k2o20Glow,
		};

		for(int i = 0; i < k2Elements.Length; i++){
			if(k2Elements[i] != k2CurrentElement)
			k2Elements[i].visible = false;
			k2GlowElements[i].visible = false;
		}

		setGlowingPiecesknightBoard(8, k2GlowElements, k2Elements, k2TargetElementsHintsInactive, k2TargetElements);




		#endregion

		#region k3

		k3TargetElements = new Element[]{LevelBase13.k3o8};

		k3TargetElementsHints = new Element[]{ LevelBase13.k3Target1};
		k3TargetElementsHintsInactive = new Element[0];

		// null entries are cells that do not exist on this board; every loop over these arrays
		// checks for null before use.
		k3Elements = new Element[]{
			LevelBase13.k3o1, 
			LevelBase13.k3o2, 
			LevelBase13.k3o3, 
			null,
			null,
			null, 
			LevelBase13.k3o7, 
			LevelBase13.k3o8, 
			LevelBase13.k3o9, 
			LevelBase13.k3o10, 
			null,
			null, 
			LevelBase13.k3o13, 
			LevelBase13.k3o14, 
			LevelBase13.k3o15, 
			LevelBase13.k3o16, 
			LevelBase13.k3o17, 
			null,
			LevelBase13.k3o19, 
			null
		};

		k3GlowElements = new Element[]{
		LevelBase13.k3o1Glow,
		LevelBase13.k3o2Glow,
		LevelBase13.k3o3Glow,
		null,
		null,
		null,
		LevelBase13.k3o7Glow,
		LevelBase13.k3o8Glow,
		LevelBase13.k3o9Glow,
		LevelBase13.k3o10Glow,
		null,
		null,
		LevelBase13.k3o13Glow,
		LevelBase13.k3o14Glow,
		LevelBase13.k3o15Glow,
		LevelBase13.k3o16Glow,
		LevelBase13.k3o17Glow,
		null,
		LevelBase13.k3o19Glow,
		null,
		};

		// Board 3 has no starting piece, so every cell and glow is hidden and no moves are lit; it
		// starts only when the Block item is placed during a tap.
		for(int i = 0; i < k3Elements.Length; i++){
			if(k3Elements[i] != null)
			k3Elements[i].visible = false;
			if(k3GlowElements[i] != null)
			k3GlowElements[i].visible = false;
		}
        
		#endregion

        #region k4Puzzle


        // Board 4 starts on cell 18 and must visit six targets in the listed order.
        k4CurrentElement = LevelBase13.k4o18;
        k4TargetElements = new Element[] { LevelBase13.k4o17, LevelBase13.k4o6, LevelBase13.k4o13, LevelBase13.k4o14, LevelBase13.k4o10, LevelBase13.k4o3 };

        k4TargetElementsHints = new Element[] { LevelBase13.k4Target1, LevelBase13.k4Target2, LevelBase13.k4Target3, LevelBase13.k4Target4, LevelBase13.k4Target5, LevelBase13.k4Target6 };
        // Five blocking markers for targets 2 to 6; marker j - 1 holds back target j until target
        // j - 1 is reached.
        k4TargetElementsHintsInactive = new Element[] { LevelBase13.k4Target2Inactive, LevelBase13.k4Target3Inactive, LevelBase13.k4Target4Inactive, LevelBase13.k4Target5Inactive, LevelBase13.k4Target6Inactive};

        // Hints 2 to 6 start hidden so only the first target is shown.
        for (int i = 1; i < k4TargetElementsHints.Length; i++)
            k4TargetElementsHints[i].visible = false;

        k4Elements = new Element[]{
            LevelBase13.k4o1, LevelBase13.k4o2, LevelBase13.k4o3, LevelBase13.k4o4, LevelBase13.k4o5, LevelBase13.k4o6, null, LevelBase13.k4o8, LevelBase13.k4o9, LevelBase13.k4o10, LevelBase13.k4o11, LevelBase13.k4o12, LevelBase13.k4o13, LevelBase13.k4o14, LevelBase13.k4o15, LevelBase13.k4o16, LevelBase13.k4o17, LevelBase13.k4o18, LevelBase13.k4o19, LevelBase13.k4o20 };

        k4GlowElements = new Element[]{
        LevelBase13.k4o1Glow,
        LevelBase13.k4o2Glow,
        LevelBase13.k4o3Glow,
        LevelBase13.k4o4Glow,
        LevelBase13.k4o5Glow,
        LevelBase13.k4o6Glow,
        null,
        LevelBase13.k4o8Glow,
        LevelBase13.k4o9Glow,
        LevelBase13.k4o10Glow,
        LevelBase13.k4o11Glow,
        LevelBase13.k4o12Glow,
        LevelBase13.k4o13Glow,
        LevelBase13.k4o14Glow,
        LevelBase13.k4o15Glow,
        LevelBase13.k4o16Glow,
        LevelBase13.k4o17Glow,
        LevelBase13.k4o18Glow,
        LevelBase13.k4o19Glow,
        LevelBase13.k4o20Glow,
        };

        for (int i = 0; i < k4Elements.Length; i++)
        {
            if (k4Elements[i] != null && k4Elements[i] != k4CurrentElement)
                k4Elements[i].visible = false;

            if (k4GlowElements[i] != null)
                k4GlowElements[i].visible = false;
        }
        
        // Worked example: cell 18 is row 3, column 3; offsets give 7, 9, 11 and 15 on other rows
        // within two columns, but cell 7 is null here, so only 9, 11 and 15 glow.
        setGlowingPiecesknightBoard(18, k4GlowElements, k4Elements, k4TargetElementsHintsInactive, k4TargetElements);


        #endregion

		LevelBase13.camDownMiddle.cameraType = LevelBase13.camDownMiddle2.cameraType = LevelBase13.camChestsDown.cameraType = CameraType.LookX180;

		LevelBase13.camRotPuzzleHint.cameraType = LevelBase13.camRotPuzzle.cameraType = CameraType.LookY180;

		LevelBase13.camMiddleUp.cameraType = CameraType.LookX200;

		// The lift button stays disabled until all six LRotation dials read 0 in the Update
		// branch.
		LevelBase13.buttonLift.usable = false;

		secretSequence = new Element[]{
			LevelBase13.l2Down, 
			LevelBase13.l2Up, 
			LevelBase13.l3Down, 
			LevelBase13.l3Up, 
			LevelBase13.l1Up, 
			LevelBase13.l1Down
		};
		// The sequence starts empty and note3 stays hidden in use until the flap opens.
		currentSecretIndex = 0;
		LevelBase13.note3.usable = false;

		// Setup portal stuff
		portalParticles = (GameObject)(GameObject.Instantiate(Resources.Load ("PortalParticles")));
		// SetParent with false keeps the particle object's local transform under portalEnergy; it
		// stays inactive until the key is placed.
		portalParticles.transform.SetParent(LevelBase13.portalEnergy.gameObject.transform, false);
		portalParticles.SetActive (false);

		LevelBase13.chestKey.visible = false;
		LevelBase13.portalEnergy.visible = false;
		LevelBase13.portal.usable = false;


		#region Sounds

		// Audio
		LevelBase13.chestKey.soundActivate     = new Sound(AudioLib.gateStoneInsert, false, 50, 70, 1);
		LevelBase13.portal.soundLoop     = new Sound(AudioLib.portalAmbience, true, 50, 70, 1);
		LevelBase13.portalEnergy.soundActivate     = new Sound(AudioLib.portalOpen, false, 50, 70, 1);

		foreach(Element e in LevelBase13.fdList)
			e.soundSlide     = new Sound(AudioLib.stoneSlide, true, 50, 70, 1);

		LevelBase13.frontDoor2.soundSlide     = new Sound(AudioLib.hugeStoneSlide, true, 70, 90, 1);


		for(int i = 0; i < LevelBase13.k1oList.Length; i++){
			LevelBase13.k1oList[i].soundActivate     = new Sound(AudioLib.stoneClickShort, false, 50, 70, 1);
		}

		// Only glow indices divisible by 3 get a click sound, alternating settings: index 6 gives
		// 6 % 6 == 0 and the 0.1f, 0.2f pair, index 9 gives 3 and the 0.25f, 0.35f pair; other
		// glows stay silent.
		for(int i = 0; i < k1GlowElements.Length; i++){
			if(k1GlowElements[i] == null)
				continue;

			if(i % 6 == 0){
				k1GlowElements[i].soundActivate     = new Sound(AudioLib.stoneClickShort, 0.1f, 0.2f);
			}else if(i % 6 == 3){
				k1GlowElements[i].soundActivate     = new Sound(AudioLib.stoneClickShort, 0.25f, 0.35f);
			}
		}

		LevelBase13.puzzleCoverLid.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 90, 150, 1);


		for(int i = 0; i < LevelBase13.k2oList.Length; i++){
			LevelBase13.k2oList[i].soundActivate     = new Sound(AudioLib.stoneClickShort, false, 50, 70, 1);
		}

		for(int i = 0; i < k2GlowElements.Length; i++){
			if(k2GlowElements[i] == null)
				continue;

			if(i % 6 == 0){
				k2GlowElements[i].soundActivate     = new Sound(AudioLib.stoneClickShort, 0.1f, 0.2f);
			}else if(i % 6 == 3){
				k2GlowElements[i].soundActivate     = new Sound(AudioLib.stoneClickShort, 0.25f, 0.35f);
			}
		}

		LevelBase13.bridge2.soundSlide     = new Sound(AudioLib.hugeStoneSlide, true, 70, 100, 1);


		foreach(Element e in LevelBase13.LRotationList)
			e.soundSlide     = new Sound(AudioLib.stoneSlide, true, 5, 30, 1);

		LevelBase13.buttonLift.soundSlide     = new Sound(AudioLib.stoneSlide, true, 50, 100, 1);

		LevelBase13.movingMiddleUpFloor.soundSlide     = new Sound(AudioLib.hugeStoneSlide, true, 50, 70, 1);
		LevelBase13.l1Up.soundSlide     = new Sound(AudioLib.lever, true, 50, 70, 0.6f);
		LevelBase13.l2Up.soundSlide     = new Sound(AudioLib.lever, true, 50, 70, 0.6f);
		LevelBase13.l3Up.soundSlide     = new Sound(AudioLib.lever, true, 50, 70, 0.6f);

		LevelBase13.l3Down.soundSlide     = new Sound(AudioLib.lever, true, 50, 70, 0.6f);
		LevelBase13.l2Down.soundSlide     = new Sound(AudioLib.lever, true, 50, 70, 0.6f);
		LevelBase13.l1Down.soundSlide     = new Sound(AudioLib.lever, true, 50, 70, 0.6f);


		foreach(Element e in LevelBase13.bList)
			e.soundSlide     = new Sound(AudioLib.stoneSlide, true, 20, 70, 1);


		LevelBase13.r1o2.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 100, 200, 0.6f);
		LevelBase13.r1o1.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 100, 200, 0.6f);
		LevelBase13.r1o3.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 100, 200, 0.6f);
		LevelBase13.r2o3.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 100, 200, 0.6f);
		LevelBase13.r2o1.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 100, 200, 0.6f);
		LevelBase13.r2o2.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 100, 200, 0.6f);
		LevelBase13.r3o2.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 100, 200, 0.6f);
		LevelBase13.r3o1.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 100, 200, 0.6f);
		LevelBase13.r3o3.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 100, 200, 0.6f);

		LevelBase13.r1.soundSlide     = new Sound(AudioLib.hugeStoneSlide, true, 30, 170, 1);
		LevelBase13.r2.soundSlide     = new Sound(AudioLib.hugeStoneSlide, true, 30, 170, 1);
		LevelBase13.r3.soundSlide     = new Sound(AudioLib.hugeStoneSlide, true, 30, 170, 1);


		for(int i = 0; i < LevelBase13.k3oList.Length; i++){
			LevelBase13.k3oList[i].soundActivate     = new Sound(AudioLib.stoneClickShort, false, 50, 70, 1);
		}

		// Board 3's glow array has null holes, so each entry is checked before a sound is set.
		for(int i = 0; i < k3GlowElements.Length; i++){
			if(k3GlowElements[i] == null)
				continue;

			if(i % 6 == 0){
				k3GlowElements[i].soundActivate     = new Sound(AudioLib.stoneClickShort, 0.1f, 0.2f);
			}else if(i % 6 == 3){
				k3GlowElements[i].soundActivate     = new Sound(AudioLib.stoneClickShort, 0.25f, 0.35f);
			}
		}


		for(int i = 0; i < LevelBase13.k4oList.Length; i++){
			LevelBase13.k4oList[i].soundActivate     = new Sound(AudioLib.stoneClickShort, false, 50, 70, 1);
		}

		for(int i = 0; i < k4GlowElements.Length; i++){
			if(k4GlowElements[i] == null)
				continue;

			if(i % 6 == 0){
				k4GlowElements[i].soundActivate     = new Sound(AudioLib.stoneClickShort, 0.1f, 0.2f);
			}else if(i % 6 == 3){
				k4GlowElements[i].soundActivate     = new Sound(AudioLib.stoneClickShort, 0.25f, 0.35f);
			}
		}


		LevelBase13.lock1.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 100, 200, 1);
		LevelBase13.lock3.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 100, 200, 1);
		LevelBase13.lock4.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 100, 200, 1);

		LevelBase13.chestLid_2.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, 0.7f);
		LevelBase13.chestLid_3.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, 0.7f);
		LevelBase13.chestLid_4.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, 0.7f);

		LevelBase13.door2.soundSlide     = new Sound(AudioLib.hugeStoneSlide, true, 100, 200, 1);

		LevelBase13.flap.soundSlide     = new Sound(AudioLib.stoneCaseSlide, true, 50, 200, 0.6f);

		// GameObject.Find looks up an active object by name and returns null if none exists, in
		// which case GetComponent throws; the system is stopped so it plays only when triggered.
		pParticlesSand = GameObject.Find("PParticlesSand").GetComponent<ParticleSystem>();
		pParticlesSand.Stop();
		didParticles = false;


		// Each entry binds a looping footstep sound to a move between two cameras; the first has
		// no source camera and belongs to camMain.
		initMovementSounds(new CameraPairSound[]{

			new CameraPairSound(null, LevelBase13.camMain, new Sound(AudioLib.sandWalk, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camMain, LevelBase13.camFrontDoor, new Sound(AudioLib.sandRun, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camFrontDoor, LevelBase13.camMiddleUp, new Sound(AudioLib.sandRun, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camMiddleUp, LevelBase13.camk2, new Sound(AudioLib.sandWalk, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camMiddleUp, LevelBase13.camk1, new Sound(AudioLib.sandWalk, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camMiddleUp, LevelBase13.camOverTheBridge, new Sound(AudioLib.stoneRun, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camOverTheBridge, LevelBase13.camLRotation, new Sound(AudioLib.sandStoneWalk, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camOverTheBridge, LevelBase13.camChestForward, new Sound(AudioLib.sandStoneWalk, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camChestForward, LevelBase13.camDownMiddle, new Sound(AudioLib.sandStoneWalk, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camDownMiddle, LevelBase13.camRotPuzzle, new Sound(AudioLib.sandWalk, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camDownMiddle, LevelBase13.camRotPuzzleHint, new Sound(AudioLib.sandRun, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camDownMiddle, LevelBase13.camDownMiddle2, new Sound(AudioLib.sandWalk, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camDownMiddle2, LevelBase13.camk3, new Sound(AudioLib.sandStoneRun, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camDownMiddle2, LevelBase13.camChestsRoomEnter, new Sound(AudioLib.sandWalk, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camChestsRoomEnter, LevelBase13.camChestsDown, new Sound(AudioLib.sandRun, 		true, 50, 70, 1)),
            new CameraPairSound(LevelBase13.camChestsDown, LevelBase13.camChest_2, new Sound(AudioLib.sandRun, 		true, 50, 70, 1)),
            new CameraPairSound(LevelBase13.camChestsDown, LevelBase13.camChest_3, new Sound(AudioLib.sandRun, 		true, 50, 70, 1)),
            new CameraPairSound(LevelBase13.camChestsDown, LevelBase13.camChest_4, new Sound(AudioLib.sandRun, 		true, 50, 70, 1)),
            new CameraPairSound(LevelBase13.camChestsRoomEnter, LevelBase13.camChestsTop, new Sound(AudioLib.stoneWalk, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camChestsTop, LevelBase13.camk4, new Sound(AudioLib.stoneWalk, 		true, 50, 70, 1)),
			new CameraPairSound(LevelBase13.camDownMiddle2, LevelBase13.camEnd, new Sound(AudioLib.stoneRun, 		true, 50, 70, 1)),

			new CameraPairSound(LevelBase13.camTrapdorDown, LevelBase13.camDownMiddle, new Sound(AudioLib.stoneWalk, 		true, 50, 70, 1))
		});

		#endregion

		// Pushed last, after all elements, sounds and boards are ready, so the first view shows
		// the finished setup.
		CameraControls.pushCamera(LevelBase13.camMain);
	}
	/// <summary>
	/// Handles all input for the level by event type: Drag and DragEnd move dials and lids, Up
	/// handles taps, and Update runs every frame to animate and test solved states. The three
	/// branches are independent ifs tested in turn.
	/// </summary>
	public static void processEvent(InteractionEventType type){
		if(type == InteractionEventType.Drag || type == InteractionEventType.DragEnd){
			// Values are only committed when the drag ends, so intermediate moves can still snap
			// back in the Update branch.
			bool commit = (type == InteractionEventType.DragEnd);



			// Horizontal drag is negated and scaled by 0.3 before being applied to whichever dial
			// is focused.
			if(LevelBase13.fd1.focused)stateOffset(LevelBase13.fd1, -CameraControls.difference.x*0.3f, commit);
			if(LevelBase13.fd2.focused)stateOffset(LevelBase13.fd2, -CameraControls.difference.x*0.3f, commit);
			if(LevelBase13.fd3.focused)stateOffset(LevelBase13.fd3, -CameraControls.difference.x*0.3f, commit);
			if(LevelBase13.fd4.focused)stateOffset(LevelBase13.fd4, -CameraControls.difference.x*0.3f, commit);

			if(LevelBase13.LRotation1.focused)stateOffset(LevelBase13.LRotation1, -CameraControls.difference.x*0.3f, commit);
			if(LevelBase13.LRotation2.focused)stateOffset(LevelBase13.LRotation2, -CameraControls.difference.x*0.3f, commit);
			if(LevelBase13.LRotation3.focused)stateOffset(LevelBase13.LRotation3, -CameraControls.difference.x*0.3f, commit);
			if(LevelBase13.LRotation4.focused)stateOffset(LevelBase13.LRotation4, -CameraControls.difference.x*0.3f, commit);
			if(LevelBase13.LRotation5.focused)stateOffset(LevelBase13.LRotation5, -CameraControls.difference.x*0.3f, commit);
			if(LevelBase13.LRotation6.focused)stateOffset(LevelBase13.LRotation6, -CameraControls.difference.x*0.3f, commit);

			// Lids 2 and 4 follow negated vertical drag, lid 3 follows horizontal drag; once a
			// committed value passes 0.6 the lid is stamped fully open and disabled, so it cannot
			// be dragged shut again.
			if(LevelBase13.chestLid_2.focused){
				stateOffset(LevelBase13.chestLid_2, -CameraControls.difference.y, commit);
				if(LevelBase13.chestLid_2.commited > 0.6f){
					stampNow (LevelBase13.chestLid_2, 1, 0);
					LevelBase13.chestLid_2.usable = false;
				}
			}
			if(LevelBase13.chestLid_3.focused){
				stateOffset(LevelBase13.chestLid_3, CameraControls.difference.x, commit);
				if(LevelBase13.chestLid_3.commited > 0.6f){
					stampNow (LevelBase13.chestLid_3, 1, 0);
					LevelBase13.chestLid_3.usable = false;
				}

                // Uses the live value, not the committed one, so the sand bursts during the drag;
                // the flag limits it to one play.
                if(!didParticles && LevelBase13.chestLid_3.current > 0.3f )
				{
					didParticles = true;
					pParticlesSand.Play();
				}
			}
			if(LevelBase13.chestLid_4.focused){
				stateOffset(LevelBase13.chestLid_4, -CameraControls.difference.y, commit);
				if(LevelBase13.chestLid_4.commited > 0.6f){
					stampNow (LevelBase13.chestLid_4, 1, 0);
					LevelBase13.chestLid_4.usable = false;
				}
			}
		}

		// A tap: the zoom checks are separate ifs, so each focused hotspot pushes its own camera.
		if(type == InteractionEventType.Up){

			if(LevelBase13.frontDoorZoom.focused){
				CameraControls.pushCamera(LevelBase13.camFrontDoor);
			}
			if(LevelBase13.frontInZoom.focused){
				CameraControls.pushCamera(LevelBase13.camMiddleUp);
			}
			if(LevelBase13.downMiddleZoom.focused){
				CameraControls.pushCamera(LevelBase13.camDownMiddle);
			}
			if(LevelBase13.downMiddle2Zoom.focused){
				CameraControls.pushCamera(LevelBase13.camDownMiddle2);
			}
			if(LevelBase13.rotPuzzleHintZoom.focused){
				CameraControls.pushCamera(LevelBase13.camRotPuzzleHint, LevelBase13.rotPuzzleHintZoomVia);
			}
			if(LevelBase13.rotPuzzleZoom.focused){
				CameraControls.pushCamera(LevelBase13.camRotPuzzle, LevelBase13.rotPuzzleZoomVia);
			}
			if(LevelBase13.k1Zoom.focused){
				CameraControls.pushCamera(LevelBase13.camk1);
			}
            if (LevelBase13.k2Zoom.focused)
            {
				CameraControls.pushCamera(LevelBase13.camk2);
            }
            // bridge2 is stamped only when board 2 is solved, so this zoom stays dead until then.
            if (LevelBase13.overTheBridgeZoom.focused && wasStamped(LevelBase13.bridge2))
            {
				CameraControls.pushCamera(LevelBase13.camOverTheBridge);
            }
			if(LevelBase13.LRotationZoom.focused){
				CameraControls.pushCamera(LevelBase13.camLRotation);
			}
			if(LevelBase13.chestForwardZoom.focused){
				CameraControls.pushCamera(LevelBase13.camChestForward);
			}
			if(LevelBase13.chestRoomEnterZoom.focused){
				CameraControls.pushCamera(LevelBase13.camChestsRoomEnter);
			}
            if (LevelBase13.chestsDownZoom.focused)
            {
				CameraControls.pushCamera(LevelBase13.camChestsDown);
            }
            if (LevelBase13.chestsStepsLeftZoom.focused)
            {
				CameraControls.pushCamera(LevelBase13.camChestsTop, LevelBase13.camChestsTopVia, 0.7f);
            }
			if(LevelBase13.cubesPuzzleEnterZoom.focused){
				CameraControls.pushCamera(LevelBase13.camk3, null, 1.5f);
			}
			// door1 is stamped in the Update branch once all four locks read 1, which gates the
			// end camera.
			if(LevelBase13.secretDoorZoom.focused && wasStamped(LevelBase13.door1)){
				CameraControls.pushCamera(LevelBase13.camEnd, LevelBase13.camEndVia, 1.5f);
			}

			if(LevelBase13.chests_2_Zoom.focused){
				CameraControls.pushCamera(LevelBase13.camChest_2);
			}
			if(LevelBase13.chests_3_Zoom.focused){
				CameraControls.pushCamera(LevelBase13.camChest_3);
			}
			if(LevelBase13.chests_4_Zoom.focused){
				CameraControls.pushCamera(LevelBase13.camChest_4);
			}
			if(LevelBase13.k4Zoom.focused){
				CameraControls.pushCamera(LevelBase13.camk4);
			}

			// Takes the block as item id 1 and marks the quest that needs it.
			if(LevelBase13.item_block3.focused){
				CameraControls.takeItem(LevelBase13.item_block3, (int)Items.Block);

				solveQuest("GetKnightPiece");
			}

			// Placing the block starts board 3 on cell 16. Worked example: row 3, column 1 gives
			// candidates 7 and 13 within two columns on other rows, and both exist, so those two
			// glow.
			if(usingItem((int)Items.Block) && LevelBase13.blockPlacement.hit){
				LevelBase13.blockPlacement.visible = false;


				k3CurrentElement = LevelBase13.k3o16;

				k3CurrentElement.visible = true;
				setGlowingPiecesknightBoard(16, k3GlowElements, k3Elements, k3TargetElementsHintsInactive, k3TargetElements);
				
				CameraControls.removeUsedItem();

				solveQuest("UseKnightPiece");
			}
			if(LevelBase13.item_portalKeyPickup.focused){

				CameraControls.takeItem(LevelBase13.item_portalKeyPickup, (int)Items.Key);

				solveQuest("GetKey");
			}

			// The portal is made usable only when the key is placed, so this path cannot run
			// earlier.
			if(LevelBase13.portal.focused){
				CameraControls.finishLevel(LevelBase13.camThroughPortal);
				LevelBase13.portal.soundLoop.source.mute = true;
			}
			// Because of short-circuit evaluation, chestKey is stamped only when the key is used on
			// placeKey, and the placement succeeds only if that stamp succeeds.
			if(usingItem((int)Items.Key) && LevelBase13.placeKey.hit && stampNow (LevelBase13.chestKey, 2, 0)){

				LevelBase13.portal.usable = true;
				LevelBase13.placeKey.usable = false;

				CameraControls.removeUsedItem();

				LevelBase13.chestKey.visible = true;
				LevelBase13.portalEnergy.visible = true;
                if (portalParticles)
				portalParticles.SetActive(true);

				solveQuest("UseKey");
			}

			// The Update branch first lets the button rise only to 0.5; raising max to 1 here lets
			// the press complete. The floor moves and the camera stack is limited only when that
			// stamp reports success.
			if(LevelBase13.buttonLift.focused){
				LevelBase13.buttonLift.max = 1;
				
				if(stampNow(LevelBase13.buttonLift, 1, 0))
				{
					stampNow (LevelBase13.movingMiddleUpFloor, 0.25f, 0.75f);
					CameraControls.limitCameraStackFromHere();
				}
			}

			#region Pillars

			// else-if chain, so a single tap handles at most one lever or button. Levers l1 and b1
			// act on pillar index 1, l2 and b2 on index 0, l3 and b3 on index 2. Each lever stamp
			// uses 1 when its value is below 0.5 and -1 otherwise.
			if(LevelBase13.l1Down.focused){
				stampNow(LevelBase13.l1Down, LevelBase13.l1Down.current < 0.5f ? 1 : -1);
				setNextRHotspot(1, false);
			}
			else if(LevelBase13.b1.focused){
				stampNow(LevelBase13.b1, LevelBase13.b1.current < 0.5f  ? 1 : -1);
				setNextRObjectHotspot(1);
			}
			else if(LevelBase13.l1Up.focused){
				stampNow(LevelBase13.l1Up, LevelBase13.l1Up.current < 0.5f ? 1 : -1);
				setNextRHotspot(1, true);
			}
			else if(LevelBase13.l2Down.focused){
				stampNow(LevelBase13.l2Down, LevelBase13.l2Down.current < 0.5f  ? 1 : -1);
				setNextRHotspot(0, false);
			}
			else if(LevelBase13.b2.focused){
				stampNow(LevelBase13.b2, LevelBase13.b2.current < 0.5f  ? 1 : -1);
				setNextRObjectHotspot(0);
			}

			else if(LevelBase13.l2Up.focused){
				stampNow(LevelBase13.l2Up, LevelBase13.l2Up.current < 0.5f  ? 1 : -1);
				setNextRHotspot(0, true);

			}
			else if(LevelBase13.l3Down.focused){
				stampNow(LevelBase13.l3Down, LevelBase13.l3Down.current < 0.5f  ? 1 : -1);
				setNextRHotspot(2, false);
			}
			else if(LevelBase13.b3.focused){
				stampNow(LevelBase13.b3, LevelBase13.b3.current < 0.5f  ? 1 : -1);
				setNextRObjectHotspot(2);
			}
			else if(LevelBase13.l3Up.focused){
				stampNow(LevelBase13.l3Up, LevelBase13.l3Up.current < 0.5f  ? 1 : -1);
				setNextRHotspot(2, true);
			}

			#endregion

			// The first focused sequence element either advances the count, when it is the
			// expected one, or resets it to 0. Example: after l2Down and l2Up, tapping l1Up resets
			// to 0, and even tapping l2Down then leaves the count at 0 rather than 1. Taps on
			// other elements leave the count alone.
			for(int i = 0; i < secretSequence.Length; i++){
				if(secretSequence[i].focused){
					if(currentSecretIndex == i){
						currentSecretIndex ++;
					}else{
						currentSecretIndex = 0;
					}
					break;
				}
			}


			// Fires once the whole sequence is matched; the wasStamped check keeps later taps from
			// reopening the flap.
			if(currentSecretIndex == secretSequence.Length && !wasStamped(LevelBase13.flap)){
				stampNow(LevelBase13.flap, 1, 0.5f);

				CameraControls.showActionCamera(LevelBase13.camActionFlap, 2, 0.25f);
				LevelBase13.note3.usable = true;
			}



			// Only the board whose camera sits on top of the stack reacts, matched by the camera
			// reference's name.
			if(CameraControls.cameraStack.Count > 0){
				string camName = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference.name;
				int targetSolved;
				int newCurrentElementIndex;
				// Stays true unless a target other than the last was reached; with targetSolved it
				// decides whether the glows are refreshed after the move.
				bool didCommit = true;
				switch(camName){
				case "camk1":
					targetSolved = handleKnightPuzzle(k1GlowElements, k1Elements, out newCurrentElementIndex, k1TargetElements, k1TargetElementsHints);
					if(targetSolved != -1){
						k1TargetElementsHints[targetSolved].visible = false;

						// An intermediate target: show the next hint and hide the marker that was
						// blocking it, so the next refresh can light that target.
						if(targetSolved < k1TargetElementsHints.Length - 1){
							k1TargetElementsHints[targetSolved + 1].visible = true;
							k1TargetElementsHintsInactive[targetSolved].visible = false;
							didCommit = false;
						}
						// The last target was reached: clear all glows, play the reward and solve
						// the quest.
						if(didCommit){
							for(int i = 0; i < k1GlowElements.Length; i++){
								k1GlowElements[i].visible = false;
							}
							stampNow(LevelBase13.puzzleCoverLid, 1, 0.75f);
							CameraControls.showActionCamera(LevelBase13.camActionk1, 2, 0.25f);

							solveQuest("SolveKnight1");
						}
					}

					// The out index is 0-based, so the board function gets index + 1 as its cell
					// number.
					if(newCurrentElementIndex != -1){
						k1CurrentElement.visible = false;

						k1CurrentElement = k1Elements[newCurrentElementIndex];
						k1CurrentElement.visible = true;
						// Glows are recomputed unless the final target was just reached, which
						// leaves the finished board dark.
						if(!didCommit || targetSolved == -1)
						setGlowingPiecesknightBoard(newCurrentElementIndex + 1, k1GlowElements, k1Elements, k1TargetElementsHintsInactive, k1TargetElements);
					}
					break;
				case "camk2":
					// Board 2 ignores taps until board 1 has stamped the cover lid open.
					if(!wasStamped(LevelBase13.puzzleCoverLid))
						break;
                    targetSolved = handleKnightPuzzle(k2GlowElements, k2Elements, out newCurrentElementIndex, k2TargetElements, k2TargetElementsHints);
					if(targetSolved != -1){
						k2TargetElementsHints[targetSolved].visible = false;

						if(targetSolved < k2TargetElementsHints.Length - 1){
							k2TargetElementsHints[targetSolved + 1].visible = true;
							k2TargetElementsHintsInactive[targetSolved].visible = false;
							didCommit = false;
						}
						if(didCommit){
							for(int i = 0; i < k2GlowElements.Length; i++){
								k2GlowElements[i].visible = false;
							}
							stampNow(LevelBase13.bridge2, 1, 2);
							CameraControls.showActionCamera(LevelBase13.camActionk2, 2f, 0.25f);
							solveQuest("SolveKnight2");
						}
					}

					if(newCurrentElementIndex != -1){
						k2CurrentElement.visible = false;

						k2CurrentElement = k2Elements[newCurrentElementIndex];
						k2CurrentElement.visible = true;
						if(!didCommit || targetSolved == -1)
						setGlowingPiecesknightBoard(newCurrentElementIndex + 1, k2GlowElements, k2Elements, k2TargetElementsHintsInactive, k2TargetElements);
					}
					break;
				case "camk3":
					targetSolved = handleKnightPuzzle(k3GlowElements, k3Elements, out newCurrentElementIndex, k3TargetElements, k3TargetElementsHints);
					if(targetSolved != -1){
						k3TargetElementsHints[targetSolved].visible = false;

						if(targetSolved < k3TargetElementsHints.Length - 1){
							k3TargetElementsHints[targetSolved + 1].visible = true;
							k3TargetElementsHintsInactive[targetSolved].visible = false;
							didCommit = false;
						}
						if(didCommit){
							for(int i = 0; i < k3GlowElements.Length; i++){
								if(k3GlowElements[i] != null)
									k3GlowElements[i].visible = false;
							}
							CameraControls.showActionCamera(LevelBase13.camActionLocks, 2, 0);
							stampNow(LevelBase13.lock3, 1, 0.5f);

							// The lock camera runs for 3 seconds once all four locks are stamped,
							// otherwise 2.
							float actionCamTime = 2f;
							if(wasStamped(LevelBase13.lock1) && wasStamped(LevelBase13.lock2) && wasStamped(LevelBase13.lock3) && wasStamped(LevelBase13.lock4)){
								actionCamTime = 3;
							}
							CameraControls.showActionCamera(LevelBase13.camActionLocks, actionCamTime, 0);


							solveQuest("SolveKnight3");
						}
					}
					
					if(newCurrentElementIndex != -1){
						k3CurrentElement.visible = false;
						
						k3CurrentElement = k3Elements[newCurrentElementIndex];
						k3CurrentElement.visible = true;
						if(!didCommit || targetSolved == -1)
							setGlowingPiecesknightBoard(newCurrentElementIndex + 1, k3GlowElements, k3Elements, k3TargetElementsHintsInactive, k3TargetElements);
					}
					break;
			    // Same flow as the other boards; completing board 4 stamps lock4 and solves
			    // SolveKnight4.
			    case "camk4":
			         targetSolved = handleKnightPuzzle(k4GlowElements, k4Elements, out newCurrentElementIndex, k4TargetElements, k4TargetElementsHints);
			         if (targetSolved != -1)
			         {
			             k4TargetElementsHints[targetSolved].visible = false;

			             if (targetSolved < k4TargetElementsHints.Length - 1)
			             {
			                 k4TargetElementsHints[targetSolved + 1].visible = true;
			                 k4TargetElementsHintsInactive[targetSolved].visible = false;
			                 didCommit = false;
			             }
			             if (didCommit)
			             {
			                 for (int i = 0; i < k4GlowElements.Length; i++)
			                 {
			                     if (k4GlowElements[i] != null)
			                         k4GlowElements[i].visible = false;
			                 }
			                 CameraControls.showActionCamera(LevelBase13.camActionLocks, 2, 0);
			                 stampNow(LevelBase13.lock4, 1, 0.5f);

			                 float actionCamTime = 2f;
			                 if (wasStamped(LevelBase13.lock1) && wasStamped(LevelBase13.lock2) && wasStamped(LevelBase13.lock3) && wasStamped(LevelBase13.lock4))
			                 {
			                     actionCamTime = 3;
			                 }
			                 CameraControls.showActionCamera(LevelBase13.camActionLocks, actionCamTime, 0);


			                 solveQuest("SolveKnight4");
			             }
			         }

			         if (newCurrentElementIndex != -1)
			         {
			             k4CurrentElement.visible = false;

			             k4CurrentElement = k4Elements[newCurrentElementIndex];
			             k4CurrentElement.visible = true;
			             if (!didCommit || targetSolved == -1)
			                 setGlowingPiecesknightBoard(newCurrentElementIndex + 1, k4GlowElements, k4Elements, k4TargetElementsHintsInactive, k4TargetElements);
			         }
			         break;
				}
			}
		}



		// Per-frame work: snapping dials, solved-state checks and pillar animation.
		if(type == InteractionEventType.Update){

			#region Rotations

			// A dial not being dragged drifts toward the hotspot chosen by pickHotspot at a rate
			// of Time.deltaTime * 0.1.
			if(!LevelBase13.fd1.focused)
				moveTowardsHotspot(LevelBase13.fd1, pickHotspot(LevelBase13.fd1, hotspots4), Time.deltaTime * 0.1f);
			
			if(!LevelBase13.fd2.focused)
				moveTowardsHotspot(LevelBase13.fd2, pickHotspot(LevelBase13.fd2, hotspots4), Time.deltaTime * 0.1f);
			
			if(!LevelBase13.fd3.focused)
				moveTowardsHotspot(LevelBase13.fd3, pickHotspot(LevelBase13.fd3, hotspots4), Time.deltaTime * 0.1f);
			
			if(!LevelBase13.fd4.focused)
				moveTowardsHotspot(LevelBase13.fd4, pickHotspot(LevelBase13.fd4, hotspots4), Time.deltaTime * 0.1f);
			

			
			if(!LevelBase13.LRotation1.focused)
				moveTowardsHotspot(LevelBase13.LRotation1, pickHotspot(LevelBase13.LRotation1, hotspots4), Time.deltaTime * 0.1f);
			
			if(!LevelBase13.LRotation2.focused)
				moveTowardsHotspot(LevelBase13.LRotation2, pickHotspot(LevelBase13.LRotation2, hotspots4), Time.deltaTime * 0.1f);
			
			if(!LevelBase13.LRotation3.focused)
				moveTowardsHotspot(LevelBase13.LRotation3, pickHotspot(LevelBase13.LRotation3, hotspots4), Time.deltaTime * 0.1f);
			
			if(!LevelBase13.LRotation4.focused)
				moveTowardsHotspot(LevelBase13.LRotation4, pickHotspot(LevelBase13.LRotation4, hotspots4), Time.deltaTime * 0.1f);
			
			if(!LevelBase13.LRotation5.focused)
				moveTowardsHotspot(LevelBase13.LRotation5, pickHotspot(LevelBase13.LRotation5, hotspots4), Time.deltaTime * 0.1f);
			
			if(!LevelBase13.LRotation6.focused)
				moveTowardsHotspot(LevelBase13.LRotation6, pickHotspot(LevelBase13.LRotation6, hotspots4), Time.deltaTime * 0.1f);


			// Exact float equality, so the combination matches only when snapping has landed each
			// dial exactly on its stop: fd1 0, fd2 0.75, fd3 0.25, fd4 0.5.
			if(!wasStamped(LevelBase13.frontDoor1) && LevelBase13.fd1.current == 0 && LevelBase13.fd2.current == 0.75f  && LevelBase13.fd3.current == 0.25f  && LevelBase13.fd4.current == 0.5f){
				stampNow(LevelBase13.frontDoor1, 1, 0);
				stampNow(LevelBase13.frontDoor2, 1, 0);
				LevelBase13.frontInZoom.usable = true;
				solveQuest("OpenFirstDoor");
			}

            // LRotation1.usable doubles as a once-only guard, since it is cleared inside the
            // block.
            if (LevelBase13.LRotation1.usable && LevelBase13.LRotation1.current == 0 && LevelBase13.LRotation2.current == 0 && LevelBase13.LRotation3.current == 0 && LevelBase13.LRotation4.current == 0 && LevelBase13.LRotation5.current == 0 && LevelBase13.LRotation6.current == 0)
            {
                LevelBase13.LRotation1.usable = false;
                LevelBase13.LRotation2.usable = false;
                LevelBase13.LRotation3.usable = false;
                LevelBase13.LRotation4.usable = false;
                LevelBase13.LRotation5.usable = false;
                LevelBase13.LRotation6.usable = false;

				// Caps the button at 0.5 so it rises halfway now; the tap handler raises max to 1
				// when pressed.
				LevelBase13.buttonLift.max = 0.5f;
				LevelBase13.buttonLift.usable = true;


				stampNow (LevelBase13.buttonLift, 0.5f, 0.75f);
				CameraControls.showActionCamera(LevelBase13.camActionChestForward, 2f, 0.5f);

				solveQuest("OpenLiftButton");
            }

			// checkIfRotationsSolved stamps lock1 itself on success, which ends this per-frame
			// check.
			if(!wasStamped(LevelBase13.lock1)){
				checkIfRotationsSolved();
			}

			// The floor counts as down within 0.001 of 1; the flag makes the camera push and stack
			// limit happen once.
			if(!didTrapdorCameraSwitch && closeEnough(LevelBase13.movingMiddleUpFloor.current, 1, 0.001f)){
				didTrapdorCameraSwitch = true;
				CameraControls.pushCamera(LevelBase13.camTrapdorDown);
				CameraControls.limitCameraStackFromHere();
			}

			// Each moving pillar advances by Time.deltaTime per frame and stops being tracked when
			// its value equals the hotspot position exactly.
			for(int i = 0; i < rObjects.Length; i++){
				if(rObjectsNextHotspots[i] != null){
					moveTowardsHotspot(rObjects[i], rObjectsNextHotspots[i], Time.deltaTime);
					if(rObjects[i].current == rObjectsNextHotspots[i].position)
						rObjectsNextHotspots[i] = null;
				}
			}
			// All three piece arrays have length 3, so one index drives every pillar's pieces.
			for(int i = 0; i < r1ObjectNextHotspots.Length; i++){
				if(r1ObjectNextHotspots[i] != null){
					moveTowardsHotspot(r1Objects[i], r1ObjectNextHotspots[i], Time.deltaTime);
					// Stops when the value is a multiple of 0.25: 0.5 gives 50 % 25 == 0 and
					// stops, 0.3 gives 5 and keeps moving. A piece that ends at 1 is set to 0,
					// because getHotspot4 has no case for 1 and would return null, blocking
					// further turns.
					if(r1Objects[i].current*100 % 25 == 0){
						if(r1Objects[i].current == 1)
							r1Objects[i].current = 0;

						r1ObjectNextHotspots[i] = null;
					}
				}
				if(r2ObjectNextHotspots[i] != null){
					moveTowardsHotspot(r2Objects[i], r2ObjectNextHotspots[i], Time.deltaTime);
					if(r2Objects[i].current*100 % 25 == 0){
						if(r2Objects[i].current == 1)
							r2Objects[i].current = 0;

						r2ObjectNextHotspots[i] = null;
					}
				}
				if(r3ObjectNextHotspots[i] != null){
					moveTowardsHotspot(r3Objects[i], r3ObjectNextHotspots[i], Time.deltaTime);
					if(r3Objects[i].current*100 % 25 == 0){
						if(r3Objects[i].current == 1)
							r3Objects[i].current = 0;

						r3ObjectNextHotspots[i] = null;
					}
				}
			}

			// The doors open once all four locks read exactly 1.
			if(LevelBase13.lock1.current == 1 && LevelBase13.lock2.current == 1 && LevelBase13.lock3.current == 1 && LevelBase13.lock4.current == 1){
				stampNow(LevelBase13.door1, 1, 0);
				stampNow(LevelBase13.door2, 1, 0);
			}
			#endregion
		}
	}
	/// <summary>
	/// Scans glow overlays in index order and takes the first focused one: its 0-based cell index
	/// goes to newCurrentElementIndex. Returns the target's position in targetElements only when
	/// that cell is a target whose hint is visible, i.e. the target currently announced; otherwise
	/// returns -1. Both outputs are -1 when no glow is focused.
	/// </summary>
	public static int handleKnightPuzzle(Element[] glowElements, Element[] kElements, out int newCurrentElementIndex, Element[] targetElements, Element[] targetElementsHints){
		newCurrentElementIndex = -1;
		for(int i = 0; i < glowElements.Length; i++){
			if(glowElements[i] != null && glowElements[i].focused){
				newCurrentElementIndex = i;
				for(int j = 0; j < targetElements.Length; j++){

					if(targetElements[j] == kElements[i] && targetElementsHints[j].visible){

						return j;
					}
				}
			}
		}
		return -1;
	}
	/// <summary>
	/// currentElementNumber is a 1-based cell on a board of rows of five. All glows are cleared
	/// first, then the knight moves from that cell are lit, skipping null cells and targets that
	/// are still blocked.
	/// </summary>
	public static void setGlowingPiecesknightBoard(int currentElementNumber, Element[] glowElements, Element[] kElements, Element[] targetElementsHintsInactive, Element[] targetElements){
		for(int i = 0; i < glowElements.Length; i++){
			if(glowElements[i] != null)
				glowElements[i].visible = false;
		}
		List<int> potentialIndexes = new List<int>();
		
		// In rows of five, one row and two columns away is an offset of 3 or 7, and two rows and
		// one column is 9 or 11.
		potentialIndexes.Add(currentElementNumber - 11);
		potentialIndexes.Add(currentElementNumber - 9);
		potentialIndexes.Add(currentElementNumber - 7);
		potentialIndexes.Add(currentElementNumber - 3);
		
		potentialIndexes.Add(currentElementNumber + 3);
		potentialIndexes.Add(currentElementNumber + 7);
		potentialIndexes.Add(currentElementNumber + 9);
		potentialIndexes.Add(currentElementNumber + 11);

		int currentRowNumber = (currentElementNumber - 1) / 5;
		int currentColNumber = getColNumber(currentElementNumber);

		for(int i = 0; i < potentialIndexes.Count; i++){
			int potentialRowNumber = (potentialIndexes[i] - 1) / 5;
			int potentialColNumber = getColNumber(potentialIndexes[i]);

			// Rejects offsets that wrap across a row edge. Example: from cell 1, +3 gives cell 4
			// on the same row, and +9 gives cell 10, four columns away; both are rejected.
			if(currentRowNumber != potentialRowNumber && Mathf.Abs(potentialColNumber - currentColNumber) <= 2){

				// Keeps only numbers from 1 to the board length whose cell exists.
				if(potentialIndexes[i] > 0 && potentialIndexes[i] <= glowElements.Length && glowElements[potentialIndexes[i] - 1] != null){
					bool isTarget = false;
					for(int j = 0; j < targetElements.Length; j++){
						if(kElements[potentialIndexes[i] - 1] == targetElements[j] ){
							isTarget = true;
							bool blocked = true;
							// The first target is never blocked; target j is blocked while marker
							// j - 1 is visible.
							if(j == 0){
								blocked = false;
							}else{
								blocked = targetElementsHintsInactive[j-1].visible;
							}

							if(!blocked){
								glowElements[potentialIndexes[i] - 1].visible = true;
							}
						}
					}
					// Cells that are not targets always glow when reachable.
					if(!isTarget){
						glowElements[potentialIndexes[i] - 1].visible = true;
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns the 1-based column of a cell in rows of five. Example: 7 gives (7 + 3) % 5 == 0, so
	/// column 2.
	/// </summary>
	static int getColNumber(int number){
		if(number % 5 == 0){
			return 5;
		}else if((number+1)%5 == 0){
			return 4;
		}else if((number+2)%5 == 0){
			return 3;
		}else if((number+3)%5 == 0){
			return 2;
		}else if((number+4)%5 == 0){
			return 1;
		}else{
			return -1;
		}
	}
	/// <summary>
	/// Moves a pillar one stop: down goes 0 to 0.5 to 1 along hotspots3 entries 1 and 2, up goes 1
	/// to 0.5 to 0. Exact comparisons mean a tap at an end stop or while the pillar is moving does
	/// nothing. Example: a down tap at 0.5 targets hotspots3[2].
	/// </summary>
	static void setNextRHotspot(int elementIndex, bool up){
		if(!up){
			if(rObjects[elementIndex].current == 0){
				rObjectsNextHotspots[elementIndex] = hotspots3[1];
			}
			if(rObjects[elementIndex].current == 0.5f){
				rObjectsNextHotspots[elementIndex] = hotspots3[2];
			}
		}else{
			if(rObjects[elementIndex].current == 1f){
				rObjectsNextHotspots[elementIndex] = hotspots3[1];
			}
			if(rObjects[elementIndex].current == 0.5f){
				rObjectsNextHotspots[elementIndex] = hotspots3[0];
			}
		}
	}
	/// <summary>
	/// The pillar's stop decides which of its pieces turns: 0 picks piece 2, 0.5 picks piece 1, 1
	/// picks piece 0. Example: pillar 0 at 0.5 turns r1Objects[1] one quarter. A pillar between
	/// stops leaves every piece alone.
	/// </summary>
	static void setNextRObjectHotspot(int rotationIndex){
		int pieceIndex = -1;
		if(closeEnough(rObjects[rotationIndex].current, 0, 0.01f)){
			pieceIndex = 2;
		}
		if(closeEnough(rObjects[rotationIndex].current, 0.5f, 0.01f)){
			pieceIndex = 1;
		}
		if(closeEnough(rObjects[rotationIndex].current, 1f, 0.01f)){
			pieceIndex = 0;
		}

		if(pieceIndex == -1)
			return;

		Hotspot hotSpot = null;
		switch(rotationIndex){
		case 0:
			hotSpot = getHotspot4(r1Objects[pieceIndex]);
			if(hotSpot != null){
				r1ObjectNextHotspots[pieceIndex] = hotSpot;
			}
			break;
		case 1:
			hotSpot = getHotspot4(r2Objects[pieceIndex]);
			if(hotSpot != null){
				r2ObjectNextHotspots[pieceIndex] = hotSpot;
			}
			break;
		case 2:
			hotSpot = getHotspot4(r3Objects[pieceIndex]);
			if(hotSpot != null){
				r3ObjectNextHotspots[pieceIndex] = hotSpot;
			}
			break;
		}
	}
	/// <summary>
	/// Returns the hotspot one quarter ahead of the piece's value, within 0.01: 0 gives entry 1,
	/// 0.75 gives entry 4. Any other value returns null, and the caller then skips the turn.
	/// </summary>
	static Hotspot getHotspot4(Element element){
		float curr = element.current;
		if(closeEnough(curr, 0, 0.01f)){
			return hotspots4[1];
		}else if(closeEnough(curr, 0.25f, 0.01f)){
			return hotspots4[2];
		}else if(closeEnough(curr, 0.5f, 0.01f)){
			return hotspots4[3];
		}else if(closeEnough(curr, 0.75f, 0.01f)){
			return hotspots4[4];
		}
		return null;
	}
	/// <summary>
	/// Called each frame until lock1 is stamped. Solved means pillars at 0, 0.5 and 1, with r1
	/// pieces 0.5, 0.25, 0.25, r2 pieces 0 and 1 at 0.25 and 0.5, and r3 piece 0 at 0.25;
	/// r2Objects[2], r3Objects[1] and r3Objects[2] are not tested. Each test allows 0.01 of error.
	/// </summary>
	static void checkIfRotationsSolved(){
		bool allCorrect = true;

		if(!closeEnough(r1Objects[0].current, 0.5f, 0.01f))
			allCorrect = false;
		if(!closeEnough(r1Objects[1].current, 0.25f, 0.01f))
			allCorrect = false;
		if(!closeEnough(r1Objects[2].current, 0.25f, 0.01f))
			allCorrect = false;

		if(!closeEnough(r2Objects[0].current, 0.25f, 0.01f))
			allCorrect = false;
		if(!closeEnough(r2Objects[1].current, 0.5f, 0.01f))
			allCorrect = false;

		if(!closeEnough(r3Objects[0].current, 0.25f, 0.01f))
			allCorrect = false;

		if(!closeEnough(LevelBase13.r1.current, 0f, 0.01f))
			allCorrect = false;
		if(!closeEnough(LevelBase13.r2.current, 0.5f, 0.01f))
			allCorrect = false;
		if(!closeEnough(LevelBase13.r3.current, 1f, 0.01f))
			allCorrect = false;

		// Solving stamps two locks at once; knight boards 3 and 4 stamp the other two.
		if(allCorrect){
			solveQuest("SolvePillars");
			stampNow(LevelBase13.lock1, 1, 0.5f);
			stampNow(LevelBase13.lock2, 1, 0.5f);

			float actionCamTime = 2f;
			if(wasStamped(LevelBase13.lock1) && wasStamped(LevelBase13.lock2) && wasStamped(LevelBase13.lock3) && wasStamped(LevelBase13.lock4)){
				actionCamTime = 3;
			}
			CameraControls.showActionCamera(LevelBase13.camActionLocks, actionCamTime, 0);
		}
	}

    /// <summary>
    /// Quest names solved by solveQuest calls in this class.
    /// </summary>
    static string[] quests = new string[] {
		"OpenFirstDoor",
		"SolveKnight1",
		"SolveKnight2",
		"OpenLiftButton",
		"SolvePillars",
		"GetKnightPiece",
		"GetKey",
		"SolveKnight4",
		"UseKnightPiece",
		"SolveKnight3",
		"UseKey"
	};
    /// <summary>
    /// Values double as the integer item ids for takeItem and usingItem: Key is 0, Block is 1.
    /// </summary>
    enum Items{
		Key,
		Block
	}
}
