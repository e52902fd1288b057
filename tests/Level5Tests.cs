using System.Linq;
using UnityEngine;
using Xunit;
using L = LevelBase5;

/// <summary>
/// Level 5 played to its portal through taps only, quest by quest in hint order.
/// </summary>
public class Level5Tests
{
    /// <summary>Plays one quest: it is the next hint before and leaves openQuests after.</summary>
    static void solve(string quest, float wait, params Element[] taps)
    {
        Assert.Equal(quest, LevelBase.openQuests.FirstOrDefault());
        foreach (Element e in taps) {
            Play.tap(e);
        }
        Play.wait(wait);
        Assert.DoesNotContain(quest, LevelBase.openQuests);
    }

    static Element[] g(params int[] n) { return n.Select(i => L.gList[i - 1]).ToArray(); }

    [Fact]
    public void PlaysToPortal()
    {
        Play.start(5);
        Assert.Equal(15, LevelBase.openQuests.Count);

        // Notes 2 and 3 are shut away; note 1 lies free, note 2 comes out with its lever.
        Play.tap(L.note2);
        Play.tap(L.note3);
        Play.wait(1.5f);
        Assert.Equal(0, PlayerSave.current.notesCollected[4]);
        Play.takeNote(L.note1);
        Play.tap(L.note2Lever);
        Play.wait(1f);
        Play.takeNote(L.note2);
        Assert.Equal(3, PlayerSave.current.notesCollected[4]);

        solve("OpenBridge", 3f, g(14, 15, 18, 19, 20, 23, 25));
        // The bridge's pattern leaves the door shut, and its zoom leads nowhere yet.
        Play.tap(L.camEnterZoom);
        Play.wait(1f);
        Assert.False(LevelBase.wasStamped(L.doorLeft));
        Assert.Equal("camMain", Play.view.reference.name);

        solve("OpenDoor", 3.5f, g(2, 3, 4, 7, 9, 10, 12, 16, 17, 21));
        Play.tap(L.camEnterZoom);
        Play.wait(1f);
        Assert.Equal("camEnter", Play.view.reference.name);

        solve("GetScrewHallway", 0.5f, L.item_bp3);
        solve("GetScrewWater", 0.5f, L.item_bp4);
        solve("GetScrewDevice", 0.5f, L.item_bp2);
        solve("GetScrewTop", 0.5f, L.item_bp5);
        solve("PressKey1", 4.5f, L.b1);
        solve("PressKey2", 4.5f, L.b2);
        solve("PressKey3", 4.5f, L.b3);
        solve("PressKey4", 0.5f, L.b4);
        Play.wait(20f);
        Assert.True(LevelBase.wasStamped(L.rotatingPillar));

        Assert.Equal("SolveSlider", LevelBase.openQuests.First());
        foreach (Element lever in new[] { L.leverOne, L.leverTwo, L.leverThree, L.leverOne, L.leverTwo, L.leverOne }) {
            Play.tap(lever);
            Play.wait(1f);
        }
        Play.wait(4f);
        Assert.DoesNotContain("SolveSlider", LevelBase.openQuests);

        solve("GetScrew5", 0.5f, L.item_bp1);

        // Inventory: bp3, bp4, bp2, bp5, bp1. The bridge wants slots 0, 3, 5, 6 and 8.
        Assert.Equal("ComboBridge", LevelBase.openQuests.First());
        int[] bridge = { 0, 3, 5, 6, 8 };
        for (int i = 0; i < 5; i++) {
            Play.use(i, L.bpPlacementList[bridge[i]]);
        }
        Play.wait(4f);
        Assert.DoesNotContain("ComboBridge", LevelBase.openQuests);

        // The key wants slots 0, 1, 2, 7 and 10: the blueprints in 3, 5, 6 and 8 move over.
        Assert.Equal("ComboKey", LevelBase.openQuests.First());
        foreach (Element bp in new[] { L.item_bp4, L.item_bp2, L.item_bp5, L.item_bp1 }) {
            Play.tap(bp);
        }
        int[] key = { 1, 2, 7, 10 };
        for (int i = 0; i < 4; i++) {
            Play.use(i, L.bpPlacementList[key[i]]);
        }
        Play.wait(4.5f);
        Assert.DoesNotContain("ComboKey", LevelBase.openQuests);

        Assert.Equal("PlaceKey", LevelBase.openQuests.First());
        Play.tap(L.item_chestKeyPickup);
        Play.use(0, L.placeKey);
        Play.wait(1f);
        Assert.Empty(LevelBase.openQuests);

        // With door and bridge open, blocks set to the alternating pattern open the flap over note 3.
        foreach (Element e in g(3, 6, 7, 8, 9, 15, 17, 19, 21, 22, 23, 24, 25)) {
            Play.tap(e);
        }
        Play.wait(4f);
        Play.takeNote(L.note3);
        Assert.Equal(7, PlayerSave.current.notesCollected[4]);

        Play.finish(L.portal);
        Play.wait(3f);
        Assert.Contains("MainMenu", EngineHost.LoadedScenes);
    }
}
