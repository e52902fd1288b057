/// <summary>
/// Level 8's elements (Level8.cs), registered by initLevel through
/// CameraControls.registerElement; LevelElements.register says how the lists are filled.
/// </summary>
public class LevelBase8 : LevelBase {
	/// <summary>
	/// The gate fields are declared in text order, so gateSecondRot_10 to _19 come before
	/// gateSecondRot_2; the suffix, not the position, carries the number. gateFirstRot has 1 to 7
	/// and gateSecondRot 1 to 20. r1l and r2l, l, r, p1c and p2c each run 1 to 4.
	/// </summary>
	public static Element
		camActionFirstRing, camActionSecondRing, camDiamond, camFinalRing, camFinalRingPuzzleLeft,
		camFinalRingPuzzleRight, camFirstRingPuzzle, camLeftBall, camMain, camPortal, camPortalVia,
		camRightBall, camSecondRingPuzzle, camShelf, camStepsSecondRing, camThroughPortal, chestKey,
		diamondZoom, finalRingPuzzleLeftZoom, finalRingPuzzleRightZoom, finalRingZoom,
		firstRingPuzzleZoom, flap, gateFirstRot_1, gateFirstRot_2, gateFirstRot_3, gateFirstRot_4,
		gateFirstRot_5, gateFirstRot_6, gateFirstRot_7, gateSecondRot_1, gateSecondRot_10,
		gateSecondRot_11, gateSecondRot_12, gateSecondRot_13, gateSecondRot_14, gateSecondRot_15,
		gateSecondRot_16, gateSecondRot_17, gateSecondRot_18, gateSecondRot_19, gateSecondRot_2,
		gateSecondRot_20, gateSecondRot_3, gateSecondRot_4, gateSecondRot_5, gateSecondRot_6,
		gateSecondRot_7, gateSecondRot_8, gateSecondRot_9, item_chestKeyFloor, item_shelfKey, l1, l2,
		l3, l4, laserFirst, laserFourth, laserSecond, laserThird, leftBallZoom, note3, noteRock, p1c1,
		p1c2, p1c3, p1c4, p2c1, p2c2, p2c3, p2c4, placeKey, portal, portalCover, portalCoverKeyhole,
		portalEnergy, portalKeyholeCoverCover, portalKeyPlacementCover, portalZoom, r1, r1l1, r1l2,
		r1l3, r1l4, r2, r2l1, r2l2, r2l3, r2l4, r3, r4, rightBallZoom, secondRingPuzzleZoom,
		shelfCover, shelfKeyhole, shelfZoom, smallBallLaserLeft, smallBallLaserRight, smallBallLeft,
		smallBallRight, stepsSecondRingZoom, note1, note2;

	/// <summary>
	/// Each array is null until assigned, and its length is not fixed by this declaration.
	/// </summary>
	public static Element[]
		gateFirstRot_List, gateSecondRot_List, lList, p1cList, p2cList, rList;

	public static void initLevel() {
		LevelElements.register(typeof(LevelBase8));
	}
}
