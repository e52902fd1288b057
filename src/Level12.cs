/*
 * Runs one puzzle level. init builds the level's items, quests, hotspots, sounds and starting
 * poses, and processEvent then handles Drag, DragEnd, Up and Update events. Drags move focused
 * parts, and some of those parts drive others. Taps switch cameras and pick up or use items, and
 * each Update snaps parts to hotspots and checks puzzle states. Progress lives in static fields
 * between calls, so init must run before any processEvent call, and quests are reported through
 * LevelBase.solveQuest using names from the quests list.
 */
using UnityEngine;

public class Level12 : LevelBase12 {

	/// <summary>
	/// The offset and element arrays passed to initItems list entries in this same order. Symbol1
	/// to Symbol6 must stay consecutive, because the slot code adds or subtracts Symbol1 to map
	/// between a symbol's item value and its index in symbols.
	/// </summary>
	private enum Items {
		Key,
		ChestKey,
		Ring,
		Symbol1,
		Symbol2,
		Symbol3,
		Symbol4,
		Symbol5,
		Symbol6,
		Raiser
	}
	/// <summary>
	/// The strings passed to solveQuest must match these names. The GetSymbol names are built at
	/// runtime as "GetSymbol" plus the symbol index plus one.
	/// </summary>
	private static string[] quests = {
		"GetSymbol4",
		"GetRing",
		"OpenDoor",
		"GetRaiser",
		"OpenElevatorCover",
		"GetSymbol6",
		"GetSymbol3",
		"LowerChest",
		"GetSymbol1",
		"SolveFirstHand",
		"SolveSecondHand",
		"SolveThirdHand",
		"GetSymbol5",
		"SolveRotations",
		"GetSymbol2",
		"GetChestKey",
		"GetKey",
		"UseKey"
	};
	/// <summary>
	/// Values are Items enum values, not symbol numbers: slot 1 needs Symbol4 and slot 4 needs
	/// Symbol1.
	/// </summary>
	private static int[] correctSlots = { (int)Items.Symbol4, (int)Items.Symbol5, (int)Items.Symbol6, (int)Items.Symbol1, (int)Items.Symbol2, (int)Items.Symbol3};
	/// <summary>
	/// Index 0 to 5 holds Symbol1 to Symbol6, in step with slots, so a filledSlots value minus
	/// Symbol1 gives an index into this array.
	/// </summary>
	private static Element[] symbols;
	private static Element[] slots;
	private static Element[] spinners;
	/// <summary>
	/// For each slot, holds the Items value of the symbol placed there, or -1 when the slot is
	/// empty. Every Items value is 0 or more, so an empty slot never matches correctSlots.
	/// </summary>
	private static int[] filledSlots;
	/// <summary>
	/// leverHotspots serves liftActivator, handHotspots serves the three hands, spinnerHotspots
	/// serves all seven spinners, and handleHotspots serves elevatorLever. Update snaps each part
	/// toward the hotspot that pickHotspot chooses from its array.
	/// </summary>
	private static Hotspot[] leverHotspots;
	private static Hotspot[] handHotspots;
	private static Hotspot[] spinnerHotspots;
	private static Hotspot[] handleHotspots;
	/// <summary>
	/// These flags make each quest fire only once, even though the conditions behind them are
	/// checked on every tap or frame.
	/// </summary>
	private static bool[] solvedGetSymbols;
	private static bool solvedGetRaiser;
	private static bool solvedLowerChest;
	private static bool[] solvedHands;
	/// <summary>
	/// Keeps the sand particles to the first time the elevator is stamped upward.
	/// </summary>
	private static bool didParticle;
	private static ParticleSystem pParticlesSand;
	public Level12 () {}


