/// <summary>
/// Level 9's elements (Level9.cs), registered by initLevel through
/// CameraControls.registerElement; LevelElements.register says how the lists are filled.
/// </summary>
public class LevelBase9 : LevelBase {
	/// <summary>
	/// button and monolith share exactly the same numbers: both run 1 to 12 and 16 to 21, skipping
	/// 13 to 15. monolithstatic14 and monolithRight sit outside that scheme. placedStick holds only
	/// 2, 6, 7, 11, 14, 18 and 19, so none of these runs is contiguous up to its highest number.
	/// </summary>
	public static Element
		boxPuleHintsZoom, boxPuzzleDoor, boxPuzzleZoom, boxPuzzleZoomInside, button1, button10,
		button11, button12, button16, button17, button18, button19, button2, button20, button21,
		button3, button4, button5, button6, button7, button8, button9, cam1stRotationPuzzle,
		cam2ndRotationPuzzle, camActionMonolithBot, camActionMonolithTop, camBoxPuzzle,
		camBoxPuzzleHints, camBoxPuzzleInside, camChest, camDoorWithKey, camFloor2, camFloor3,
		camFloor4, camFloor5, camFloor6, camFloor7, camInner, camLeftMonolith, camMain,
		camMonolithTop, camMonolithTopVia, camRightSideLevelrs, camSecondDoorRotHint, camSteps,
		camThroughPortal, chestKey, chestZoom, doorWithKey, doorWithKeyZoom, firstPuzzleBigRotation,
		firstPuzzleSmallRotation, firstRotationPuzzleZoom, flap, innerZoom, item_chestKeyPickup,
		item_doorKey, item_Sticks, key, keyPlacement1, leftMonolithZoom, leverDown, leverUp,
		lockSecondDoorOne, lockSecondDoorThree, lockSecondDoorTwo, mainDoorLock1, mainDoorLock2,
		mainDoorRightWing, monolith1, monolith10, monolith11, monolith12, monolith16, monolith17,
		monolith18, monolith19, monolith2, monolith20, monolith21, monolith3, monolith4, monolith5,
		monolith6, monolith7, monolith8, monolith9, monolithRight, monolithstatic14, note3,
		placedStick11, placedStick14, placedStick18, placedStick19, placedStick2, placedStick6,
		placedStick7, placeKey, portal, portalEnergy, RightSideZoom, rotationPuzzleFive,
		rotationPuzzleFour, rotationPuzzleOne, rotationPuzzleSix, rotationPuzzleThree,
		rotationPuzzleTwo, secondDoorLeftWing, secondDoorRotationHintZoom, secondPuzzleBigRotation,
		secondPuzzleSmallRotation, secondRotationPuzzleZoom, stepsZoom, note1, note2;

	/// <summary>
	/// This class has only two arrays, each null until assigned and with no length set here. A loop
	/// over monolithList or placedStickList should use Length, since the field numbers above have
	/// gaps.
	/// </summary>
	public static Element[]
		monolithList, placedStickList;

	public static void initLevel() {
		// register receives typeof(LevelBase9) and nothing else.
		LevelElements.register(typeof(LevelBase9));
	}
}
