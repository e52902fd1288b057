using System.Linq;
using UnityEngine;
using Xunit;
using L = LevelBase8;

/// <summary>
/// Level 8 played to its portal through taps and drags only, quest by quest in hint order; its
/// balls' beams aimed by turning them at their cameras.
/// </summary>
public class Level8Tests
{
    /// <summary>Clicks per ring segment: each click turns it a sixth, and the rings open at 0 (or 0.5 for some).</summary>
    static readonly int[] firstRing = { 3, 4, 3, 2, 1, 2, 4 }, secondRing = { 0, 4, 3, 2, 1, 2, 4, 0, 1, 3, 2, 1, 2, 4, 4, 3, 2, 1, 2, 4 };

    /// <summary>Below the grid and above the slots: a drag there turns the view's ball and touches nothing.</summary>
    static readonly Vector2 free = new Vector2(360f, 150f);

    static void next(string quest) { Assert.Equal(quest, LevelBase.openQuests.FirstOrDefault()); }

    static void solved(string quest) { Assert.DoesNotContain(quest, LevelBase.openQuests); }

    /// <summary>Clicks each segment its count of times, a round of clicks at a time.</summary>
    static void turn(Element[] segments, int[] clicks)
    {
        for (int round = 0; round < clicks.Max(); round++) {
            for (int i = 0; i < segments.Length; i++) {
                if (clicks[i] > round) {
                    Play.tap(segments[i]);
                }
            }
            Play.wait(0.4f);
        }
    }

    /// <summary>
    /// Goes to the ball's view, turns the ball to the yaw and comes back: a drag's frame turns it
    /// 15 degrees per drag unit (32 pixels), and the first still press brings it within its limits.
    /// Back waits out the action camera a hit may show.
    /// </summary>
    static void aim(bool left, string receiver)
    {
        Element ball = left ? L.smallBallLeft : L.smallBallRight;
        float yaw = (left ? LevelTables.leftBallYaws : LevelTables.rightBallYaws)[receiver];
        Play.tap(left ? L.leftBallZoom : L.rightBallZoom);
        Play.wait(2f);
        Play.dragAt(free, Vector2.zero, 1);
        Play.dragAt(free, new Vector2((ball.gameObject.transform.eulerAngles.y - yaw) / 15f * 32f, 0f), 20);
        Play.wait(3.5f);
        Assert.Equal(receiver, (left ? L.smallBallLaserLeft : L.smallBallLaserRight).laserHit?.name);
        Play.back();
        Play.wait(1f);
    }

    [Fact]
    public void PlaysToPortal()
    {
        Play.start(8);
        Assert.Equal(10, LevelBase.openQuests.Count);
        Play.takeNote(L.note1);
        Play.tap(L.noteRock);
        Play.wait(1.5f);
        Play.takeNote(L.note2);

        next("SolvePipes1");
        Play.tap(L.firstRingPuzzleZoom);
        turn(L.gateFirstRot_List, firstRing);
        Play.wait(3f);
        solved("SolvePipes1");

        next("SolvePipes2");
        Play.tap(L.stepsSecondRingZoom);
        Play.tap(L.secondRingPuzzleZoom);
        turn(L.gateSecondRot_List, secondRing);
        Play.wait(3f);
        solved("SolvePipes2");

        next("GetScrew");
        Play.tap(L.item_shelfKey);
        solved("GetScrew");

        // Each ball's case opens once its four rings line up; here all at two thirds.
        next("LeftRotationLaser");
        Play.tap(L.finalRingZoom);
        Play.tap(L.finalRingPuzzleLeftZoom);
        turn(L.p1cList, new[] { 1, 2, 1, 0 });
        Play.wait(3.5f);
        solved("LeftRotationLaser");
        Assert.True(L.smallBallLaserLeft.visible);

        next("RightRotationLaser");
        Play.tap(L.finalRingPuzzleRightZoom);
        turn(L.p2cList, new[] { 1, 2, 1, 0 });
        Play.wait(3.5f);
        solved("RightRotationLaser");

        // A wrong move: the balls on different slots light nothing.
        aim(true, "l2");
        aim(false, "r3");
        Assert.False(L.laserFirst.visible);
        next("LaserSnake");

        // A beam lights when both balls hold the same slot: l1 and r3 the first, l3 and r2 the
        // third, l4 and r1 the fourth. The second (l2 and r4) is lit from the start.
        string[][] pairs = { new[] { "LaserSnake", "l1", "r3" }, new[] { "LaserRocket", "l3", "r2" }, new[] { "LaserHang", "l4", "r1" } };
        foreach (string[] pair in pairs) {
            next(pair[0]);
            aim(false, pair[2]);
            aim(true, pair[1]);
            solved(pair[0]);
        }
        Assert.True(L.laserFirst.visible && L.laserSecond.visible && L.laserThird.visible && L.laserFourth.visible);

        // Both beams on r2 open the flap over note 3 (the script makes it usable then, but never
        // unusable before; the scene's flap covers it).
        aim(true, "r2");
        aim(false, "r2");
        Assert.True(L.note3.usable);
        Play.takeNote(L.note3);
        Assert.Equal(7, PlayerSave.current.notesCollected[7]);

        // The floor key waits for the shelf key in the shelf's keyhole, and the portal cover's
        // keyhole (opened by the four beams) takes it next.
        next("GetKey");
        Play.tap(L.shelfZoom);
        Play.tap(L.item_chestKeyFloor);
        Assert.Contains("GetKey", LevelBase.openQuests);
        Play.use(0, L.shelfKeyhole);
        Play.wait(1.5f);
        Play.tap(L.item_chestKeyFloor);
        solved("GetKey");
        Play.tap(L.item_shelfKey);
        Play.wait(1.5f);

        next("PlaceKey");
        Play.use(1, L.portalCoverKeyhole);
        Play.wait(1.5f);
        Play.tap(L.portalZoom);
        Play.wait(1.5f);
        Assert.Equal("camPortal", Play.view.reference.name);
        Play.use(0, L.placeKey);
        Play.wait(1f);
        Assert.Empty(LevelBase.openQuests);

        Play.finish(L.portal);
        Play.wait(3f);
        Assert.Contains("MainMenu", EngineHost.LoadedScenes);
    }
}
