using UnityEngine;
using System;
using System.Linq;

//All items that can be acquired for this level
public class Level5 : LevelBase5
{
	/// <summary>
	/// The order matters. The first five values are cast from item_bpList indexes, and Key is used
	/// for the chest key. The item element array below follows this same order.
	/// </summary>
	private enum Items { bp1, bp2, bp3, bp4, bp5, Key };

	//Hotspots for generic objects
	static Hotspot[] hotspots2;

	//Conditions for increasingly bigger doors
	static int[] correctMaskFrontDoor;
	static int[] correctMaskFrontBridge;
	static int[] correctMaskSecret1;
	static int[] correctMaskSecret2;

	//Keep track of placed blueprints
	static Element[] placedWeightsMeshes;
	static int[] weightsCorrectMaskBridge;
	static int[] weightsCorrectMaskKey;

	//Sequential buttons
	static bool[] bsClicked;

	//Hotspots for rotating right bridge pillar
	static Hotspot[] pillarHotspots;
	/// <summary>
	/// Entries are null while no pillar is turning.
	/// </summary>
	static Hotspot[] pillarNextHotspots;

	//Particle system for the sand
	static ParticleSystem pParticlesSand;

	//Names for quests in this level
	private static string[] quests = {	"OpenBridge", //Level5.quests[0]
										"OpenDoor", //Level5.quests[1]
										"GetScrewHallway", //Level5.quests[2]
										"GetScrewWater", //Level5.quests[3]
										"GetScrewDevice", //Level5.quests[4]
										"GetScrewTop", //Level5.quests[5]
										"PressKey1", //Level5.quests[6]
										"PressKey2", //Level5.quests[7]
										"PressKey3", //Level5.quests[8]
										"PressKey4", //Level5.quests[9]
										"SolveSlider", //Level5.quests[10]
										"GetScrew5", //Level5.quests[11]
										"ComboBridge", //Level5.quests[12]
										"ComboKey", //Level5.quests[13]
										"PlaceKey"}; //Level5.quests[14]

