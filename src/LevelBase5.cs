/// <summary>
/// Level 5's elements (Level5.cs), registered by initLevel through
/// CameraControls.registerElement; LevelElements.register says how the lists are filled.
/// </summary>
public class LevelBase5 : LevelBase {
	/// <summary>
	/// Numbered runs here are short and partly irregular: b1 to b4, item_bp1 to item_bp5, and
	/// levers named in words as One, Two, Three and Five. note1 is declared last, after the
	/// alphabetical run, while note2 sits inside it beside note2coverLid and note2Lever.
	/// </summary>
	public static Element
		b1, b2, b3, b4, bridgeOutside, bridgeZoom, camActionB2, camActionB3, camActionBridge,
		camActionDoor, camActionRightBridge, camActionRotatingPillar, camActionUpBridge, camB4,
		camB4Zoom, camBridge, camChest, camChestZoom, camEnter, camEnterZoom, camLeftOut,
		camLeftOutMachine, camLeftOutMachineZoom, camLeftOutZoom, camLeftTunnel, camLeftTunnelZoom,
		camMachine3, camMain, camOutRightSide, camOutRightSideZoom, camPottery, camPotteryZoom,
		camRightSide, camRightSideZoom, camStairs, camStairsZoom, camTable, camThroughPortal, camTop,
		camTopVia, camTopZoom, camUp, camUpZoom, chestKey, doorLeft, doorLeftLock, doorRight,
		doorRightLock, downBridge, flap, item_bp1, item_bp2, item_bp3, item_bp4, item_bp5,
		item_chestKeyPickup, keyCoverLid, leverFive, leverOne, leverThree, leverTwo, machine3Zoom,
		note2, note2coverLid, note2Lever, note3, pickupNarrow, pillarDown, pillarMiddle, pillarTop,
		placeKey, portal, portalEnergy, rightBridge_DoorL, rightBridge_DoorR, rotatingPillar,
		tableZoom, upBridge, note1;

	/// <summary>
	/// These five arrays are each null until assigned. Their sizes are not set here and need not
	/// match the runs above.
	/// </summary>
	public static Element[]
		bList, bpPlacementList, camUpViaList, gList, item_bpList;

	public static void initLevel() {
		LevelElements.register(typeof(LevelBase5));
	}
}
