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
    /// Turns the ball to the yaw: a drag's frame turns it 15 degrees per drag unit (32 pixels), and
    /// the first still press brings it within its camera's limits.
    /// </summary>
    static void aim(Element ball, float yaw)
    {
        Play.dragAt(free, Vector2.zero, 1);
        float now = ball.gameObject.transform.eulerAngles.y;
        Play.dragAt(free, new Vector2((now - yaw) / 15f * 32f, 0f), 20);
        Play.wait(0.2f);
    }

    static void useItem(int slot, Element on)
    {
        Play.tapAt(InGameUI.slots[slot].transform.position);
        Play.tap(on);
    }

    [Fact]
    public void PlaysToPortal()
    {
        Play.start(8);
        Assert.Equal(10, LevelBase.openQuests.Count);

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

        // A beam lights when both balls hold the same slot: l1 and r3 the first, l2 and r4 the
        // second, l3 and r2 the third, l4 and r1 the fourth.
        string[][] pairs = { new[] { "LaserSnake", "l1", "r3" }, new[] { "LaserRocket", "l3", "r2" }, new[] { "LaserHang", "l4", "r1" }, new[] { null, "l2", "r4" } };
        foreach (string[] pair in pairs) {
            if (pair[0] != null) {
                next(pair[0]);
            }
            Play.tap(L.rightBallZoom);
            Play.wait(1f);
            aim(L.smallBallRight, LevelTables.rightBallYaws[pair[2]]);
            Assert.Equal(pair[2], L.smallBallLaserRight.laserHit?.name);
            Play.tap(L.leftBallZoom);
            Play.wait(1f);
            aim(L.smallBallLeft, LevelTables.leftBallYaws[pair[1]]);
            Assert.Equal(pair[1], L.smallBallLaserLeft.laserHit?.name);
            Play.wait(3.5f);
            if (pair[0] != null) {
                solved(pair[0]);
            }
        }
        Assert.True(L.laserFirst.visible && L.laserSecond.visible && L.laserThird.visible && L.laserFourth.visible);
    }
}