	//Call once per level, it prepares all necessary data
	public static new void init()
	{
		//Initialize standard things
		initLevel();

		//Create objects that can be picked up
		initItems(
			typeof(Items), //Make a list of values from this enum
			new ItemTransformOffset[]{
				new ItemTransformOffset(-0.01f, -0.15f, 0, -83.3f, 502.2f, 0, 26),
				new ItemTransformOffset(-0.01f, -0.15f, 0, -83.3f, 502.2f, 0, 26),
				new ItemTransformOffset(-0.01f, -0.15f, 0, -83.3f, 502.2f, 0, 26),
				new ItemTransformOffset(-0.01f, -0.15f, 0, -83.3f, 502.2f, 0, 26),
				new ItemTransformOffset(-0.01f, -0.15f, 0, -83.3f, 502.2f, 0, 26),
				new ItemTransformOffset(0, 0, 0, 165.1f, 127.2f, 42.8f, 25)}, //How the camera is offset when the item is selected
			new Element[]{ //Elements that are 1:1 with enum
				item_bp1,
				item_bp2,
				item_bp3,
				item_bp4,
				item_bp5,
				item_chestKeyPickup });

		//Prepare quest notifications
		initQuests(quests, new string[]{
			"OpenBridge",
			"OpenDoor",
			"GetScrewHallway",
			"GetScrewWater",
			"GetScrewDevice",
			"GetScrewTop",
			"PressKey1",
			"PressKey2",
			"PressKey3",
			"PressKey4",
			"SolveSlider",
			"GetScrew5",
			"ComboBridge",
			"ComboKey",
			"PlaceKey" });

		//Setup frontBridge machine condition masks
		correctMaskFrontDoor = new int[]{ //Some default
			0,
			1,
			1,
			1,
			0,
			0,
			1,
			0,
			1,
			1,
			0,
			1,
			0,
			2,
			1,
			1,
			1,
			2,
			2,
			1,
			1,
			0,
			2,
			0,
			1 };
		// Value 2 leaves a block free, so blocks marked 2 here can be in any position when the
		// bridge opens.
		correctMaskFrontBridge = new int[]{ //Some default
			0,
			2,
			2,
			2,
			0,
			0,
			2,
			0,
			2,
			2,
			0,
			2,
			0,
			1,
			1,
			2,
			2,
			1,
			1,
			1,
			2,
			0,
			1,
			0,
			1 };
		// This pattern alternates 1,0 starting with 1 at index 0. correctMaskSecret2 holds the
		// opposite pattern.
		correctMaskSecret1 = new int[]{ //Some default
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1 };
		correctMaskSecret2 = new int[]{ //Some default
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0 };

		//Blueprints for the bridge machine
		placedWeightsMeshes = new Element[12];
		// These are slot indexes into bpPlacementList and placedWeightsMeshes, which have 12
		// entries. Slots left out of the list must stay empty.
		weightsCorrectMaskBridge = new int[]{ //Slots that must hold a blueprint to raise the bridge
			0, 3, 5, 6, 8 };
		weightsCorrectMaskKey = new int[]{ //Slots that must hold a blueprint to open the key cover
			0, 1, 2, 7, 10  };

		//Take pillarHotspots
		pillarHotspots = regularHotspots(4);
		// Each entry holds the target hotspot of a turning pillar: index 0 for top, 1 for middle
		// and 2 for down. Null means the pillar is idle.
		pillarNextHotspots = new Hotspot[4];

		//Take hotspots2
		hotspots2 = regularHotspots(2);
		// There is one flag per button b1..b4, in press order.
		bsClicked = new bool[]{ false, false, false, false };

		//Move around cameras for difference shots
		camEnter.cameraType = CameraType.LookX100;

		//Disable some camera zooms
		camOutRightSideZoom.usable = camChestZoom.usable = false;

		//Disable interactivity of some buttons
		b2.usable = b3.usable = b4.usable = false;
		// This stays false until the key combination below is solved.
		item_chestKeyPickup.usable = false;

		//Initially not adding a usable item
		note3.usable = false;

		//Collect sliding blocks in machine
		foreach (Element e in gList)
		{
			// Sliding blocks start at material state 1.0.
			e.animateMaterialTo = 1.0f;
		}

		//Initialize the portal particles (from resources)
		portalParticles = (GameObject)Instantiate(Resources.Load("PortalParticles"));
		// Passing false keeps the particles' local offset, so they follow portalEnergy without
		// taking its world position.
		portalParticles.transform.SetParent(portalEnergy.gameObject.transform, false);
		portalParticles.SetActive(false);

		//Hide extra level transition
		chestKey.visible = false;
		portalEnergy.visible = false;
		portal.usable = false;
		note2.usable = false;

		//Add some misc sounds or loops
		chestKey.soundActivate = new Sound(AudioLib.gateStoneInsert, false, 50, 70, 1);
		portal.soundLoop = new Sound(AudioLib.portalAmbience, true, 50, 70, 1);
		portalEnergy.soundActivate = new Sound(AudioLib.portalOpen, false, 50, 70, 1);

		//Add sounds to misc clicks
		foreach (Element e in gList)
		{
			e.soundActivate = new Sound(AudioLib.stoneClick, false, 50, 70, 1);
		}
		doorRight.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50, 70, 1);
		bridgeOutside.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50, 70, 1);
		foreach (Element e in bList)
		{
			e.soundSlide = new Sound(AudioLib.stoneSlide, true, 50, 70, 0.6f);
		}
		rotatingPillar.soundActivate = new Sound(AudioLib.stoneBlockWater, false, 70, 130, 1);
		leverOne.soundSlide = new Sound(AudioLib.lever, true, 50, 70, 0.6f);
		leverTwo.soundSlide = new Sound(AudioLib.lever, true, 50, 70, 0.6f);
		leverThree.soundSlide = new Sound(AudioLib.lever, true, 50, 70, 0.6f);
		rightBridge_DoorR.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50, 70, 1);
		leverFive.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, 1);
		foreach (Element e in item_bpList)
		{
			e.soundActivate = new Sound(AudioLib.stoneScrew, false, 50, 70, 1);
		}

		upBridge.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50, 120, 1);
		keyCoverLid.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50, 70, 1);

		note2coverLid.soundSlide = new Sound(AudioLib.stoneSlide, true, 50, 70, 1);
		note2Lever.soundSlide = new Sound(AudioLib.stoneSlide, true, 50, 70, 1);
		flap.soundSlide = new Sound(AudioLib.stoneCaseSlide, 0.5f);

		//Add movement sounds
		initMovementSounds(new CameraPairSound[]{
			new CameraPairSound(null, camMain, new Sound(AudioLib.sandStoneWalk, true, 50, 70, 1)),
			new CameraPairSound(camMain, camMachine3, new Sound(AudioLib.sandStoneRun, true, 50, 70, 1)),
			new CameraPairSound(camMain, camBridge, new Sound(AudioLib.sandStoneWalk, true, 50, 70, 1)),
			new CameraPairSound(camBridge, camEnter, new Sound(AudioLib.stoneRun, true, 50, 70, 1)),
			new CameraPairSound(camEnter, camPottery, new Sound(AudioLib.stoneWalk, true, 50, 70, 1)),
			new CameraPairSound(camEnter, camStairs, new Sound(AudioLib.stoneRun, true, 50, 70, 1)),
			new CameraPairSound(camStairs, camLeftTunnel, new Sound(AudioLib.stoneWalk, true, 50, 70, 1)),
			new CameraPairSound(camLeftTunnel, camLeftOut, new Sound(AudioLib.stoneRun, true, 50, 70, 1)),
			new CameraPairSound(camLeftOut, camLeftOutMachine, new Sound(AudioLib.stoneWalk, true, 50, 70, 1)),
			new CameraPairSound(camEnter, camTable, new Sound(AudioLib.stoneRun, true, 50, 70, 1)),
			new CameraPairSound(camEnter, camRightSide, new Sound(AudioLib.stoneRun, true, 50, 70, 1)),
			new CameraPairSound(camRightSide, camUp, new Sound(AudioLib.stoneRun, true, 50, 70, 1)),
			new CameraPairSound(camRightSide, camB4, new Sound(AudioLib.stoneWalk, true, 50, 70, 1)),
			new CameraPairSound(camUp, camTop, new Sound(AudioLib.stoneRun, true, 50, 70, 1)),
			new CameraPairSound(camRightSide, camOutRightSide, new Sound(AudioLib.stoneRun, true, 50, 70, 1)),
			new CameraPairSound(camTop, camChest, new Sound(AudioLib.stoneRun, true, 50, 70, 1)) });

		// Find returns the object by name, so this line needs an object named PParticlesSand in
		// the scene. The sand stays still until the bridge emerges.
		pParticlesSand = GameObject.Find("PParticlesSand").GetComponent<ParticleSystem>();
		pParticlesSand.Stop();

		// The starting camera is pushed last, after every element used by processEvent has been
		// set up.
		CameraControls.pushCamera(camMain);
	}

	/// <summary>
	/// This returns the blueprint element for the item in use. It returns null when the item in use
	/// is not a blueprint, including the key.
	/// </summary>
	private static Element getSelectedBp(){
		//See seletected blueprint and get the corresponding element in item blueprint list
		if (usingItem((int)Items.bp1))
		{
			return item_bp1;
		}

		else if (usingItem((int)Items.bp2))
		{
			return item_bp2;
		}

		else if (usingItem((int)Items.bp3))
		{
			return item_bp3;
		}

		else if (usingItem((int)Items.bp4))
		{
			return item_bp4;
		}

		else if (usingItem((int)Items.bp5))
		{
			return item_bp5;
		}

		return null;
	}

	/// <summary>
	/// Values off the quarter steps fall back to pickHotspot.
	/// </summary>
	private static Hotspot getNextPillarHotspot(Element pillar)
	{
		//Always get some predefined hotspot for first value
		float current = pillar.current;
		// Each quarter position maps to the hotspot one step further on. For example, a pillar at
		// 0.25 heads for pillarHotspots[2].
		if (current == 0)
		{
			return pillarHotspots[1];
		}
		else if (current == 0.25f)
		{
			return pillarHotspots[2];
		}
		else if (current == 0.5f)
		{
			return pillarHotspots[3];
		}
		else if (current == 0.75f)
		{
			return pillarHotspots[4];
		}
		return pickHotspot(pillar, pillarHotspots);
	}

	//Called when selecting some level object
	public static void processEvent(InteractionEventType type)
	{
		//Dragging a lever moves it up/down
		if (type == InteractionEventType.Drag || type == InteractionEventType.DragEnd)
		{
			//Start dragging limiting thing
			bool stopDrag = type == InteractionEventType.DragEnd;

			//Handle lever behaviour
			if (leverFive.focused)
			{
				// The vertical drag is halved, so the lever moves at half the pointer speed.
				stateOffset(leverFive, CameraControls.difference.y * 0.5f, stopDrag);

				//Open bridge
				if (leverFive.commited > 0.45f)
				{
					if (stampNow(leverFive, 1, 0))
					{
						leverFive.usable = false;
					}
				}
			}
		}

		//There is no drop, only up clicks
		else if (type == InteractionEventType.Up)
		{
			//Exit close up controls
			if (machine3Zoom.focused)
			{
				CameraControls.pushCamera(camMachine3);
			}
			if (camEnterZoom.focused)
			{
				// The entrance viewpoint can only be reached from its zoom after both the door
				// lock and the outside bridge have finished.
				if (wasStamped(doorLeftLock) && wasStamped(bridgeOutside))
				{
					CameraControls.pushCamera(camEnter);
				}
			}
			if (camPotteryZoom.focused)
			{
				CameraControls.pushCamera(camPottery);
			}
			if (tableZoom.focused)
			{
				CameraControls.pushCamera(camTable);
			}
			if(camRightSideZoom.focused)
			{
				CameraControls.pushCamera(camRightSide);
			}
			if(camLeftTunnelZoom.focused)
			{
				CameraControls.pushCamera(camLeftTunnel);
			}
			if(camLeftOutZoom.focused)
			{
				CameraControls.pushCamera(camLeftOut);
			}
			if(camStairsZoom.focused)
			{
				CameraControls.pushCamera(camStairs);
			}
			if(camLeftOutMachineZoom.focused)
			{
				CameraControls.pushCamera(camLeftOutMachine);
			}
			if(camChestZoom.focused)
			{
				CameraControls.pushCamera(camChest);
			}
			if(camOutRightSideZoom.focused)
			{
				CameraControls.pushCamera(camOutRightSide);
			}
			if(camUpZoom.focused)
			{
				CameraControls.pushCamera(camUp, camUpViaList);
			}
			if(camTopZoom.focused)
			{
				CameraControls.pushCamera(camTop, camTopVia);
			}
			if(camB4Zoom.focused)
			{
				CameraControls.pushCamera(camB4, null, 0.8f);
			}
			if (bridgeZoom.focused)
			{
				CameraControls.pushCamera(camBridge);
			}

			//Stamp blocks
			foreach (Element e in gList)
			{
				if (e.focused)
				{
					// A block below half is pushed up, and one at or above half is pushed down, so
					// a click always toggles it to the other end.
					float direction = e.current < 0.5f ? 2 : -2;
					stampNow(e, direction, 0);
				}
			}

			//Flip big lever to open note panel
			if (note2Lever.focused)
			{
				if (stampNow(note2Lever, 1, 0))
				{
					stampNow(note2coverLid, 1, 0.95f);
					note2.usable = true;
				}
			}

			//Leave through portal
			if (portal.focused)
			{
				CameraControls.finishLevel(camThroughPortal);
				portal.soundLoop.source.mute = true;
			}

			if (usingItem((int)Items.Key))
			{
				//Place in temple main entrance over pedestal hotspot
				if (placeKey.hit)
				{
					// The key is consumed only when its placement animation starts. Only then do
					// the portal and its effects become usable and visible.
					if (stampNow(chestKey, 2, 0))
					{
						portal.usable = true;
						placeKey.usable = false;
						CameraControls.removeUsedItem();
						chestKey.visible = true;
						portalEnergy.visible = true;
						// The portal particles are guarded in case loading the resource failed to
						// produce an object.
						if (portalParticles)
						{
							portalParticles.SetActive(true);
						}

						solveQuest("PlaceKey");
					}
				}
			}

			//Select and deselect BPs
			for (int i = 0; i < item_bpList.Length; i++)
			{
				if (item_bpList[i].focused)
				{
					// The cast relies on item_bpList following the enum order bp1..bp5. The quest
					// names do not follow index order.
					if (CameraControls.takeItem((Items)i))
					{
						//Solve pickup quests
						if (i == 1)
						{
							solveQuest("GetScrewDevice");
						}
						if (i == 2)
						{
							solveQuest("GetScrewHallway");
							pickupNarrow.usable = false;
						}
						if (i == 3)
						{
							solveQuest("GetScrewWater");
						}
						if (i == 4)
						{
							solveQuest("GetScrewTop");
						}
						if (i == 0)
						{
							solveQuest("GetScrew5");
						}
					}

					//Free the slot this blueprint was placed in
					for (int k = 0; k < placedWeightsMeshes.Length; k++)
					{
						if (placedWeightsMeshes[k] == item_bpList[i])
						{
							bpPlacementList[k].visible = true;
							placedWeightsMeshes[k] = null;
							break;
						}
					}
				}
			}

			//Find if some slot is hit
			for (int i = 0; i < bpPlacementList.Length; i++)
			{
				//Get active selection, if any
				Element selected = getSelectedBp();

				if (bpPlacementList[i].hit == true && selected != null)
				{
					CameraControls.removeUsedItem();

					//Move and rotate this blueprint to the place holders transform
					selected.gameObject.transform.position = bpPlacementList[i].gameObject.transform.position;
					selected.gameObject.transform.rotation = bpPlacementList[i].gameObject.transform.rotation;
					selected.gameObject.transform.localScale = bpPlacementList[i].gameObject.transform.localScale;

					//Make blueprint visible and hide placement
					selected.visible = true;
					selected.usable = true;
					bpPlacementList[i].visible = false;

					//Keep track of which blueprint is in this slot
					placedWeightsMeshes[i] = selected;
				}
			}

			//Pickup final key
			if (item_chestKeyPickup.focused)
			{
				CameraControls.takeItem(Items.Key);
			}

			//Handle push code buttons
			if (b1.focused)
			{
				// Pressing a button hands usability to the next one, so the buttons can only be
				// pressed in the order b1, b2, b3, b4.
				CameraControls.showActionCamera(camActionB2, 2, 1);
				stampNow(b1, 1, 0);
				bsClicked[0] = true;
				b1.usable = false;
				b2.usable = true;
				solveQuest("PressKey1");
			}
			if (b2.focused)
			{
				CameraControls.showActionCamera(camActionB3, 2, 1);
				bsClicked[1] = true;
				b2.usable = false;
				b3.usable = true;
				solveQuest("PressKey2");
			}
			if (b3.focused)
			{
				CameraControls.showActionCamera(camB4, 2, 1);
				bsClicked[2] = true;
				b3.usable = false;
				b4.usable = true;
				solveQuest("PressKey3");
			}
			if (b4.focused)
			{
				b4.usable = false;
				bsClicked[3] = true;
				solveQuest("PressKey4");
			}

			//Controls for rotating bridge last pillar
			if (wasStamped(rotatingPillar) && !wasStamped(rightBridge_DoorL))
			{
				/*
				Each lever turns its pillar towards the next hotspot and
				flips itself. A new turn only starts once the previous one
				has finished.
				*/
				if (leverOne.focused)
				{
					// A null entry means that pillar is not turning. A lever press during a turn
					// is ignored until Update clears the entry.
					if (pillarNextHotspots[0] == null)
					{
						pillarNextHotspots[0] = getNextPillarHotspot(pillarTop);
						// The lever flips to the opposite end, so every press moves it visibly
						// whichever side it rests on.
						stampNow(leverOne, leverOne.current < 0.5f ? 1 : -1, 0);
					}
				}
				if(leverTwo.focused)
				{
					if (pillarNextHotspots[1] == null)
					{
						pillarNextHotspots[1] = getNextPillarHotspot(pillarMiddle);
						stampNow(leverTwo, leverTwo.current < 0.5f ? 1 : -1, 0);
					}
				}
				if(leverThree.focused)
				{
					if (pillarNextHotspots[2] == null)
					{
						pillarNextHotspots[2] = getNextPillarHotspot(pillarDown);
						stampNow(leverThree, leverThree.current < 0.5f ? 1 : -1, 0);
					}
				}
			}

			//Solve blueprint combination for bridge and key
			if (!wasStamped(upBridge))
			{
				bool isTrue = true;
				for (int i = 0; i < placedWeightsMeshes.Length; i++)
				{
					// A slot passes only when it is filled exactly if it is listed in the bridge
					// mask. Filling 0, 3, 5, 6 and 8 with nothing else passes, but filling any
					// extra slot fails.
					isTrue = isTrue && placedWeightsMeshes[i] != null == weightsCorrectMaskBridge.Contains(i);
				}

				if (isTrue)
				{
					camChestZoom.usable = true;
					// The chest zoom becomes usable together with the raised bridge.
					stampNow(upBridge, 0.5f, 0);
					CameraControls.showActionCamera(camActionUpBridge, 2.5f, 0);
					solveQuest("ComboBridge");
				}
			}
			if (!wasStamped(keyCoverLid))
			{
				bool isTrue = true;
				for (int i = 0; i < placedWeightsMeshes.Length; i++)
				{
					// The rule is the same as for the bridge, using slots 0, 1, 2, 7 and 10. Both
					// masks list five slots and only five blueprints exist, so one layout cannot
					// match both masks at once.
					isTrue = isTrue && placedWeightsMeshes[i] != null == weightsCorrectMaskKey.Contains(i);
				}

				if (isTrue)
				{
					//Allow picking up the final key
					item_chestKeyPickup.usable = true;

					//Toggle when correct mask condition is true
					stampNow(keyCoverLid, 1, 0.75f);
					stampNow(keyCoverLid, 1, 0.75f);

					//Move to key area
					CameraControls.showActionCamera(camPottery, 3, 0);
					solveQuest("ComboKey");
				}
			}
		}

		//Every frame
		else if (type == InteractionEventType.Update)
		{
			//Rotating pillar movement
			if (wasStamped(rotatingPillar) && !wasStamped(rightBridge_DoorL))
			{
				//Handle pillar movements
				if(pillarNextHotspots[0]!=null)
				{
					moveTowardsHotspot(pillarTop, pillarNextHotspots[0], Time.deltaTime* 0.5f);
				}

				/*
				Top rotating pillar stops at predefined levels. When it reaches
				one, clear out the next hotspot. After that the lever can be
				used again.
				Same thing happens for all three rotating pillars.
				*/
				if ((pillarTop.current * 100) % 25 == 0)
				{
					if (pillarTop.current == 1)
					{
						pillarTop.current = 0;
					}
					pillarNextHotspots[0] = null;
				}
				if (pillarNextHotspots[1] != null)
				{
					moveTowardsHotspot(pillarMiddle, pillarNextHotspots[1], Time.deltaTime * 0.5f);
				}
				if ((pillarMiddle.current * 100) % 25 == 0)
				{
					if (pillarMiddle.current == 1)
					{
						pillarMiddle.current = 0;
					}
					pillarNextHotspots[1] = null;
				}
				if (pillarNextHotspots[2] != null)
				{
					moveTowardsHotspot(pillarDown, pillarNextHotspots[2], Time.deltaTime * 0.5f);
				}
				if ((pillarDown.current * 100) % 25 == 0)
				{
					if (pillarDown.current == 1)
					{
						pillarDown.current = 0;
					}
					pillarNextHotspots[2] = null;
				}

				//Simultaneus condition for open bridge if statement
				if (pillarTop.current == 0.75f && pillarMiddle.current == 0.5f && pillarDown.current == 0.25f)
				{
					//Red bridge opening thing
					camOutRightSideZoom.usable = true;
					CameraControls.showActionCamera(camActionRightBridge, 2, 0);
					stampNow(rightBridge_DoorL, 1, 0);
					stampNow(rightBridge_DoorR, 1, 0);
					// SolveSlider is reported only when downBridge's stamp returns true, so the
					// quest follows that call, not the doors.
					if (stampNow(downBridge, 1, 0.5f))
					{
						solveQuest("SolveSlider");
					}
				}
			}

			//Push code buttons
			if (!wasStamped(rotatingPillar))
			{
				// Each button slides out only after the one before it was pressed and has reached
				// 0.9. After its own press it moves on to the next hotspot.
				if (bsClicked[0])
				{
					if (b1.current >= 0.9f)
					{
						if (!bsClicked[1])
						{
							moveTowardsHotspot(b2, hotspots2[1], Time.deltaTime * 0.2f);
						}
						else
						{
							moveTowardsHotspot(b2, hotspots2[2], Time.deltaTime * 0.2f);
						}
					}
				}
				if (bsClicked[1])
				{
					if (b2.current >= 0.9f)
					{
						if (!bsClicked[2])
						{
							moveTowardsHotspot(b3, hotspots2[1], Time.deltaTime * 0.2f);
						}
						else
						{
							moveTowardsHotspot(b3, hotspots2[2], Time.deltaTime * 0.2f);
						}
					}
				}
				if (bsClicked[2])
				{
					if (b3.current >= 0.9f)
					{
						if (!bsClicked[3])
						{
							moveTowardsHotspot(b4, hotspots2[1], Time.deltaTime * 0.2f);
						}
						else
						{
							moveTowardsHotspot(b4, hotspots2[2], Time.deltaTime * 0.2f);
							// The rotating pillar starts once the fourth button reaches 0.9. After
							// that this whole block no longer runs, because it depends on the
							// pillar not being stamped.
							if (b4.current >= 0.9f)
							{
								CameraControls.showActionCamera(camActionRotatingPillar, 3f, 0);
								stampNow(rotatingPillar, 0.5f, 0);
								CameraControls.shakeCamera(1f);
							}
						}
					}
				}
			}

			//Access to some rooms
			if (!wasStamped(doorLeft))
			{
				bool isTrue = true;
				for (int i = 0; i < correctMaskFrontDoor.Length; i++)
				{
					// A block index counts only by its mask entry: 1 needs the block above 0.9, 0
					// needs it below 0.1, and 2 accepts any position. Each mask has 25 entries,
					// read against gList by the same index.
					isTrue = isTrue &&
					(correctMaskFrontDoor[i] == 1 && gList[i].current > 0.9f ||
						correctMaskFrontDoor[i] == 0 && gList[i].current < 0.1f ||
						correctMaskFrontDoor[i] == 2
					);
				}

				if (isTrue)
				{
					//Play camera movement that will simultaneously animate the doors
					CameraControls.showActionCamera(camActionDoor, 1.5f, 0);
					stampNow(doorLeft, 1, 0.5f);
					stampNow(doorRight, 1, 0.5f);

					//Animate blue locks that keep the doors open
					stampNow(doorLeftLock, 1, 0.5f);
					// OpenDoor follows the result of the last lock's stamp.
					if (stampNow(doorRightLock, 1, 0.5f))
					{
						//Completed quest when last animation is completed
						solveQuest("OpenDoor");
					}
				}
			}
			// This runs the same kind of check every frame for the outside bridge.
			if (!wasStamped(bridgeOutside))
			{
				bool isTrue = true;
				for (int i = 0; i < correctMaskFrontBridge.Length; i++)
				{
					isTrue = isTrue &&
					(correctMaskFrontBridge[i] == 1 && gList[i].current > 0.9f ||
						correctMaskFrontBridge[i] == 0 && gList[i].current < 0.1f ||
						correctMaskFrontBridge[i] == 2
					);
				}

				if (isTrue)
				{
					//Play camera movement that will animate the bridge emerging from the sand
					CameraControls.showActionCamera(camActionBridge, 1.5f, 0);

					//Small presentation
					if (stampNow(bridgeOutside, 1, 0.5f))
					{
						//Completed quest when last animation is completed
						solveQuest("OpenBridge");
						// Sand particles start with the bridge quest.
						pParticlesSand.Play();
					}
				}
			}

			//Some secret door with conditions
			if (!wasStamped(flap))
			{
				bool isTrue = true;
				for (int i = 0; i < correctMaskSecret1.Length; i++)
				{
					isTrue = isTrue &&
					(correctMaskSecret1[i] == 1 && gList[i].current > 0.9f ||
						correctMaskSecret1[i] == 0 && gList[i].current < 0.1f ||
						correctMaskSecret1[i] == 2
					);
				}
				// The flap accepts either of two alternating patterns. The second pattern is
				// checked only when the first one fails.
				if (!isTrue)
				{
					isTrue = true;
					for (int i = 0; i < correctMaskSecret2.Length; i++)
					{
						isTrue = isTrue &&
						(correctMaskSecret2[i] == 1 && gList[i].current > 0.9f ||
							correctMaskSecret2[i] == 0 && gList[i].current < 0.1f ||
							correctMaskSecret2[i] == 2
						);
					}
				}
				if (isTrue)
				{
					// note3 only becomes usable once the flap's stamp returns true.
					CameraControls.showActionCamera(camPottery, 2, 0.5f);
					if (stampNow(flap, 1, 0.5f))
					{
						note3.usable = true;
					}
				}
			}
		}
	}
}
