using System;
using UnityEngine;
using Xunit;
using L = LevelBase9;

/// <summary>
/// Level 9 played to its portal: the box rings, the screw door, the three locks, the monolith
/// buttons, the sticks up the floors, the key on the top floor, the four rings and the chest.
/// </summary>
public class Level9Tests
{
    static void taps(Element e, int count, float seconds)
    {
        for (int i = 0; i < count; i++) { Play.tap(e); Play.wait(seconds); }
    }

    [Fact]
    public void LevelNinePlaysToItsPortal()
    {
        Play.start(9);
        Play.takeNote(L.note1, 1);
        Play.takeNote(L.note2, 2);
        Play.solve("OpenBoxDoor", () => {
            Play.tap(L.boxPuzzleZoom);
            Play.wait(1f);
            Element[] rings = { L.rotationPuzzleOne, L.rotationPuzzleTwo, L.rotationPuzzleThree, L.rotationPuzzleFour, L.rotationPuzzleFive };
            // The sixth ring is right at 0 already.
            int[] turns = { 1, 2, 3, 2, 3 };
            for (int i = 0; i < rings.Length; i++) taps(rings[i], turns[i], 0.7f);
        });
        Assert.True(LevelBase.wasStamped(L.boxPuzzleDoor));

        Play.solve("GetScrew", () => { Play.tap(L.boxPuzzleZoomInside); Play.wait(1f); Play.tap(L.item_doorKey); Play.wait(1f); });
        // Without the screw in hand the key place is refused: the door stays shut.
        Play.tap(L.keyPlacement1);
        Play.wait(1f);
        Assert.False(LevelBase.wasStamped(L.doorWithKey));
        Assert.Contains("UseScrew", LevelBase.openQuests);
        Play.solve("UseScrew", () => { Play.tapSlot(0); Play.tap(L.keyPlacement1); Play.wait(1f); });
        Assert.True(L.key.visible);

        Play.solve("OpenLeverDoor", () => {
            Play.tap(L.doorWithKeyZoom); Play.wait(1f);
            Play.tap(L.innerZoom); Play.wait(1f);
            Play.tap(L.secondDoorRotationHintZoom); Play.wait(1f);
            taps(L.lockSecondDoorTwo, 3, 0.5f);
            taps(L.lockSecondDoorOne, 5, 0.5f);
            taps(L.lockSecondDoorThree, 5, 0.5f);
        });
        Play.wait(4f);

        // Each button turns its monolith a quarter; the slot takes a stick at its target turn.
        Play.solve("SolveButton2", () => taps(L.button6, 2, 1.2f));
        Play.solve("SolveButton3", () => taps(L.button7, 3, 1.2f));
        Play.solve("SolveButton4", () => taps(L.button11, 2, 1.2f));
        Play.solve("SolveButton6", () => taps(L.button18, 3, 1.2f));
        Play.solve("SolveButton7", () => taps(L.button19, 1, 1.2f));

        Play.solve("GetSticks", () => { Play.tap(L.item_Sticks); Play.wait(1f); });
        Play.solve("UseSticks", () => {
            Play.tap(L.leftMonolithZoom); Play.wait(1f);
            Play.tapSlot(0);
            Element[] slots = { L.monolith6, L.monolith7, L.monolith11, L.monolithstatic14, L.monolith18, L.monolith19 };
            Element[] sticks = { L.placedStick6, L.placedStick7, L.placedStick11, L.placedStick14, L.placedStick18, L.placedStick19 };
            Element[] floors = { L.camFloor3, L.camFloor4, L.camFloor5, L.camFloor6, L.camFloor7, L.camMonolithTop };
            for (int i = 0; i < slots.Length; i++) {
                Play.tap(slots[i]);
                Play.wait(2f);
                Assert.True(sticks[i].visible);
                Assert.Same(floors[i], Play.view.reference);
            }
        });
        Assert.Null(CameraControls.inventory[0]);

        Play.solve("GetKey", () => { Play.tap(L.item_chestKeyPickup); Play.wait(1f); });
        Play.solve("SolveRings", () => {
            Play.tap(L.firstRotationPuzzleZoom); Play.wait(1f);
            Element[] rings = { L.firstPuzzleSmallRotation, L.firstPuzzleBigRotation, L.secondPuzzleSmallRotation, L.secondPuzzleBigRotation };
            // First the flap's turns (1/8, 3/8, 3/4, 1/4), which frees note3, then all four to 0.
            float[] flap = { 0.125f, 0.375f, 0.75f, 0.25f };
            for (int i = 0; i < 4; i++) taps(rings[i], (int)Math.Round(Mathf.Repeat(flap[i] - rings[i].current, 1f) * 8f), 0.4f);
            Play.wait(3.5f);
            Play.takeNote(L.note3, 4);
            foreach (Element ring in rings) taps(ring, (int)Math.Round((1f - ring.current) * 8f), 0.4f);
            Play.wait(4f);
        });
        Assert.True(L.chestZoom.usable);

        Play.solve("UseKey", () => {
            Play.tap(L.stepsZoom); Play.wait(1f);
            Play.tap(L.chestZoom); Play.wait(1f);
            Play.tapSlot(0);
            Play.tap(L.placeKey); Play.wait(1f);
        });
        Assert.Empty(LevelBase.openQuests);
        Assert.True(L.portal.usable);
        Play.finish(L.portal);
    }

    /// <summary>A stick goes only into a slot turned right, and a monolith holding one no longer turns.</summary>
    [Fact]
    public void SticksAndButtonsGuardEachOther()
    {
        Play.start(9);
        Play.tap(L.item_Sticks);
        Play.wait(1f);
        Play.tapSlot(0);
        Play.tap(L.monolith6);
        Play.wait(1f);
        Assert.False(L.placedStick6.visible);
        taps(L.button6, 2, 1.2f);
        Play.tap(L.monolith6);
        Play.wait(1f);
        Assert.True(L.placedStick6.visible);
        Assert.Same(L.camFloor3, Play.view.reference);
        taps(L.button6, 1, 1.2f);
        Assert.Equal(0.5f, L.monolith6.current);
        Assert.NotNull(CameraControls.inventory[0]);
    }
}
