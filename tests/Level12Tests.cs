using System;
using UnityEngine;
using Xunit;
using L = LevelBase12;

/// <summary>
/// Level 12 played to its portal: the ground puzzle frees the ring that opens the front door, the
/// raiser lifts the rock and the lift activator opens the elevator, the elevator lever's three
/// zones raise, stop and lower it, the top raiser and holder lower the chest, the hands and the
/// spinners free the last symbols, the symbols in order free the chest key, and the chest gives
/// the portal key.
/// </summary>
public class Level12Tests
{
    /// <summary>Selects the inventory slot holding the item and taps the element to use it on.</summary>
    static void use(int itemId, Element target)
    {
        Play.use(Array.FindIndex(CameraControls.inventory, item => item != null && item.itemId == itemId), target);
    }

    [Fact]
    public void PlaysToThePortal()
    {
        const int key = 0, chestKey = 1, ring = 2, symbol1 = 3, raiser = 9;
        Play.start(12);
        Play.tap(L.note2Rock);
        Play.wait(1.2f);
        Play.takeNote(L.note2, 2);

        Play.solve("GetSymbol4", () => Play.tap(L.item_symbol4));
        // The ring stays put until the ground puzzle lifts p4.
        Play.tap(L.item_ringKeyPickup);
        Assert.True(L.item_ringKeyPickup.visible);
        Play.solve("GetRing", () => {
            Play.tap(L.groundPuzzleZoom);
            Play.wait(1f);
            Play.drag(L.p1, new Vector2(0f, -150f));
            Play.tap(L.item_ringKeyPickup);
        });
        Play.tap(L.insideZoom);
        Play.wait(1f);
        Assert.Equal("camGroundPuzzle", Play.view.reference.name);
        Play.solve("OpenDoor", () => use(ring, L.screw));
        Play.solve("GetRaiser", () => Play.tap(L.item_raiserPickup));
        Play.solve("OpenElevatorCover", () => {
            Play.tap(L.insideZoom);
            Play.wait(1f);
            Play.tap(L.leftMachineZoom);
            Play.wait(1f);
            use(raiser, L.placeRaiser);
            Play.drag(L.leftRaiserP, new Vector2(0f, -150f));
            Assert.True(L.rock.current > 0.7f);
            Play.drag(L.liftActivator, new Vector2(100f, 0f));
            Play.wait(0.5f);
        });
        Play.wait(3f);
        // Taking the raiser back drops the rock.
        Play.tap(L.raiserLeft);
        Play.wait(0.5f);
        Assert.Equal(0f, L.rock.current);
        Play.solve("GetSymbol6", () => Play.tap(L.item_symbol6));
        Play.solve("GetSymbol3", () => Play.tap(L.symbolFw));

        // The elevator lever: up raises the elevator, the middle stops it, down lowers it.
        Play.tap(L.insideZoom);
        Play.wait(1f);
        Play.drag(L.elevatorLever, new Vector2(0f, 32f));
        Play.wait(3f);
        Play.tap(L.topChestZoom);
        Play.wait(1f);
        Assert.Equal("camInside", Play.view.reference.name);
        Play.drag(L.elevatorLever, new Vector2(0f, -16f));
        float stopped = L.elevator.current;
        Play.wait(1f);
        Assert.Equal(stopped, L.elevator.current);
        Assert.InRange(stopped, 0.2f, 0.8f);
        Play.drag(L.elevatorLever, new Vector2(0f, 16f));
        Play.wait(10f);
        Assert.Equal(1f, L.elevator.current);
        Play.tap(L.topChestZoom);
        Play.wait(1f);
        Assert.Equal("camTopChest", Play.view.reference.name);

        Play.solve("LowerChest", () => {
            use(raiser, L.placeRaiserTop);
            Play.drag(L.topP, new Vector2(0f, -150f));
            Play.drag(L.topLever, new Vector2(0f, -100f), 60);
            Play.wait(4.5f);
        });
        Play.wait(3f);
        Play.solve("GetSymbol1", () => Play.tap(L.item_symbol1));

        Play.drag(L.elevatorLever, new Vector2(0f, -32f));
        Play.wait(10.5f);
        Assert.Equal(0f, L.elevator.current);
        // The hands can't be reached while the elevator is set moving.
        Play.tap(L.hand1Zoom);
        Play.wait(1f);
        Assert.Equal("camTopChest", Play.view.reference.name);
        Play.drag(L.elevatorLever, new Vector2(0f, 16f));
        Play.wait(1f);
        Element[] hands = { L.hand1, L.hand2, L.hand3 };
        Element[] zooms = { L.hand1Zoom, L.hand2Zoom, L.hand3Zoom };
        float[] pushes = { 0.7f, 0.3f, 1.2f };
        string[] names = { "First", "Second", "Third" };
        for (int i = 0; i < 3; i++) {
            Play.solve("Solve" + names[i] + "Hand", () => {
                Play.tap(zooms[i]);
                Play.wait(1f);
                Play.drag(hands[i], new Vector2(pushes[i] / 0.5f * 32f, 0f));
                Play.wait(1f);
            });
        }
        Play.wait(2f);
        Play.solve("GetSymbol5", () => Play.tap(L.item_symbol5));
        Play.solve("SolveRotations", () => {
            Play.tap(L.blockPuzzleZoom);
            Play.wait(1f);
            foreach (Element spinner in L.upSList) {
                Play.drag(spinner, new Vector2(-spinner.current / 0.4f * 32f, 0f));
            }
            Play.wait(1f);
        });
        Play.wait(5f);
        Play.solve("GetSymbol2", () => Play.tap(L.item_symbol2));
        // Slot n takes Symbol4, 5, 6, 1, 2, 3: with the last two swapped the chest key stays put;
        // a placed symbol is taken back by a tap.
        Element[] slots = { L.slot1, L.slot2, L.slot3, L.slot4, L.slot5, L.slot6 };
        int[] order = { 3, 4, 5, 0, 2, 1 };
        for (int i = 0; i < 6; i++) {
            use(symbol1 + order[i], slots[i]);
        }
        Assert.False(LevelBase.wasStamped(L.puller));
        Play.tap(L.item_symbol3);
        Play.tap(L.item_symbol2);
        Play.solve("GetChestKey", () => {
            use(symbol1 + 1, L.slot5);
            use(symbol1 + 2, L.slot6);
        });
        Play.tap(L.item_bp4);
        Play.solve("GetKey", () => {
            use(chestKey, L.slot);
            Play.wait(1.5f);
            Play.tap(L.item_portalKey);
        });
        Play.takeNote(L.note1, 1);

        // p1, the left and the top panels all up open the flap and free the third note.
        Play.drag(L.p1, new Vector2(0f, 100f));
        Play.drag(L.leftRaiserP, new Vector2(0f, 100f));
        Play.drag(L.topP, new Vector2(0f, 100f));
        Assert.True(LevelBase.wasStamped(L.flap));
        Play.wait(3.5f);
        Play.takeNote(L.note3, 4);

        Play.solve("UseKey", () => use(key, L.portalPlacement));
        Assert.Empty(LevelBase.openQuests);
        Play.wait(1f);
        Play.finish(L.portal);
    }
}