	/// <summary>
	/// Reassigns every static puzzle field, so nothing from an earlier run of the level carries
	/// over into this one.
	/// </summary>
	public static void init() {
		LevelBase12.initLevel();
		
		LevelBase.initItems(typeof(Items),
			new ItemTransformOffset[] {
				//portalKey
				new ItemTransformOffset(-0.0000f, 0.0000f, 0, -24.692f, -342.953f, -163.825f, 25.0000f),
				//bp4
				new ItemTransformOffset(-0.0100f, -0.1500f, 0, -83.3f,   502.2f, 0, 26),
				//ring pickup
				new ItemTransformOffset(-0.0100f, -0.1500f, 0, -83.3f,   502.2f, 0, 26),
				//symbols
				new ItemTransformOffset(0.0100f,  0.0500f, 0, -65.99f, 215, -15.75f, 31),
				new ItemTransformOffset(0.0100f,  0.0500f, 0, -65.99f, 215, -15.75f, 31),
				new ItemTransformOffset(0.0100f,  0.0500f, 0, -65.99f, 215, -15.75f, 31),
				new ItemTransformOffset(0.0100f,  0.0500f, 0, -65.99f, 215, -15.75f, 31),
				new ItemTransformOffset(0.0100f,  0.0500f, 0, -65.99f, 215, -15.75f, 31),
				new ItemTransformOffset(0.0100f,  0.0500f, 0, -65.99f, 215, -15.75f, 31),
				//raiser pickup
				new ItemTransformOffset(0.1198131f,-0.1083392f,-0.1506068f, -7.431f, 204.46f, 43.414f, 1.463934f),
			},
			new Element[]{item_portalKey,item_bp4,item_ringKeyPickup,
				item_symbol1,item_symbol2,item_symbol3,item_symbol4,item_symbol5,item_symbol6,
				item_raiserPickup});
		LevelBase.initQuests(quests,quests);
		
		//initialise game mechanics
		solvedGetSymbols = new bool[6];
		solvedGetRaiser = false;
		solvedLowerChest = false;
		solvedHands = new bool[3]{false,false,false};
		
		// All six slots start empty, so isSequenceCorrect is false until every slot is filled.
		filledSlots = new int[]{ -1, -1, -1, -1, -1, -1};
		symbols = new Element[]{item_symbol1,item_symbol2,item_symbol3,item_symbol4,item_symbol5,item_symbol6};
		slots = new Element[]{slot1,slot2,slot3,slot4,slot5,slot6};
		// These items stay locked until a puzzle frees them: symbol5 by the hands, note1 and the
		// portal key by the chest key, and note3 by the flap.
		item_symbol5.usable = false;
		note1.usable = false;
		note3.usable = false;
		item_portalKey.usable = false;

		handleHotspots = LevelBase.regularHotspots(2);
		leverHotspots = LevelBase.regularHotspots(1);
		handHotspots = new Hotspot[]{
			new Hotspot(0,0.2f),
			new Hotspot(0.3f,0.1f),
			new Hotspot(0.5f,0.1f),
			new Hotspot(0.7f,0.1f),
			new Hotspot(1f,0.2f)
		};
		spinners = new Element[]{
			CameraControls.setElementAxis(upS1,Vector3.forward),
			CameraControls.setElementAxis(upS2,Vector3.forward),
			CameraControls.setElementAxis(upS3,Vector3.forward),
			CameraControls.setElementAxis(upS4,Vector3.forward),
			CameraControls.setElementAxis(upS5,Vector3.forward),
			CameraControls.setElementAxis(upS6,Vector3.forward),
			CameraControls.setElementAxis(upS7,Vector3.forward),
		};
		// The spinners stay locked until the hands puzzle opens puzzleCover.
		foreach(Element e in spinners) {
			e.usable = false;
		}
		spinnerHotspots = LevelBase.regularHotspots(6);
		// Starts the spinners at hotspots 0, 2, 4, 0, 5, 3 and 1. The windmill check in Update
		// wants all seven at hotspot 0, so spinners 0 and 3 already sit in place.
		LevelBase.currentToHotspot(spinners[0],spinnerHotspots[0]);
		LevelBase.currentToHotspot(spinners[1],spinnerHotspots[2]);
		LevelBase.currentToHotspot(spinners[2],spinnerHotspots[4]);
		LevelBase.currentToHotspot(spinners[3],spinnerHotspots[0]);
		LevelBase.currentToHotspot(spinners[4],spinnerHotspots[5]);
		LevelBase.currentToHotspot(spinners[5],spinnerHotspots[3]);
		LevelBase.currentToHotspot(spinners[6],spinnerHotspots[1]);
		//initialise animation
		ringScrew.visible = false;
		raiserLeft.visible = false;
		raiserTop.visible = false;
		placedKey.visible = false;
		// Symbol1 and the chest key become usable only later: Update frees symbol1 once the chest
		// drops below 0.5, and a correct symbol sequence frees bp4.
		item_symbol1.usable = false;
		item_bp4.usable = false;
		rotator.usable = false;
		//initialise cameras
		camInside .cameraType = CameraType.LookX200;
		camMain.cameraType = CameraType.LookYP40;
		CameraControls.setElementAxis(rotator,Vector3.forward);
		//initialise movement
		elevatorLever.dragPriority = true;
		// The lever starts at 0.5, inside the 0.4 to 0.6 band where Update leaves the elevator
		// unstamped.
		elevatorLever.commited = elevatorLever.current = 0.5f;
		//initialise other misc
		portalParticles = (GameObject) Instantiate(Resources.Load("PortalParticles"));
		portalParticles.transform.SetParent(portalEnergy.gameObject.transform, false);
		portalParticles.SetActive(false);
		chestKeyPlaced.visible = false;
		portalEnergy.visible = false;
		portal.usable = false;
		//assign all sound effects
		chestKeyPlaced	.soundActivate	= new Sound(AudioLib.gateStoneInsert,	false,		50f,70f,1f);
		portal			.soundLoop		= new Sound(AudioLib.portalAmbience,	true,		50f,70f,1f);
		portalEnergy	.soundActivate	= new Sound(AudioLib.portalOpen,		false,		50f,70f,1f);
		p1				.soundSlide		= new Sound(AudioLib.stoneCaseSlide,	true,		50f,70f,0.6f);
		foreach(Element e in item_symbolList) {
			e.soundActivate = new Sound(AudioLib.stoneClick,				false,		50f,70f,1f);	
		}
		ringScrew		.soundActivate	= new Sound(AudioLib.stoneScrew,		false,		50f,70f,1f);
		frontDoor		.soundSlide		= new Sound(AudioLib.hugeStoneSlide,	true,		50f,70f,1f);
		leftRaiserP		.soundSlide		= new Sound(AudioLib.stoneCaseSlide,	true,		50f,70f,0.6f);
		raiserLeft		.soundActivate	= new Sound(AudioLib.putMetalPart,							0.6f);
		liftActivator	.soundSlide		= new Sound(AudioLib.stoneSlide,		true,		50f,70f,1f);
		elevatorCover	.soundSlide		= new Sound(AudioLib.stoneCaseSlide,	true,		50f,70f,0.7f);
		elevator		.soundSlide		= new Sound(AudioLib.hugeStoneSlide,	true,		500f,500f,1f);
		topP			.soundSlide		= new Sound(AudioLib.stoneCaseSlide,	true,		50f,70f,0.5f);
		foreach(Element e in handList) {
			e.soundSlide= new Sound(AudioLib.stoneSlide,		true,		50f,70f,1f);
		}
		puzzleCover		.soundSlide		= new Sound(AudioLib.stoneCaseSlide,	true,		50f,70f,1f);
		foreach(Element e in upSList) {
			e.soundSlide = new Sound(AudioLib.stoneSlide,		true,		5f,20f,1f);
		}
		chest			.soundSlide		= new Sound(AudioLib.hugeStoneSlide,	true,		20f,45f,1f);
		raiserTop		.soundActivate	= new Sound(AudioLib.putMetalPart,							0.5f);
		topHolder		.soundSlide		= new Sound(AudioLib.stoneCaseSlide,	true,		50f,70f,1f);
		puller			.soundSlide		= new Sound(AudioLib.stoneCaseSlide,	true,		50f,70f,1f);
		placedKey.soundActivate = new Sound(AudioLib.stoneScrew,				false,		50f,70f,1f);
		chestLid		.soundSlide		= new Sound(AudioLib.stoneCaseSlide,	true,		50f,70f,0.6f);
		rock			.soundCustom	= new Sound(AudioLib.stonePillarDrop,						0.7f);
		// The rock's custom sound is played directly through AudioPlayer.play when the left raiser
		// is taken back, so it gets a 3D source on the rock here.
		AudioPlayer.create3DSource(rock.soundCustom,rock.gameObject);
		elevatorLever	.soundSlide		= new Sound(AudioLib.lever,				true,		50f,70f,1f);
		topLever		.soundSlide		= new Sound(AudioLib.lever,				true,		50f,70f,0.6f);
		raiserTop		.soundSlide		= new Sound(AudioLib.metalPartSlide,	true,		10f,40f,0.7f);
		raiserLeft		.soundSlide		= new Sound(AudioLib.metalPartSlide,	true,		50f,70f,0.5f);
		rotator			.soundSlide		= new Sound(AudioLib.windmillWhoosh,	true,		10f,300f,1f);
		note2Rock		.soundSlide		= new Sound(AudioLib.stoneSlide,		true,		50f,70f,1f);
		flap			.soundSlide		= new Sound(AudioLib.stoneCaseSlide,	true,		50f,70f,0.6f);
		// GameObject.Find returns null if no object has this name, and GetComponent would then
		// throw.
		pParticlesSand = GameObject.Find("PParticlesSand").GetComponent<ParticleSystem>();
		pParticlesSand.Stop();
		didParticle = false;
		//assign movement sounds
		LevelBase.initMovementSounds(new CameraPairSound[]{
			new CameraPairSound(null,camMain,				new Sound(AudioLib.sandStoneWalk,true,		50,70,1f)),
			new CameraPairSound(camMain,camGroundPuzzle,	new Sound(AudioLib.sandStoneRun ,true,		50,70,1f)),
			new CameraPairSound(camMain,camBlockPuzzle, 	new Sound(AudioLib.sandStoneRun ,true,		50,70,1f)),
			new CameraPairSound(camMain,camFrontDoor,		new Sound(AudioLib.stoneRun ,true,			50,70,1f)),
			new CameraPairSound(camFrontDoor,camInside, 	new Sound(AudioLib.stoneWalk ,true,			50,70,1f)),
			new CameraPairSound(camInside,camLeftMachine,	new Sound(AudioLib.stoneWalk ,true,			50,70,1f)),
			new CameraPairSound(camInside,camHand1,			new Sound(AudioLib.stoneWalk ,true,			50,70,1f)),
			new CameraPairSound(camInside,camHand2,			new Sound(AudioLib.stoneWalk ,true,			50,70,1f)),
			new CameraPairSound(camInside,camHand3,			new Sound(AudioLib.stoneWalk ,true,			50,70,1f)),
			new CameraPairSound(camInside,camTopLeft,		new Sound(AudioLib.stoneWalk ,true,			50,70,1f)),
			new CameraPairSound(camInside,camTopChest,		new Sound(AudioLib.stoneWalk ,true,			50,70,1f)),
			new CameraPairSound(camInside,camPortalTop,		new Sound(AudioLib.stoneRun ,true,			50,70,1f))
		});
		CameraControls.pushCamera(camMain,null,1f);
	}

