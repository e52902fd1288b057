/// <summary>
/// Level 11's elements (Level11.cs), registered by initLevel through
/// CameraControls.registerElement; LevelElements.register says how the lists are filled.
/// </summary>
public class LevelBase11 : LevelBase {
	/// <summary>
	/// Numbered names here are not contiguous runs from 1. The p1c to p4c groups each skip 3 (c1,
	/// c2, c4, c5), p5Door has no c fields beside it, r starts at r2, and laser runs 1 to 4 next to
	/// an unnumbered laserOrigin.
	/// </summary>
	public static Element
		buildingFiveEnterZoom, buildingFiveZoom, buildingFourEnterZoom, buildingFourZoom,
		buildingOneEnterZoom, buildingOneZoom, buildingThreeEnterZoom, buildingThreeZoom,
		buildingTwoEnterZoom, buildingTwoZoom, camBuildingFive, camBuildingFiveTop,
		camBuildingFiveTopVia, camBuildingFour, camBuildingFourTop, camBuildingFourTopVia,
		camBuildingOne, camBuildingOneTop, camBuildingOneTopVia, camBuildingThree,
		camBuildingThreeTop, camBuildingThreeTopVia, camBuildingTwo, camBuildingTwoTop,
		camBuildingTwoTopVia1, camBuildingTwoTopVia2, camLeftMid, camMiddle, camMidRightDownUnder,
		camRightMid, camThroughPortal, chestKey, flap, item_chestKeyFloor, laser1, laser2, laser3,
		laser4, laserOrigin, leftMidZoom, middleZoom, midRightDownZoom, note3, p1c1, p1c2, p1c4, p1c5,
		p1Door, p2c1, p2c2, p2c4, p2c5, p2Door, p3c1, p3c2, p3c4, p3c5, p3Door, p4c1, p4c2, p4c4,
		p4c5, p4Door, p5Door, placeKey, portal, portalEnergy, r2, r3, r4, rightMidZoom, symHint,
		note1, note2;

	/// <summary>
	/// Declaring these arrays fixes neither their lengths nor their contents. Each is null until
	/// assigned, and the shown code assigns none.
	/// </summary>
	public static Element[]
		laserList, p1cList, p2cList, p3cList, p4cList, rList;

	public static void initLevel() {
		// register gets only the Type object for this class, never the fields' values.
		LevelElements.register(typeof(LevelBase11));
	}
}
