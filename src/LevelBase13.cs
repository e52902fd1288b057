/// <summary>
/// Level 13's elements (Level13.cs), registered by initLevel through
/// CameraControls.registerElement; LevelElements.register says how the lists are filled.
/// </summary>
public class LevelBase13 : LevelBase {
	/// <summary>
	/// The k1o and k2o groups run fully from 1 to 20, k3o has only 1 to 3, 7 to 10, 13 to 17 and
	/// 19, and k4o lacks 7. In every group each kNoM has a matching kNoMGlow. Targets pair up too:
	/// k1Target1 and k3Target1 stand alone, while k2Target2 and k4Target2 to k4Target6 each have an
	/// Inactive counterpart and Target1 in those groups does not. Smaller runs sit beside these:
	/// r1o to r3o each 1 to 3, LRotation 1 to 6, fd 1 to 4, b 1 to 3.
	/// </summary>
	public static Element
		b1, b2, b3, blockPlacement, bridge2, buttonLift, camActionChestForward, camActionFlap,
		camActionk1, camActionk2, camActionLocks, camChest_2, camChest_3, camChest_4, camChestForward,
		camChestsDown, camChestsRoomEnter, camChestsTop, camChestsTopVia, camDownMiddle,
		camDownMiddle2, camEnd, camEndVia, camFrontDoor, camk1, camk2, camk3, camk4, camLRotation,
		camMain, camMiddleUp, camOverTheBridge, camRotPuzzle, camRotPuzzleHint, camThroughPortal,
		camTrapdorDown, chestForwardZoom, chestKey, chestLid_2, chestLid_3, chestLid_4,
		chestRoomEnterZoom, chests_2_Zoom, chests_3_Zoom, chests_4_Zoom, chestsDownZoom,
		chestsStepsLeftZoom, cubesPuzzleEnterZoom, door1, door2, downMiddle2Zoom, downMiddleZoom, fd1,
		fd2, fd3, fd4, flap, frontDoor1, frontDoor2, frontDoorZoom, frontInZoom, item_block3,
		item_portalKeyPickup, k1o1, k1o10, k1o10Glow, k1o11, k1o11Glow, k1o12, k1o12Glow, k1o13,
		k1o13Glow, k1o14, k1o14Glow, k1o15, k1o15Glow, k1o16, k1o16Glow, k1o17, k1o17Glow, k1o18,
		k1o18Glow, k1o19, k1o19Glow, k1o1Glow, k1o2, k1o20, k1o20Glow, k1o2Glow, k1o3, k1o3Glow, k1o4,
		k1o4Glow, k1o5, k1o5Glow, k1o6, k1o6Glow, k1o7, k1o7Glow, k1o8, k1o8Glow, k1o9, k1o9Glow,
		k1Target1, k1Zoom, k2o1, k2o10, k2o10Glow, k2o11, k2o11Glow, k2o12, k2o12Glow, k2o13,
		k2o13Glow, k2o14, k2o14Glow, k2o15, k2o15Glow, k2o16, k2o16Glow, k2o17, k2o17Glow, k2o18,
		k2o18Glow, k2o19, k2o19Glow, k2o1Glow, k2o2, k2o20, k2o20Glow, k2o2Glow, k2o3, k2o3Glow, k2o4,
		k2o4Glow, k2o5, k2o5Glow, k2o6, k2o6Glow, k2o7, k2o7Glow, k2o8, k2o8Glow, k2o9, k2o9Glow,
		k2Target1, k2Target2, k2Target2Inactive, k2Zoom, k3o1, k3o10, k3o10Glow, k3o13, k3o13Glow,
		k3o14, k3o14Glow, k3o15, k3o15Glow, k3o16, k3o16Glow, k3o17, k3o17Glow, k3o19, k3o19Glow,
		k3o1Glow, k3o2, k3o2Glow, k3o3, k3o3Glow, k3o7, k3o7Glow, k3o8, k3o8Glow, k3o9, k3o9Glow,
		k3Target1, k4o1, k4o10, k4o10Glow, k4o11, k4o11Glow, k4o12, k4o12Glow, k4o13, k4o13Glow,
		k4o14, k4o14Glow, k4o15, k4o15Glow, k4o16, k4o16Glow, k4o17, k4o17Glow, k4o18, k4o18Glow,
		k4o19, k4o19Glow, k4o1Glow, k4o2, k4o20, k4o20Glow, k4o2Glow, k4o3, k4o3Glow, k4o4, k4o4Glow,
		k4o5, k4o5Glow, k4o6, k4o6Glow, k4o8, k4o8Glow, k4o9, k4o9Glow, k4Target1, k4Target2,
		k4Target2Inactive, k4Target3, k4Target3Inactive, k4Target4, k4Target4Inactive, k4Target5,
		k4Target5Inactive, k4Target6, k4Target6Inactive, k4Zoom, l1Down, l1Up, l2Down, l2Up, l3Down,
		l3Up, lock1, lock2, lock3, lock4, LRotation1, LRotation2, LRotation3, LRotation4, LRotation5,
		LRotation6, LRotationZoom, movingMiddleUpFloor, note3, overTheBridgeZoom, placeKey, portal,
		portalEnergy, puzzleCoverLid, r1, r1o1, r1o2, r1o3, r2, r2o1, r2o2, r2o3, r3, r3o1, r3o2,
		r3o3, rotPuzzleHintZoom, rotPuzzleHintZoomVia, rotPuzzleZoom, rotPuzzleZoomVia,
		secretDoorZoom, note1, note2;

	/// <summary>
	/// Each array is null until assigned, and this class fixes neither its length nor its contents.
	/// Because k3o and k4o are sparse, code indexing k3oList or k4oList should check Length instead
	/// of assuming twenty entries.
	/// </summary>
	public static Element[]
		bList, fdList, k1oList, k2oList, k3oList, k4oList, LRotationList;

	/// <summary>
	/// Unlike LevelBase102.initLevel, this method calls register without calling init() first.
	/// </summary>
	public static void initLevel() {
		// register receives only typeof(LevelBase13), so anything it does with the fields above
		// goes through that Type.
		LevelElements.register(typeof(LevelBase13));
	}
}
