using UnityEngine;
using Xunit;
using L = LevelBase10;

/// <summary>
/// Level 10 played to its portal: the signal buttons read short and long presses by how long they
/// are held, the conductor and the receiver drop the pole, pole and plank make the bridge to the key.
/// </summary>
public class Level10Tests
{
    /// <summary>Presses the button once per letter: S held 0.2 s (short), L held 1 s (long).</summary>
    static void signal(Element button, string code)
    {
        foreach (char c in code) { Play.hold(button, c == 'S' ? 0.2f : 1f); Play.wait(0.3f); }
    }

    static void go(Element zoom, Element camera)
    {
        Play.tap(zoom);
        Play.wait(1f);
        Assert.Same(camera, Play.view.reference);
    }

    static void use(int slot, Element place) { Play.tapAt(InGameUI.slots[slot].transform.position); Play.tap(place); Play.wait(0.5f); }

    [Fact]
    public void LevelTenPlaysToItsPortal()
    {
        Play.start(10);
        Play.takeNote(L.note1, 1);
        Play.takeNote(L.note2, 2);
        go(L.step1, L.camStep1);
        go(L.step2, L.camStep2);
        go(L.sim1, L.camSimon1);
        Play.solve("OpenRightDoor1", () => signal(L.button, "SLSS"));
        Play.wait(1.5f);
        go(L.stepRight1, L.camRight1);
        go(L.sim3, L.camSimon3);
        Play.solve("OpenRightDoor2", () => signal(L.button3, "SSLS"));
        Play.wait(1.5f);
        go(L.stepRight2, L.camRight2);
        Play.solve("GetPlank", () => Play.tap(L.item_plank));
        Play.solve("GetScrew", () => Play.tap(L.item_conductor));
        Play.solve("UseScrew", () => use(1, L.placeConductor));
        Play.wait(2f);
        go(L.stepRight3, L.camRight3);
        go(L.sim2, L.camSimon2);
        Play.solve("OpenPoleAndPlankDoor", () => signal(L.button2, "SLLS"));
        Play.wait(1.5f);
        go(L.stepRight4, L.camRamp);
        Play.solve("GetPole", () => {
            // The receiver raised, the beam bounces off the closed gate and the clamps let the pole fall.
            Play.drag(L.receiver, new Vector2(0f, 200f));
            Play.wait(4f);
            Assert.True(L.rayBounce.visible);
            Play.tap(L.item_pole);
        });
        // The plank needs the pole in place first.
        use(0, L.placePole);
        Assert.False(L.plankPlaced.visible);
        Assert.Contains("UsePlank", LevelBase.openQuests);
        Play.solve("UsePole", () => use(1, L.placePole));
        Play.solve("UsePlank", () => use(0, L.placePole));
        Play.tap(L.plankPlaced);
        Play.wait(1.5f);
        go(L.sim2, L.camSimon2);
        Play.solve("OpenKeyDoor", () => signal(L.button2, "LSSSL"));
        Play.wait(1.5f);
        go(L.stepRight5, L.camBack2);
        Play.solve("GetKey", () => Play.tap(L.item_chestKeyFloor));
        Play.solve("UseKey", () => use(0, L.placeKey));
        Assert.Empty(LevelBase.openQuests);
        Play.wait(1f);
        // The fourth button comes up with the key in place; its signal opens the flap over note3.
        signal(L.button4, "LLSSSLL");
        Play.wait(3.5f);
        Play.takeNote(L.note3, 4);
        Play.finish(L.portal);
    }

    /// <summary>
    /// A press under 0.55 s reads short and one from 0.55 s long; the lock reads the last four
    /// presses, so a wrong one first does no harm, and a wrong last one keeps the door shut.
    /// </summary>
    [Fact]
    public void SignalsReadThePressLength()
    {
        Play.start(10);
        go(L.sim1, L.camSimon1);
        Play.hold(L.button, 0.5f);
        Play.wait(0.2f);
        Assert.True(LevelBase.wasStamped(L.blinkShort1) && !LevelBase.wasStamped(L.blinkLong1));
        foreach (float held in new[] { 0.6f, 0.6f, 0.5f, 0.5f, 0.6f }) { Play.hold(L.button, held); Play.wait(0.3f); }
        Assert.False(LevelBase.wasStamped(L.doorRight1));
        Assert.Contains("OpenRightDoor1", LevelBase.openQuests);
        foreach (float held in new[] { 0.5f, 0.6f, 0.5f, 0.5f }) { Play.hold(L.button, held); Play.wait(0.3f); }
        Assert.True(LevelBase.wasStamped(L.doorRight1));
        Assert.DoesNotContain("OpenRightDoor1", LevelBase.openQuests);
    }
}
