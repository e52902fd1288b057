/*
 * Plays level 13 to its portal through helpers that turn a target dial stop, a list of knight
 * cells or a board number into input. taps waits 0.7 s after each tap so a zoom or move can finish
 * before the next one, and knight adds 3.5 s after its last cell. glows finds a board's glow
 * fields by reflection on the names k{board}o{i}Glow for i from 1 to 20. The second test checks
 * that a lever tapped out of turn restarts the secret order.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using L = LevelBase13;

/// <summary>
/// Level 13 played to its portal through taps and drags, quest by quest in hint order.
/// </summary>
public class Level13Tests
{
    /// <summary>Turns the dial to the stop with a sideways drag (0.3 of a turn per 32 px), then lets it settle.</summary>
    static void dial(Element e, float stop)
    {
        // The shortest signed turn, in [-0.5, 0.5): from 0.9 to stop 0.25, Repeat(-0.15, 1) is
        // 0.85, minus 0.5 gives 0.35, so the dial goes forward through 1.0 instead of back 0.65.
        float offset = Mathf.Repeat(stop - e.current + 0.5f, 1f) - 0.5f;
        // Dividing by 0.3 and scaling by 32 gives pixels, so 0.35 of a turn becomes a drag of
        // about 37 px to the right.
        Play.drag(e, new Vector2(offset / 0.3f * 32f, 0f));
        Play.wait(0.5f);
    }

    static void taps(params Element[] elements)
    {
        foreach (Element e in elements) {
            Play.tap(e);
            Play.wait(0.7f);
        }
    }

    /// <summary>Moves the knight over the board's cells (1-based numbers), tapping the glow of each.</summary>
    static void knight(Element[] glows, params int[] cells)
    {
        // Cell numbers start at 1, hence c - 1; a cell may repeat, as on boards 2 and 4.
        taps(cells.Select(c => glows[c - 1]).ToArray());
        Play.wait(3.5f);
    }

    static Element[] glows(int board)
    {
        // A name with no matching field gives null through ?., so the array always has 20 entries
        // indexed by cell number minus one.
        return Enumerable.Range(1, 20).Select(i => (Element)typeof(L).GetField("k" + board + "o" + i + "Glow")?.GetValue(null)).ToArray();
    }

    [Fact]
    public void PlaysToThePortal()
    {
        // Seeds Unity's Random so the level's random start is the same on every run.
        Random.InitState(13);
        Play.start(13);
        Play.takeNote(L.note1, 1);
        Play.takeNote(L.note2, 2);

        Play.solve("OpenFirstDoor", () => {
            taps(L.frontDoorZoom);
            dial(L.fd2, 0.75f);
            dial(L.fd3, 0.25f);
            dial(L.fd4, 0.5f);
            Play.wait(1f);
        });
        taps(L.frontInZoom);
        // The bridge is up until the second knight board is solved.
        taps(L.overTheBridgeZoom);
        Assert.Equal("camMiddleUp", Play.view.reference.name);

        Play.solve("SolveKnight1", () => {
            taps(L.k1Zoom);
            knight(glows(1), 8, 1);
        });
        Play.solve("SolveKnight2", () => {
            taps(L.k2Zoom);
            knight(glows(2), 1, 12, 3, 12, 9, 18);
        });
        Play.solve("OpenLiftButton", () => {
            taps(L.overTheBridgeZoom, L.LRotationZoom);
            foreach (Element e in L.LRotationList) {
                dial(e, 0f);
            }
            Play.wait(4f);
        });
        taps(L.chestForwardZoom, L.buttonLift);
        Play.wait(5f);
        Assert.Equal("camTrapdorDown", Play.view.reference.name);
        taps(L.downMiddleZoom, L.rotPuzzleZoom);

        // The levers' secret order opens the flap over note 3.
        taps(L.l2Down, L.l2Up, L.l3Down, L.l3Up, L.l1Up, L.l1Down);
        Play.wait(3f);
        Play.takeNote(L.note3, 4);

        Play.solve("SolvePillars", () => {
            taps(L.b2, L.l2Down, L.b2, L.l2Down, L.b2, L.b2, L.l2Up, L.l2Up);
            taps(L.b1, L.b1, L.l1Down, L.b1, L.l1Up);
            taps(L.l3Down, L.l3Down, L.b3);
            Play.wait(3f);
        });
        taps(L.downMiddle2Zoom, L.chestRoomEnterZoom, L.chestsDownZoom);
        foreach (Element[] chest in new[] { new[] { L.chests_2_Zoom, L.chestLid_2 }, new[] { L.chests_3_Zoom, L.chestLid_3 }, new[] { L.chests_4_Zoom, L.chestLid_4 } }) {
            taps(chest[0]);
            // Lid 3 opens with a drag to the left, the others with a drag upwards.
            Play.drag(chest[1], chest[1] == L.chestLid_3 ? new Vector2(-100f, 0f) : new Vector2(0f, 100f));
            Play.wait(1f);
            Assert.True(LevelBase.wasStamped(chest[1]), chest[1].name);
            Assert.True(LevelBase.wasStamped(chest[1]), chest[1].name);
        }
        Play.solve("GetKnightPiece", () => taps(L.item_block3));
        Play.solve("GetKey", () => taps(L.item_portalKeyPickup));
        Play.solve("SolveKnight4", () => {
            taps(L.chestRoomEnterZoom, L.chestsStepsLeftZoom, L.k4Zoom);
            knight(glows(4), 11, 8, 17, 6, 13, 6, 17, 14, 5, 8, 19, 10, 3);
        });
        Play.solve("UseKnightPiece", () => {
            taps(L.cubesPuzzleEnterZoom);
            // Slot 0 holds the knight piece and slot 1 the key, taken in that order above.
            Play.use(0, L.blockPlacement);
        });
        Play.solve("SolveKnight3", () => knight(glows(3), 7, 14, 17, 8));
        Play.solve("UseKey", () => {
            taps(L.secretDoorZoom);
            Assert.Equal("camEnd", Play.view.reference.name);
            Play.use(1, L.placeKey);
        });
        Assert.Empty(LevelBase.openQuests);
        Play.finish(L.portal);
    }

    [Fact]
    public void AnOutOfTurnLeverRestartsTheSecretOrder()
    {
        Play.start(13);
        // l2Down again out of turn counts as no step, not as the first one.
        taps(L.l2Down, L.l2Up, L.l2Down, L.l2Up, L.l3Down, L.l3Up, L.l1Up, L.l1Down);
        Assert.False(LevelBase.wasStamped(L.flap));
        Assert.False(L.note3.usable);
        // After the failed run the full order still opens the flap, so the out-of-turn lever
        // leaves no lasting block.
        taps(L.l2Down, L.l2Up, L.l3Down, L.l3Up, L.l1Up, L.l1Down);
        Assert.True(LevelBase.wasStamped(L.flap));
    }
}
