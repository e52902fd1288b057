using System;
using UnityEngine;
using Xunit;
using L = LevelBase11;

/// <summary>
/// Level 11 played to its portal: four pillars turned segment by segment open their doors, the
/// secret floor's pose opens the flap and its note, the laser case and three mirrors light the
/// beam that opens the fifth building, and the key opens the portal.
/// </summary>
public class Level11Tests
{
    /// <summary>Taps a segment or mirror, resting on one of its steps of 1/steps, until it rests at goal.</summary>
    static void turnTo(Element element, float goal, int steps)
    {
        int taps = ((int)Math.Round((goal - element.current) * steps) + steps) % steps;
        for (int i = 0; i < taps; i++) {
            Play.tap(element);
            Play.wait(0.4f);
        }
        Assert.Equal(goal, element.current, 3);
    }

    [Fact]
    public void PlaysToThePortal()
    {
        // Seeded, so the pillars never start on door 3's second pose.
        UnityEngine.Random.InitState(11);
        Play.start(11);
        Play.takeNote(L.note1, 1);
        Play.takeNote(L.note2, 2);
        // The third note is locked until the secret floor opens.
        Play.tap(L.note3);
        Play.wait(1f);
        Assert.Equal(0, PlayerSave.current.notesCollected[10] & 4);

        Element[][] pillars = {
            new[] { L.p1c1, L.p1c2, L.p1c4, L.p1c5 }, new[] { L.p2c1, L.p2c2, L.p2c4, L.p2c5 },
            new[] { L.p3c1, L.p3c2, L.p3c4, L.p3c5 }, new[] { L.p4c1, L.p4c2, L.p4c4, L.p4c5 },
        };
        Element[] doors = { L.p1Door, L.p2Door, L.p3Door, L.p4Door };
        Element[] enters = { L.buildingOneEnterZoom, L.buildingTwoEnterZoom, L.buildingThreeEnterZoom, L.buildingFourEnterZoom };
        for (int i = 0; i < 4; i++) {
            Play.solve("OpenDoor" + (i + 1), () => {
                foreach (Element segment in pillars[i]) {
                    Assert.False(LevelBase.wasStamped(doors[i]));
                    turnTo(segment, 0f, 6);
                }
            });
            Play.wait(1.2f);
            Assert.True(enters[i].visible);
        }

        // The secret floor: one pose per pillar opens the flap and frees the third note.
        float[][] floor = {
            new[] { 4, 1, 2, 3f }, new[] { 1, 3, 4, 0f }, new[] { 0, 2, 5, 4f }, new[] { 4, 1, 2, 1f },
        };
        // A tap while a segment turns is refused, even past half way to the next step.
        Play.tap(L.p1c1);
        Play.wait(0.1f);
        Play.tap(L.p1c1);
        Play.wait(0.4f);
        Assert.Equal(1f / 6f, L.p1c1.current, 3);
        for (int i = 0; i < 4; i++) {
            for (int j = 0; j < 4; j++) {
                turnTo(pillars[i][j], floor[i][j] / 6f, 6);
            }
        }
        Assert.True(LevelBase.wasStamped(L.flap));
        Play.wait(2.5f);
        Play.takeNote(L.note3, 4);

        // The laser case is dragged up in a view that gives drags to elements.
        Play.tap(L.buildingOneZoom);
        Play.wait(1f);
        Play.solve("SetLaserPillar1", () => {
            Play.drag(L.laserOrigin, new Vector2(0f, 100f));
            Play.wait(1.5f);
        });
        // The beam runs through r3, r4 and r2 in that order: r4 turned first lights nothing.
        turnTo(L.r4, 0f, 4);
        Play.wait(0.2f);
        Assert.False(L.laser3.visible);
        Assert.Contains("SetLaserPillar3", LevelBase.openQuests);
        turnTo(L.r4, 0.25f, 4);
        Play.solve("SetLaserPillar2", () => turnTo(L.r3, 0f, 4));
        Play.solve("SetLaserPillar3", () => turnTo(L.r4, 0f, 4));
        Assert.False(LevelBase.wasStamped(L.p5Door));
        Play.solve("SetLaserPillar4", () => turnTo(L.r2, 0f, 4));
        Assert.True(LevelBase.wasStamped(L.p5Door));
        Play.wait(3.5f);
        Assert.True(L.buildingFiveEnterZoom.visible);

        Play.solve("GetKey", () => Play.tap(L.item_chestKeyFloor));
        Play.solve("UseKey", () => Play.use(0, L.placeKey));
        Assert.Empty(LevelBase.openQuests);
        Play.wait(1f);
        Play.finish(L.portal);
    }

    /// <summary>Door 3 also opens on one pose of its segments other than all at rest.</summary>
    [Fact]
    public void DoorThreeOpensOnItsSecondPose()
    {
        Play.start(11);
        Element[] segments = { L.p3c1, L.p3c2, L.p3c4, L.p3c5 };
        float[] pose = { 1, 4, 5, 2 };
        for (int i = 0; i < 4; i++) {
            turnTo(segments[i], pose[i] / 6f, 6);
        }
        Assert.True(LevelBase.wasStamped(L.p3Door));
        Assert.Equal(new[] { "OpenDoor1", "OpenDoor2", "OpenDoor4" }, LevelBase.openQuests.GetRange(0, 3));
    }
}
