/// <summary>
/// Level 12's elements (Level12.cs), registered by initLevel through
/// CameraControls.registerElement; LevelElements.register says how the lists are filled.
/// </summary>
public class LevelBase12 : LevelBase {
	/// <summary>
	/// Numbered runs here differ in length. item_symbol1 to item_symbol6 and slot1 to slot6 sit
	/// beside an unnumbered slot, upS runs 1 to 7, and hand1 to hand3 each have a matching
	/// handNZoom and camHandN.
	/// </summary>
	public static Element
		blockPuzzleZoom, camActionFlap, camBlockPuzzle, camFrontDoor, camGroundPuzzle, camHand1,
		camHand2, camHand3, camInside, camLeftMachine, camMain, camPortalTop, camShowRotation,
		camThroughPortal, camTopChest, camTopLeft, chest, chestKeyPlaced, chestLid, climbPortal,
		elevator, elevatorCover, elevatorLever, flap, frontDoor, frontDoorZoom, groundPuzzleZoom,
		hand1, hand1Zoom, hand2, hand2Zoom, hand3, hand3Zoom, insideZoom, item_bp4, item_portalKey,
		item_raiserPickup, item_ringKeyPickup, item_symbol1, item_symbol2, item_symbol3, item_symbol4,
		item_symbol5, item_symbol6, leftMachineZoom, leftRaiserP, liftActivator, note1, note2Rock,
		note3, p1, p4, placedKey, placeRaiser, placeRaiserTop, portal, portalEnergy, portalPlacement,
		puller, puzzleCover, raiserLeft, raiserTop, ringScrew, rock, rotator, screw, slot, slot1,
		slot2, slot3, slot4, slot5, slot6, symbolFw, topChestZoom, topHolder, topLeftZoom, topLever,
		topP, upS1, upS2, upS3, upS4, upS5, upS6, upS7, note2;

	/// <summary>
	/// Each array starts null. Their sizes cannot be read off this declaration, so code looping
	/// over one should use its Length rather than the run counts above.
	/// </summary>
	public static Element[]
		handList, item_symbolList, upSList;

	public static void initLevel() {
		// The call passes typeof(LevelBase12) and nothing else.
		LevelElements.register(typeof(LevelBase12));
	}
}
