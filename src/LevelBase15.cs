/// <summary>
/// Level 15's elements (Level15.cs), registered by initLevel through
/// CameraControls.registerElement; LevelElements.register says how the lists are filled.
/// </summary>
public class LevelBase15 : LevelBase {
	/// <summary>
	/// Runs of different lengths sit side by side: r1 to r9, down1 to down8 with camDown1 to
	/// camDown8, board1 to board5 with camBoard and camActionBoard 1 to 5, and item_pie1 to
	/// item_pie5. lock, button, blinkLong and blinkShort each run 1 to 4, and rotatorHint runs 1 to
	/// 3.
	/// </summary>
	public static Element
		backLeft, backRight, blinkLong1, blinkLong2, blinkLong3, blinkLong4, blinkShort1, blinkShort2,
		blinkShort3, blinkShort4, blockerB, blockerC, blockerD, blockerE, board1, board2, board3,
		board4, board5, button1, button2, button3, button4, camActionBoard1, camActionBoard2,
		camActionBoard3, camActionBoard4, camActionBoard5, camActionDoorOpen, camActionLaserPuzzle,
		camBoard1, camBoard2, camBoard3, camBoard4, camBoard5, camChest, camDeviceA, camDeviceB,
		camDeviceC, camDeviceD, camDown1, camDown2, camDown3, camDown4, camDown5, camDown6, camDown7,
		camDown8, camFront, camLaserPuzzle, camMain, camTablePuzzle, camThroughPortal, chestKey,
		chestZoom, closed1, closed2, deviceDCrane, doorOne, down1, down2, down3, down4, down5, down6,
		down7, down8, flap, front, item_chestKeyPickup, item_pie1, item_pie2, item_pie3, item_pie4,
		item_pie5, keyDoorL, keyDoorR, laserPuzzle, left, lock1, lock2, lock3, lock4, note3, noteRock,
		placeKey, portal, portalEnergy, r1, r2, r3, r4, r5, r6, r7, r8, r9, right, rotatorHint1,
		rotatorHint2, rotatorHint3, table, note1, note2;

	/// <summary>
	/// This class has ten arrays, the most of any class here. Each starts null, and none has its
	/// length fixed by this declaration.
	/// </summary>
	public static Element[]
		blinkLongList, blinkShortList, bList, cList, item_pieList, lockList, rList, rotatorHintList,
		rsList, ssList;

	public static void initLevel() {
		LevelElements.register(typeof(LevelBase15));
	}
}
