using System;
using UnityEngine;
using Xunit;
using L = LevelBase17;

/// <summary>
/// Level 17 played to its portal: the four knight boards, the four timed button rows, the
/// sequence buttons, the steps and the key, the two laser rooms and the chest.
/// </summary>
public class Level17Tests
{
    static void go(Element place) { Play.tap(place); Play.wait(1.5f); }

    /// <summary>Moves the knight of board k through the glowing cells (a knight's move each) and waits out the action camera.</summary>
    static void knight(int k, params int[] cells)
    {
        foreach (int c in cells) Play.tap("k" + k + "Glow" + c);
        Play.wait(4f);
    }

    /// <summary>Pulls the handle down to start the rows, then presses each row's button while its row is lit (1.5 s each).</summary>
    static void timed(Element start, params Element[] buttons)
    {
        Play.drag(start, new Vector2(0f, -200f));
        Play.wait(0.7f);
        foreach (Element b in buttons) {
            Play.tap(b);
            Play.wait(1.5f - 2f / 60f);
        }
        Play.wait(4f);
    }

    /// <summary>Taps the mirror round a quarter turn at a time until it stands at the stop.</summary>
    static void turn(Element mirror, float stop)
    {
        int taps = ((int)Math.Round((stop - mirror.current) * 4f) + 4) % 4;
        for (int i = 0; i < taps; i++) { Play.tap(mirror); Play.wait(0.4f); }
    }

    [Fact]
    public void LevelSeventeenPlaysToItsPortal()
    {
        Play.start(17);
        Play.takeNote(L.note1, 1);
        Play.tap(L.noteRock);
        Play.wait(1.5f);
        Play.takeNote(L.note2, 2);

        Play.solve("SolveKnight1", () => { go(L.chessPuzzle1Zoom); knight(1, 4, 7, 14, 3, 6, 13, 2, 9, 18, 9, 12, 19); });
        Play.solve("SolveKnight4", () => { go(L.chessPuzzle2Zoom); knight(4, 11, 2, 13, 4, 7, 18, 9, 12, 3); });
        Play.solve("SolveKnight3", () => { go(L.frontStepsZoom); go(L.chessPuzzle3Zoom); knight(3, 19, 10, 19, 12, 1, 12, 19, 10, 13, 2, 11, 2, 13, 4, 7, 14, 7, 4, 13, 2, 9); });
        Play.solve("SolveKnight2", () => { go(L.chessPuzzle4Zoom); knight(2, 1, 12, 3, 12, 9, 18, 7, 16, 7, 18, 11, 8, 5, 8, 11, 2, 13); });
        Play.wait(2f);
        go(L.templeEnterZoom);
        Assert.Equal(L.camTempleEnter, Play.view.reference);

        Play.solve("SolveTimer1", () => { go(L.puzzle1Zoom); timed(L.p1start, L.p1r1b1, L.p1r2b1, L.p1r3b1); });
        Play.solve("SolveTimer2", () => { go(L.puzzle2Zoom); timed(L.p2start, L.p2r1b1, L.p2r2b2); });
        Play.solve("SolveTime3", () => { go(L.puzzle3Zoom); timed(L.p3start, L.p3r1b3, L.p3r2b1, L.p3r3b1); });
        Play.solve("SolveTimer5", () => { go(L.puzzle5Zoom); timed(L.p5start, L.p5r1b3, L.p5r2b2, L.p5r3b2, L.p5r4b3); });

        go(L.buttonsZoom);
        // A button out of order presses them all and the doors stay shut.
        Play.tap(L.seqb2);
        Play.wait(1f);
        Assert.False(LevelBase.wasStamped(L.door2Left));
        Assert.Contains("SolveSequence", LevelBase.openQuests);
        Play.solve("SolveSequence", () => {
            foreach (Element b in new[] { L.seqb1, L.seqb2, L.seqb3, L.seqb4 }) Play.tap(b);
            Play.wait(3f);
        });

        go(L.templeMidStartZoom);
        go(L.step1r1Area);
        go(L.step2r2Area);
        Play.solve("GetKey", () => Play.tap(L.item_chestKeyPickup));
        go(L.step3r1Area);
        go(L.step4r3Area);
        Play.solve("CrossTheBridge", () => go(L.templeEnter2Zoom));
        Play.solve("SolveRLasers", () => {
            go(L.laserRightZoom);
            turn(L.r1, 0f);
            turn(L.r2, 0f);
            Play.wait(3f);
        });
        Play.solve("SolveBLasers", () => {
            go(L.laserLeftZoom);
            // Beam 3 kept on its miss for 10 s opens the flap over note 3.
            turn(L.b1, 0f);
            turn(L.b2, 0.25f);
            Play.wait(14f);
            Play.takeNote(L.note3, 4);
            turn(L.b2, 0f);
            turn(L.b3, 0f);
            turn(L.b4, 0f);
            Play.wait(3f);
        });
        Play.wait(4f);
        Play.solve("UseKey", () => {
            go(L.laserMidZoom);
            go(L.endLastRoomZoom);
            Assert.Equal(L.camEnd, Play.view.reference);
            Play.use(0, L.placeKey);
        });
        Assert.Empty(LevelBase.openQuests);
        Play.finish(L.portal);
    }

    [Fact]
    public void ABoardOrRowTakesNoMovesUntilOpenAndARowFailsOnAWrongButton()
    {
        Play.start(17);
        // The second board's lid opens with the first board: its knight stays put.
        go(L.chessPuzzle4Zoom);
        Play.tap(L.k2Glow1);
        Assert.True(L.k2o8.visible);
        Assert.False(L.k2o1.visible);
        // The hard row's lid opens with rows 1 and 2: its handle doesn't start it.
        go(L.templeEnterZoom);
        go(L.puzzle3Zoom);
        timed(L.p3start, L.p3r1b3, L.p3r2b1, L.p3r3b1);
        Assert.False(LevelBase.wasStamped(L.p3r1b3));
        Assert.Contains("SolveTime3", LevelBase.openQuests);
        // A wrong button in a row fails the run: the pressed buttons lift and the handle can be pulled again.
        go(L.puzzle2Zoom);
        timed(L.p2start, L.p2r1b1, L.p2r2b1);
        Assert.Contains("SolveTimer2", LevelBase.openQuests);
        Assert.True(L.p2start.usable);
        Assert.Equal(0f, L.p2r2b1.current);
        timed(L.p2start, L.p2r1b1, L.p2r2b2);
        Assert.DoesNotContain("SolveTimer2", LevelBase.openQuests);
    }
}
