/// <summary>
/// Level 17's elements (Level17.cs), registered by initLevel through
/// CameraControls.registerElement; LevelElements.register says how the lists are filled.
/// </summary>
public class LevelBase17 : LevelBase {
	/// <summary>
	/// In each k group the o and Glow fields share the same numbers: k1 has 1 to 20, k2 lacks 4, 6
	/// and 14, k3 lacks 3, 8 and 18, and k4 lacks 1 and 5. The glow name here is kNGlowM, not
	/// LevelBase13's kNoMGlow. Target1 in every k group, laserB1 and laserR1 have no Inactive or
	/// Miss partner, while each higher number does. The p1, p2, p3 and p5 groups (there is no p4)
	/// each hold equal counts of a, i and r entries: 3, 2, 3 and 4.
	/// </summary>
	public static Element
		b1, b2, b3, b4, buttonsZoom, camActionButtonsPuzzle, camActionChessPuzzle1,
		camActionChessPuzzle2, camActionChessPuzzle3, camActionChessPuzzle4, camActionLaserMidDoor,
		camActionPuzzle3Far, camActionPuzzle3Near, camActionPuzzle5, camActionTargetB,
		camActionTargetR, camActionTempleEnterDoor, camButtonsPuzzle, camChessPuzzle1,
		camChessPuzzle2, camChessPuzzle3, camChessPuzzle4, camEnd, camFrontSteps, camLaserLeft,
		camLaserMid, camLaserRight, camMain, camPuzzle1, camPuzzle2, camPuzzle3, camPuzzle5, camStep1,
		camStep2, camStep3, camStep4, camTempleEnter, camTempleEnter2, camTempleMiddleStart,
		camThroughPortal, chessPuzzle1Zoom, chessPuzzle2Zoom, chessPuzzle3Zoom, chessPuzzle4Zoom,
		chestKey, door2Left, door2Right, doorLastLeft, doorLastRight, endLastRoomZoom, flap,
		frontDoor, frontStepsZoom, item_chestKeyPickup, k1Glow1, k1Glow10, k1Glow11, k1Glow12,
		k1Glow13, k1Glow14, k1Glow15, k1Glow16, k1Glow17, k1Glow18, k1Glow19, k1Glow2, k1Glow20,
		k1Glow3, k1Glow4, k1Glow5, k1Glow6, k1Glow7, k1Glow8, k1Glow9, k1o1, k1o10, k1o11, k1o12,
		k1o13, k1o14, k1o15, k1o16, k1o17, k1o18, k1o19, k1o2, k1o20, k1o3, k1o4, k1o5, k1o6, k1o7,
		k1o8, k1o9, k1Target1, k1Target2, k1Target2Inactive, k1Target3, k1Target3Inactive, k1Target4,
		k1Target4Inactive, k2Glow1, k2Glow10, k2Glow11, k2Glow12, k2Glow13, k2Glow15, k2Glow16,
		k2Glow17, k2Glow18, k2Glow19, k2Glow2, k2Glow20, k2Glow3, k2Glow5, k2Glow7, k2Glow8, k2Glow9,
		k2Lid, k2o1, k2o10, k2o11, k2o12, k2o13, k2o15, k2o16, k2o17, k2o18, k2o19, k2o2, k2o20, k2o3,
		k2o5, k2o7, k2o8, k2o9, k2Target1, k2Target2, k2Target2Inactive, k2Target3, k2Target3Inactive,
		k2Target4, k2Target4Inactive, k3Glow1, k3Glow10, k3Glow11, k3Glow12, k3Glow13, k3Glow14,
		k3Glow15, k3Glow16, k3Glow17, k3Glow19, k3Glow2, k3Glow20, k3Glow4, k3Glow5, k3Glow6, k3Glow7,
		k3Glow9, k3Lid, k3o1, k3o10, k3o11, k3o12, k3o13, k3o14, k3o15, k3o16, k3o17, k3o19, k3o2,
		k3o20, k3o4, k3o5, k3o6, k3o7, k3o9, k3Target1, k3Target2, k3Target2Inactive, k3Target3,
		k3Target3Inactive, k3Target4, k3Target4Inactive, k3Target5, k3Target5Inactive, k4Glow10,
		k4Glow11, k4Glow12, k4Glow13, k4Glow14, k4Glow15, k4Glow16, k4Glow17, k4Glow18, k4Glow19,
		k4Glow2, k4Glow20, k4Glow3, k4Glow4, k4Glow6, k4Glow7, k4Glow8, k4Glow9, k4o10, k4o11, k4o12,
		k4o13, k4o14, k4o15, k4o16, k4o17, k4o18, k4o19, k4o2, k4o20, k4o3, k4o4, k4o6, k4o7, k4o8,
		k4o9, k4Target1, k4Target2, k4Target2Inactive, k4Target3, k4Target3Inactive, k4Target4,
		k4Target4Inactive, k4Target5, k4Target5Inactive, laserB1, laserB2, laserB2Miss, laserB3,
		laserB3Miss, laserB4, laserB4Miss, laserB5, laserB5Miss, laserLeftZoom, laserMidZoom,
		laserOriginB, laserOriginR, laserR1, laserR2, laserR2Miss, laserR3, laserR3Miss,
		laserRightZoom, note3, noteRock, p1a1, p1a2, p1a3, p1i1, p1i2, p1i3, p1r1b1, p1r2b1, p1r3b1,
		p1start, p2a1, p2a2, p2i1, p2i2, p2r1b1, p2r1b2, p2r2b1, p2r2b2, p2start, p3a1, p3a2, p3a3,
		p3i1, p3i2, p3i3, p3Lid, p3r1b1, p3r1b2, p3r1b3, p3r2b1, p3r2b2, p3r2b3, p3r3b1, p3r3b2,
		p3r3b3, p3start, p5a1, p5a2, p5a3, p5a4, p5i1, p5i2, p5i3, p5i4, p5Lid, p5r1b1, p5r1b2,
		p5r1b3, p5r2b1, p5r2b2, p5r2b3, p5r3b1, p5r3b2, p5r3b3, p5r4b1, p5r4b2, p5r4b3, p5start,
		placeKey, portal, portalEnergy, puzzle1Zoom, puzzle2Zoom, puzzle3Zoom, puzzle5Zoom,
		puzzleRot1_Lid, puzzleRot2_Lid, puzzleRot3_Lid, puzzleRot5_Lid, r1, r2, seqb1, seqb2, seqb3,
		seqb4, step1r1Area, step1r2Area, step1r2piece1, step1r2piece2, step1r2piece3, step1r3Area,
		step1r3piece1, step1r3piece2, step1r3piece3, step2r1Area, step2r1piece1, step2r1piece2,
		step2r1piece3, step2r1piece4, step2r1piece5, step2r2Area, step2r3Area, step2r3piece1,
		step2r3piece2, step2r3piece3, step2r3piece4, step3r1Area, step3r2Area, step3r2piece1,
		step3r2piece2, step3r2piece3, step3r3Area, step3r3piece1, step3r3piece2, step3r3piece3,
		step4r1Area, step4r1piece1, step4r1piece2, step4r1piece3, step4r2Area, step4r2piece1,
		step4r2piece2, step4r2piece3, step4r2piece4, step4r3Area, targetBActive, targetNoteActive,
		targetRActive, templeEnter2Zoom, templeEnterZoom, templeMidStartZoom, note1, note2;

	/// <summary>
	/// LevelBase17 declares no Element[] fields, unlike the other level classes here apart from
	/// LevelBase102. Its own declared Element members are therefore all single fields, and a group
	/// such as k3o exists only as separately named variables.
	/// </summary>
	public static void initLevel() {
		// register is called without init() first, the same as every class here except
		// LevelBase102. The only argument is typeof(LevelBase17).
		LevelElements.register(typeof(LevelBase17));
	}
}
