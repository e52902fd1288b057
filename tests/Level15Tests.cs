using System;
using System.Linq;
using UnityEngine;
using Xunit;
using L = LevelBase15;

/// <summary>
/// Level 15 played to its portal: the four signal buttons and their pies, the pie slots, the five
/// scales boards, the swinging stones, the key and the chest.
/// </summary>
public class Level15Tests
{
    static void go(Element place) { Play.tap(place); Play.wait(1.5f); }

    /// <summary>Presses the button for each length in turn (short 0.2 s, long 1 s).</summary>
    static void signal(Element button, string lengths)
    {
        foreach (char c in lengths) {
            Play.hold(button, c == 'S' ? 0.2f : 1f);
            Play.wait(0.3f);
        }
        Play.wait(3f);
    }

    /// <summary>Picks the pie (1..5) out of the inventory and taps the place.</summary>
    static void place(int pie, Element target)
    {
        int slot = Array.FindIndex(CameraControls.inventory, i => i != null && i.itemId == pie);
        Play.use(slot, target);
        Play.wait(0.3f);
    }

    /// <summary>Places the pies on the board's pans in order, waits out its action camera and takes them back.</summary>
    static void board(int first, params int[] pies)
    {
        for (int i = 0; i < pies.Length; i++) place(pies[i], L.ssList[first + i]);
        Play.wait(3.5f);
        for (int i = 0; i < pies.Length; i++) Play.tap(L.ssList[first + i]);
    }

    [Fact]
    public void LevelFifteenPlaysToItsPortal()
    {
        Play.start(15);
        Play.takeNote(L.note1, 1);
        Play.tap(L.noteRock);
        Play.wait(1.5f);
        Play.takeNote(L.note2, 2);

        Play.solve("GetPie4", () => Play.tap(L.item_pie4));
        // The way right is shut until the first signal moves its blocker.
        Play.tap(L.right);
        Play.wait(1.5f);
        Assert.Equal(L.camMain, Play.view.reference);
        Play.solve("SolveSimon1", () => signal(L.button1, "SSSL"));
        go(L.right);
        Assert.Equal(L.camDeviceB, Play.view.reference);
        Play.solve("GetPie3", () => Play.tap(L.item_pie3));
        Play.solve("SolveSimon2", () => signal(L.button2, "SSLS"));
        go(L.backRight);
        Play.solve("GetPie1", () => Play.tap(L.item_pie1));
        Play.solve("SolveSimon3", () => signal(L.button3, "SLSSL"));
        go(L.backLeft);
        Play.solve("GetPie2", () => Play.tap(L.item_pie2));
        Play.solve("SolveSimon4", () => signal(L.button4, "SLSSLS"));
        Play.solve("GetPie5", () => Play.tap(L.item_pie5));

        // The secret order opens the flap over note 3, but not the door.
        go(L.front);
        go(L.table);
        int[] secret = { 3, 1, 5, 4, 2 };
        for (int i = 0; i < 5; i++) place(secret[i], L.cList[i]);
        Play.wait(3.5f);
        Assert.False(LevelBase.wasStamped(L.closed1));
        Assert.Contains("OpenClosed", LevelBase.openQuests);
        Play.takeNote(L.note3, 4);
        Play.solve("OpenClosed", () => {
            foreach (Element c in L.cList) Play.tap(c);
            int[] real = { 4, 2, 5, 3, 1 };
            for (int i = 0; i < 5; i++) place(real[i], L.cList[i]);
            Play.wait(3f);
        });
        foreach (Element c in L.cList) Play.tap(c);

        go(L.down1);
        go(L.down2);
        go(L.board1);
        Play.solve("SolveBoard1", () => board(0, 3, 1, 2));
        Play.solve("SolveBoard2", () => { go(L.board2); board(3, 1, 4, 2, 3); });
        Play.solve("SolveBoard3", () => { go(L.board3); board(7, 1, 3, 2); });
        Play.solve("SolveBoard4", () => { go(L.board4); board(10, 2, 1, 4, 3); });
        Play.solve("SolveBoard5", () => { go(L.board5); board(14, 1, 2, 4, 3); });

        Play.solve("SolveLight", () => {
            go(L.laserPuzzle);
            foreach (Element b in new[] { 2, 4, 6, 8 }.Select(i => L.bList[i])) Play.drag(b, new Vector2(-200f, 0f), 1);
            Play.wait(2.5f);
        });
        Play.solve("GetKey", () => Play.tap(L.item_chestKeyPickup));
        Play.solve("UseKey", () => {
            go(L.chestZoom);
            Assert.Equal(L.camChest, Play.view.reference);
            place(0, L.placeKey);
            Play.wait(2.5f);
        });
        Assert.Empty(LevelBase.openQuests);
        Play.finish(L.portal);
    }

    [Fact]
    public void ASignalIsJudgedOnItsLastPressesOnly()
    {
        Play.start(15);
        // A press of 8 s or more fits no window: the blocker stays.
        signal(L.button1, "SSS");
        Play.hold(L.button1, 8.2f);
        Play.wait(3f);
        Assert.False(LevelBase.wasStamped(L.blockerB));
        Assert.Contains("SolveSimon1", LevelBase.openQuests);
        // The presses before the last four don't count.
        signal(L.button1, "LSSSL");
        Assert.True(LevelBase.wasStamped(L.blockerB));
        Assert.DoesNotContain("SolveSimon1", LevelBase.openQuests);
    }
}
