using UnityEngine;
using Xunit;
using L = LevelBase14;

/// <summary>
/// Level 14 played to its portal through taps and drags, quest by quest in hint order.
/// </summary>
public class Level14Tests
{
    /// <summary>Taps the ring of six stops on to the stop (each tap moves one stop on, 5 wraps to 0).</summary>
    static void turnTo(Element ring, int stop)
    {
        int taps = (stop - (int)System.Math.Round(ring.current * 6f) % 6 + 6) % 6;
        for (int i = 0; i < taps; i++) {
            Play.tap(ring);
            Play.wait(0.3f);
        }
    }

    static void taps(params Element[] elements)
    {
        foreach (Element e in elements) {
            Play.tap(e);
        }
        Play.wait(1.2f);
    }

    static void go(Element place)
    {
        Play.tap(place);
        Play.wait(1f);
    }

    [Fact]
    public void PlaysToThePortal()
    {
        Random.InitState(14);
        Play.start(14);
        Play.takeNote(L.note1, 1);
        Play.takeNote(L.note2, 2);

        Play.solve("GetPickaxe", () => Play.tap(L.item_pick));
        Assert.NotNull(CameraControls.inventory[0]);

        // The key is shut in until the chest's buttons show their pattern.
        Play.tap(L.item_chestKeyPickUp);
        Assert.Contains("GetKey", LevelBase.openQuests);
        Assert.True(L.item_chestKeyPickUp.visible);
        Play.solve("GetKey", () => {
            taps(L.k1b1, L.k1b3, L.k2b4, L.k3b2, L.k3b3, L.k4b2);
            Play.tap(L.item_chestKeyPickUp);
        });
        Assert.NotNull(CameraControls.inventory[1]);

        // The secret pattern opens the flap over note 3.
        taps(L.k1b2, L.k2b1, L.k2b2, L.k2b3, L.k2b4, L.k3b1, L.k4b1, L.k4b3);
        Play.wait(3.5f);
        Play.takeNote(L.note3, 4);

        Play.solve("OpenLid1", () => {
            Play.use(0, L.downCrackedWall);
            go(L.middleLeft);
            Play.drag(L.leverSteps, new Vector2(0f, -200f));
            Play.wait(3.5f);
        });
        Play.solve("SolveWind1", () => {
            turnTo(L.m1r1, 0);
            turnTo(L.m1r2, 5);
            Play.wait(3f);
        });
        Play.solve("BreakWall", () => {
            go(L.middle);
            go(L.middleAfterSteps);
            go(L.steps);
            go(L.topDoor);
            Play.use(0, L.topCrackedWall);
        });
        Play.solve("SolveWind2", () => {
            foreach (Element[] machine in new[] { new[] { L.m2r1, L.m2r2 }, new[] { L.m3r1, L.m3r2 }, new[] { L.m4r1, L.m4r2 } }) {
                turnTo(machine[0], 0);
                turnTo(machine[1], 2);
            }
            Play.wait(4f);
        });
        Play.solve("BreakPillars", () => Play.use(0, L.crackedPillar));
        Play.solve("SolveRotations", () => {
            foreach (Element ring in L.ball1rList) {
                turnTo(ring, 0);
            }
            Play.tap(L.submitBtn);
            Play.wait(11f);
        });
        Play.solve("UseKey", () => {
            go(L.chest);
            Assert.Equal("camChest", Play.view.reference.name);
            Play.use(1, L.portalPlacement);
        });
        Assert.Empty(LevelBase.openQuests);
        // The machines, never stamped, still loop a minute in (a clamped one would rest at 1).
        float machine = L.machine1s1.current;
        Play.wait(0.5f);
        Assert.NotEqual(machine, L.machine1s1.current);
        Play.finish(L.portal);
    }

    [Fact]
    public void TheSubmitButtonRefusesRingsOffTheirStart()
    {
        Random.InitState(14);
        Play.start(14);
        turnTo(L.ball1r1, 0);
        turnTo(L.ball1r2, 0);
        Play.tap(L.submitBtn);
        Play.wait(1f);
        Assert.False(LevelBase.wasStamped(L.ball));
        Assert.Contains("SolveRotations", LevelBase.openQuests);
        // Pressed again from the end of its travel it goes back, and the rings still count.
        turnTo(L.ball1r3, 0);
        Play.tap(L.submitBtn);
        Play.wait(1f);
        Assert.True(LevelBase.wasStamped(L.ball));
    }
}