	//true if the symbols are placed in the correct order
	private static bool isSequenceCorrect() {
		bool sequenceCorrect = true;
		for(int i = 0; i < filledSlots.Length; i++) {
			sequenceCorrect = (sequenceCorrect && correctSlots[i] == filledSlots[i]);
		}
		return sequenceCorrect;
	}
	
	/// <summary>
	/// Each event type has its own block. Several checks inside one block can fire in the same
	/// call, and later checks read the states that earlier ones changed.
	/// </summary>
	public static void processEvent(InteractionEventType type) {
		
		//movement/dragging
		//move the item with the "finger"
		//limit their range
		//set the corresponding state
		//(constantly poll state to move other elements with this one)
		if(type == InteractionEventType.Drag || type == InteractionEventType.DragEnd) {
			// A drag moves the element by the drag difference, and the drag end commits it where
			// the drag left it.
			bool commit = (type == InteractionEventType.DragEnd);
			// The elevator lever can be dragged only once liftActivator is almost fully pulled
			// out.
			if(elevatorLever.focused && (liftActivator.current > 0.9f)) {
				LevelBase.stateOffset(elevatorLever		,CameraControls.difference.y * 1f,commit);
			}
			if(p1.focused) {
				// p4 moves only by the negative part of the value stateOffset returns, scaled by
				// 0.225 (0.3 times 0.75). A return of -0.4 moves p4 by 0.09, and a return of zero
				// or more moves it by 0. p4 is always committed, and the ring can be picked up
				// only once p4 passes 0.5.
				float progress = LevelBase.stateOffset(p1	,-CameraControls.difference.y * 0.95f,commit);
				LevelBase.stateOffset(p4	,Mathf.Abs(Mathf.Max(0,-progress)) * 0.3f * 0.75f,true);
			}
			if(liftActivator.focused) {
				// liftActivator stays stuck until the rock is above 0.7. The rock is raised
				// through leftRaiserP, and only while the left raiser is placed.
				if(rock.current > 0.7f) {
					LevelBase.stateOffset(liftActivator	,-CameraControls.difference.x *0.5f,commit);
				}
			}
			if(hand1.focused) {
				LevelBase.stateOffset(hand1	,-CameraControls.difference.x *0.5f,commit);
			}
			if(hand2.focused) {
				LevelBase.stateOffset(hand2	,-CameraControls.difference.x *0.5f,commit);
			}
			if(hand3.focused) {
				LevelBase.stateOffset(hand3	,-CameraControls.difference.x *0.5f,commit);
			}
			if(leftRaiserP.focused) {
				// The rock rises only while the left raiser is placed, by the negative part of the
				// returned progress times 0.1125. A return of -0.2 raises it by 0.0225.
				float progress = LevelBase.stateOffset(leftRaiserP	,-CameraControls.difference.y * 0.95f,commit);
				if(raiserLeft.visible) {
					LevelBase.stateOffset(rock	,Mathf.Abs(Mathf.Max(0,-progress)) * 0.15f * 0.75f,true);
				}
			}
			if(topP.focused) {
				// The raised top raiser follows topP with the same 0.1125 factor. Update later
				// pulls it back down unless topHolder holds it.
				float progress = LevelBase.stateOffset(topP		,-CameraControls.difference.y * 0.95f,commit);
				if(raiserTop.visible) {
					LevelBase.stateOffset(raiserTop,Mathf.Abs(Mathf.Max(0,-progress)) * 0.15f * 0.75f,true);
				}
			}
			if(leftRaiserP.focused && raiserLeft.visible) {
				float progress = LevelBase.stateOffset(leftRaiserP	,-CameraControls.difference.y * 0.95f,commit);
				LevelBase.stateOffset(rock	,Mathf.Abs(Mathf.Max(0,-progress)) * 0.15f * 0.75f,true);
			}
			for(int i = 0; i < spinners.Length; i++) {
				if(spinners[i].focused) {
					// The drag is read along a diagonal. A drag of +1 on x and +1 on y adds -0.4 +
					// 0.4, so the spinner does not move.
					LevelBase.stateOffset(spinners[i],-CameraControls.difference.x*0.4f + CameraControls.difference.y*0.4f,commit);
				}
			}
			if(topLever.focused) {
				LevelBase.stateOffset(topLever	,CameraControls.difference.y *0.5f,commit);
				// topHolder advances by the lever's current value times the frame time. It moves
				// only when the top raiser is above 0.74 or the lever is nearly back at rest.
				if(raiserTop.current > 0.74f || topLever.current < 0.1f) {
					LevelBase.stateOffset(topHolder	,topLever.current * Time.deltaTime,true);
				}
			}
		}
		
		//interaction
		if(type == InteractionEventType.Up) {
			if(note2Rock.focused) {
				LevelBase.stampNow(note2Rock,1f,0f,false);
			}
			if(groundPuzzleZoom.focused)
				CameraControls.pushCamera(camGroundPuzzle,null,1f);
			// The inside view opens only after frontDoor has been stamped, which happens when the
			// ring is used on the screw.
			if(insideZoom.focused && LevelBase.wasStamped(frontDoor))
				CameraControls.pushCamera(camInside,null,1f);		
			if(frontDoorZoom.focused)
				CameraControls.pushCamera(camFrontDoor,null,1f);
			if(blockPuzzleZoom.focused)
				CameraControls.pushCamera(camBlockPuzzle,null,1f);
			if(leftMachineZoom.focused)
				CameraControls.pushCamera(camLeftMachine,null,1f);
			// The upper views need the elevator fully up and no longer animating.
			if(topChestZoom.focused && elevator.current >= 1f && !LevelBase.isAnimating(elevator)) {
				CameraControls.pushCamera(camTopChest,null,1f);
			}
			if(topLeftZoom.focused && elevator.current >= 1f && !LevelBase.isAnimating(elevator)) {
				CameraControls.pushCamera(camTopLeft,null,1f);
			}
			if(climbPortal.focused && elevator.current >= 1f && !LevelBase.isAnimating(elevator)) {
				CameraControls.pushCamera(camPortalTop,null,1f);
			}
			if(portal.focused) {
				CameraControls.finishLevel(camThroughPortal);
				// The portal loop is muted as the level finishes.
				portal.soundLoop.source.mute = true;
			}
			// The portal opens only when stampNow on chestKeyPlaced reports success. That call
			// both animates the key into place and gates this block.
			if(LevelBase.usingItem((int)Items.Key) &&portalPlacement.hit && LevelBase.stampNow(chestKeyPlaced,2f,0f,false)) {
				portal.usable = true;
				portalPlacement.usable = false;
				CameraControls.removeUsedItem();
				chestKeyPlaced.visible = true;
				portalEnergy.visible = true;
				if(portalParticles) {
					portalParticles.SetActive(true);
				}
				LevelBase.solveQuest("UseKey");
			}
		
			if(item_bp4.focused) {
				// Taking the chest key pickup gives the player the ChestKey item.
				CameraControls.takeItem(item_bp4,(int)Items.ChestKey,true);
			}
			// Finds which symbol item is in use, if any, before the slot loop runs. It stays -1
			// when no symbol is held.
			int itemStuck = -1;
			for(int i = 0; i < 6; i++) {
				if(LevelBase.usingItem((int)Items.Symbol1 + i)) {
					itemStuck = (int)Items.Symbol1 + i;
				}
			}
			//try to take symbols, remove from displayed slots, place symbols
			for(int i = 0; i < 6; i++) {
				// Picking up a symbol clears every slot that held it, so the same symbol is not
				// shown in a slot and carried at once.
				if(symbols[i].focused) {
					int itemIndex = (int)Items.Symbol1 + i;
					CameraControls.takeItem(symbols[i],itemIndex,true);
					for(int j = 0; j < 6; j++) {
						if(filledSlots[j] == itemIndex)
							filledSlots[j] = -1;
					}
					if(!solvedGetSymbols[i]) {
						solvedGetSymbols[i] = true;
						LevelBase.solveQuest("GetSymbol" + (i+1));
					}
					// Taking Symbol3 also disables symbolFw.
					if(item_symbol3 == symbols[i]) {
						symbolFw.usable = false;
					}
				}
				//place
				if(slots[i].hit && itemStuck != -1 && filledSlots[i] == -1) {
					//place item
					filledSlots[i] = itemStuck;
					CameraControls.removeUsedItem();
					// The chest key is released only when the sequence is correct and stampNow on
					// puller succeeds.
					if(isSequenceCorrect() && LevelBase.stampNow(puller,1f,0f,false)) {
						item_bp4.usable = true;
						LevelBase.solveQuest("GetChestKey");
					}
				}
				//update slots
				if(filledSlots[i] != -1) {
					// Maps the stored item value back to a symbol: 6 minus Symbol1 (3) gives index
					// 3, which is item_symbol4. The symbol is moved onto the slot's transform, and
					// the slot is disabled while it is filled.
					Element e = symbols[filledSlots[i] - (int)Items.Symbol1];
					e.gameObject.transform.position = slots[i].gameObject.transform.position;
					e.gameObject.transform.rotation = slots[i].gameObject.transform.rotation;
					e.visible = true;
					slots[i].usable = false;
				} else {
					slots[i].usable = true;
				}
			}
			//ring
			if(item_ringKeyPickup.focused && p4.current > 0.5f) {
				CameraControls.takeItem(item_ringKeyPickup,(int)Items.Ring,true);
				LevelBase.solveQuest("GetRing");
			}
			//raiser pickup
			if(item_raiserPickup.focused) {
				CameraControls.takeItem(item_raiserPickup,(int)Items.Raiser,true);
				if(!solvedGetRaiser) {
					solvedGetRaiser = true;
					LevelBase.solveQuest("GetRaiser");
				}
			}
			if(item_portalKey.focused) {
				CameraControls.takeItem(item_portalKey,(int)Items.Key,true);
				LevelBase.solveQuest("GetKey");
			}
			// The chest key works only when the chest has been lowered below 0.4. Its success
			// frees note1 and the portal key.
			if(LevelBase.usingItem((int)Items.ChestKey) && 
				slot.hit && 
				chest.current  < 0.4f && 
				LevelBase.stampNow(chestLid,1f,0f,false)) {
				LevelBase.stampNow(item_portalKey,1f,0f,false);
				note1.usable = true;
				item_portalKey.usable = true;
				CameraControls.removeUsedItem();
				placedKey.visible = true;
			}
			//use item 
			if(LevelBase.usingItem((int)Items.Raiser) && placeRaiser.hit) {
				raiserLeft.visible = true;
				placeRaiser.usable = false;
				CameraControls.removeUsedItem();
			}
			if(LevelBase.usingItem((int)Items.Raiser) && placeRaiserTop.hit) {
				raiserTop.visible = true;
				placeRaiserTop.usable = false;
				CameraControls.removeUsedItem();
			}
			// Taking back the left raiser reopens its placement spot. If the rock was raised, the
			// drop sound plays, and Update then sinks the rock because raiserLeft is hidden.
			if(raiserLeft.focused) {
				CameraControls.takeItem(raiserLeft,(int)Items.Raiser,true);
				placeRaiser.usable = true;
				if(rock.current > 0f)
					AudioPlayer.play(rock.soundCustom);
			}
			// Using the ring on the screw opens the front door.
			if(LevelBase.usingItem((int)Items.Ring) && screw.hit) {
				ringScrew.visible = true;
				CameraControls.removeUsedItem();
				LevelBase.stampNow(frontDoor,1f,0f,false);
				LevelBase.solveQuest("OpenDoor");
			}
			// The hand views are reachable only until the elevator has been stamped.
			if(hand1Zoom.focused && !LevelBase.wasStamped(elevator)) {
				CameraControls.pushCamera(camHand1,null,1f);
			}
			if(hand2Zoom.focused && !LevelBase.wasStamped(elevator)) {
				CameraControls.pushCamera(camHand2,null,1f);
			}
			if(hand3Zoom.focused && !LevelBase.wasStamped(elevator)) {
				CameraControls.pushCamera(camHand3,null,1f);
			}
		}
		
		//updating (constant updating)
		if(type == InteractionEventType.Update) {
			// When released, the lever drifts toward its chosen handle hotspot at half the frame
			// time.
			if(!elevatorLever.focused) {
				LevelBase.moveTowardsHotspot(elevatorLever	,LevelBase.pickHotspot(elevatorLever	,handleHotspots),Time.deltaTime * 0.5f);
			}
			// Lever bands: below 0.4 the elevator is stamped upward at 0.1, from 0.4 to 0.6 it is
			// unstamped, and from 0.6 up it is stamped downward at -0.1. The camera stack is
			// limited from the elevator view until the elevator is back at 0 and at rest.
			if(elevatorLever.current < 0.4f) {
				if(LevelBase.stampNow(elevator,0.1f,0f,false)) {
					CameraControls.limitCameraStackFromHere();
					if(!didParticle) {
						didParticle = true;
						pParticlesSand.Play();
					}
				}
			} else if (elevatorLever.current < 0.6f) {
				LevelBase.unstamp(elevator);
			} else {
				LevelBase.stampNow(elevator,-0.1f,0f,false);
			}
			if(elevator.current <=  0f && !LevelBase.isAnimating(elevator))
				CameraControls.unlockCameraStackLimit();
			// Without the left raiser the rock sinks by 10 per second, so it drops almost at once.
			if(!raiserLeft.visible) {
				LevelBase.stateOffset(rock,-Time.deltaTime * 10f,true);
			}
			// The rotator turns slowly only after the windmill puzzle sets it usable.
			if(rotator.usable) {
				LevelBase.stateOffset(rotator,Time.deltaTime * 0.1f,true);
			}
			LevelBase.moveTowardsHotspot(liftActivator	,LevelBase.pickHotspot(liftActivator	,leverHotspots)	,Time.deltaTime * 2);
			LevelBase.moveTowardsHotspot(hand1			,LevelBase.pickHotspot(hand1			,handHotspots)	,Time.deltaTime * 0.5f);
			LevelBase.moveTowardsHotspot(hand2			,LevelBase.pickHotspot(hand2			,handHotspots)	,Time.deltaTime * 0.5f);
			LevelBase.moveTowardsHotspot(hand3			,LevelBase.pickHotspot(hand3			,handHotspots)	,Time.deltaTime * 0.5f);
			// The hand targets are indices 3, 1 and 4, which are the hotspots at 0.7, 0.3 and 1.
			int hand1Index = LevelBase.pickHotspotIndex(hand1	,handHotspots);
			int hand2Index = LevelBase.pickHotspotIndex(hand2	,handHotspots);
			int hand3Index = LevelBase.pickHotspotIndex(hand3	,handHotspots);
			if(hand1Index == 3 && !solvedHands[0]) {
				solvedHands[0]  = true;
				LevelBase.solveQuest("SolveFirstHand");
			}
			if(hand2Index == 1 && !solvedHands[1]) {
				solvedHands[1] = true;
				LevelBase.solveQuest("SolveSecondHand");
			}
			if(hand3Index == 4 && !solvedHands[2]) {
				solvedHands[2] = true;
				LevelBase.solveQuest("SolveThirdHand");
			}
			//hands puzzle
			if(hand1Index == 3 && hand2Index == 1 && hand3Index == 4 && LevelBase.stampNow(puzzleCover,1f,0f,false)) {
				CameraControls.showActionCamera(camTopLeft,1f,0f);
				item_symbol5.usable = true;
				for(int i = 0; i < spinners.Length; i++) {
					spinners[i].usable = true;
				}
			}
			//opening elevator
			if(liftActivator.commited > 0.9f) {
				liftActivator.usable = false;
				if(LevelBase.stampNow(elevatorCover,1f,0f,false)) {
					CameraControls.showActionCamera(camInside,2f,0f);
					LevelBase.solveQuest("OpenElevatorCover");
				}
			}
			//left raiser hookup
			LevelBase.stateSet(raiserLeft,rock.current,true);
			//chest/pillar movement
			if(LevelBase.wasStamped(topHolder)) {
				if(!topP.focused) {
					LevelBase.stateOffset(raiserTop,-Time.deltaTime * 0.1f,true);
				}
				LevelBase.boundsSet(chest,0f,1f);
				LevelBase.stateSet(chest,raiserTop.current,true);
			} else {
				if(!topP.focused && raiserTop.current > 0.74f) {
					LevelBase.stateOffset(raiserTop,-Time.deltaTime * 0.1f,true);
				}
				LevelBase.boundsSet(chest,0.74f,1f);
				if(raiserTop.current > 0.74f) {
					LevelBase.stateSet(chest,raiserTop.current,true);
				} else {
					LevelBase.stateOffset(chest,-Time.deltaTime,true);
				}
			}
			// Symbol1 is reachable below 0.5, which needs topHolder stamped, because otherwise the
			// chest is bounded at 0.74.
			item_symbol1.usable = chest.current < 0.5f;
			if(chest.current < 0.6f && !solvedLowerChest) {
				solvedLowerChest = true;
				LevelBase.solveQuest("LowerChest");
			}
			//top lever
			if(!topLever.focused) {
				// When released, the top lever springs back at 1 per second. A topHolder past 0.5
				// gets stamped fully in.
				LevelBase.stateOffset(topLever	,-Time.deltaTime,true);
				if(topHolder.current > 0.5f) {
					LevelBase.stampNow(topHolder,1f,0f,false);
				}
			}
			//rotator
			for(int i = 0; i < spinners.Length; i++) {
				if(!spinners[i].focused) {
					LevelBase.moveTowardsHotspot(spinners[i],LevelBase.pickHotspot(spinners[i],spinnerHotspots),Time.deltaTime * 0.2f);
				}
			}
			//windmill puzzle
			if(LevelBase.wasStamped(puzzleCover)
				&& LevelBase.selectedHotspot(spinners[0],spinnerHotspots) == 0
				&& LevelBase.selectedHotspot(spinners[1],spinnerHotspots) == 0
				&& LevelBase.selectedHotspot(spinners[2],spinnerHotspots) == 0
				&& LevelBase.selectedHotspot(spinners[3],spinnerHotspots) == 0
				&& LevelBase.selectedHotspot(spinners[4],spinnerHotspots) == 0
				&& LevelBase.selectedHotspot(spinners[5],spinnerHotspots) == 0
				&& LevelBase.selectedHotspot(spinners[6],spinnerHotspots) == 0
				&& !rotator.usable) {
				rotator.usable = true;
				CameraControls.showActionCamera(camShowRotation,4f,0);
				LevelBase.solveQuest("SolveRotations");
			}
			//flap
			if(p1.current == 1f && leftRaiserP.current == 1f && topP.current == 1f && !LevelBase.wasStamped(flap)) {
				LevelBase.stampNow(flap,1f,0.5f,false);
				CameraControls.showActionCamera(camActionFlap,2f,0.25f);
				note3.usable = true;
			}
		}
	}
}
