/// <summary>
/// Level 14's elements (Level14.cs), registered by initLevel through
/// CameraControls.registerElement; LevelElements.register says how the lists are filled.
/// </summary>
public class LevelBase14 : LevelBase {
	/// <summary>
	/// Several numbered families share one shape: k1b to k4b each run 1 to 4, m1r to m4r each have
	/// r1 and r2, and machine1s to machine4s each have s1 to s3 plus a machineNZoom. ball1r has 1
	/// to 3. The cracked runs differ in length (topCrackedWall 1 to 8, downCrackedWall 1 to 3,
	/// crackedPillar 1 to 3), and each sits beside an unnumbered base name of the same stem.
	/// </summary>
	public static Element
		airPuzzle_1, aroundPuzzle, ball, ball1r1, ball1r2, ball1r3, bigBallLaser, camActionBall,
		camActionChest, camActionLever, camActionStairs, camAirPuzzle_1, camChest, camDoor,
		camDownLeftUp, camDownMiddle, camDownRightPuzzle, camDownRightPuzzleVia, camDownRightUp,
		camLeftMiddleLever, camLeftMiddleLeverVia, camLeftPuzzle, camLeftPuzzleVia, camMachine1,
		camMachine2, camMachine3, camMachine4, camMiddle, camMiddleAfterSteps, camStepsUp,
		camThroughPortal, camTop, camTopLeft, camTopMiddle, camTopVia, chest, chestKeyPlaced,
		crackedPillar, crackedPillar1, crackedPillar2, crackedPillar3, downCrackedLever,
		downCrackedWall, downCrackedWall1, downCrackedWall2, downCrackedWall3, downLeftUp,
		downRightPuzzle, downRightSteps, flap, item_chestKeyPickUp, item_pick, k1b1, k1b2, k1b3, k1b4,
		k2b1, k2b2, k2b3, k2b4, k3b1, k3b2, k3b3, k3b4, k4b1, k4b2, k4b3, k4b4, keyLid, leftPuzzle,
		leverSteps, m1r1, m1r2, m2r1, m2r2, m3r1, m3r2, m4r1, m4r2, machine1s1, machine1s2,
		machine1s3, machine1Zoom, machine2s1, machine2s2, machine2s3, machine2Zoom, machine3s1,
		machine3s2, machine3s3, machine3Zoom, machine4s1, machine4s2, machine4s3, machine4Zoom,
		middle, middleAfterSteps, middleLeft, note3, portal, portalBridge, portalEnergy,
		portalPlacement, receiverEyeActive, stairs, steps, submitBtn, topCrackedWall, topCrackedWall1,
		topCrackedWall2, topCrackedWall3, topCrackedWall4, topCrackedWall5, topCrackedWall6,
		topCrackedWall7, topCrackedWall8, topDoor, topLeft, topMiddle, topZoom, wind1stPuzzleLid,
		note1, note2;

	/// <summary>
	/// These five arrays are null until assigned, and their lengths are not fixed here.
	/// </summary>
	public static Element[]
		ball1rList, k1bList, k2bList, k3bList, k4bList;

	/// <summary>
	/// Like the other numbered level classes, this method calls no init() before registering,
	/// unlike LevelBase102.
	/// </summary>
	public static void initLevel() {
		LevelElements.register(typeof(LevelBase14));
	}
}
