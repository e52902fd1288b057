/// <summary>
/// Level 10's elements (Level10.cs), registered by initLevel through
/// CameraControls.registerElement; LevelElements.register says how the lists are filled.
/// </summary>
public class LevelBase10 : LevelBase {
	public static Element
		artifact, blinkLong1, blinkLong2, blinkLong3, blinkLong4, blinkShort1, blinkShort2,
		blinkShort3, blinkShort4, button, button2, button3, button4, camBack2, camBackVia1,
		camBackVia2, camC1, camC2, camC3, camHint, camInsideTurn, camLeft1, camLeft2, camLeft4,
		camLeft6, camLeftB, camLeftBVia, camLookC1, camLookC2, camLookC3, camLookLaserActivated,
		camLookout, camMain, camOverview, camRamp, camRight1, camRight2, camRight3, camSimon1,
		camSimon2, camSimon3, camStep1, camStep2, camStep3, camStep4, camThroughPortal, camTop,
		chestKey, clamp1, clamp2, conductorPlaced, conductorPowerActive, conductorPowerInactive,
		doorLeft, doorLeft4, doorRight1, doorRight2, doorRight3, doorRight4, doorStraight, flap,
		gate2, gate2Proxy, gate3, insideTurnAround, item_chestKeyFloor, item_conductor, item_plank,
		item_plankInventory, item_pole, item_poleInventory, lookoutZoom, note3, placeConductor,
		placeKey, placePole, plankPlaced, polePlaced, portal, portalEnergy, pp1, pp2, puller1,
		puller2, rayBounce, rayBounceBad, rayPass, receiver, rotatorHint, rotatorHint2, rotatorHint3,
		sim1, sim2, sim3, step1, step2, step3, step4, stepLeft1, stepRight1, stepRight2, stepRight3,
		stepRight4, stepRight5, zoomC1, zoomC2, zoomC3, zoomHint, zoomLeft3, zoomLeft4, zoomLeft5,
		note1, note2;

	/// <summary>
	/// These arrays also have no initializer, so they are null, and no length is fixed here. The
	/// numbered fields such as blinkLong1 to blinkLong4 and step1 to step4 remain separate
	/// variables beside them.
	/// </summary>
	public static Element[]
		blinkLongList, blinkShortList, bList, gList, hList, jList;

	public static void initLevel() {
		// Only typeof(LevelBase10) is passed, not any field values, so whatever register does with
		// the fields it reaches through that Type.
		LevelElements.register(typeof(LevelBase10));
	}
}
