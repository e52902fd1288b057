/*
 * Drives the inventory through simulated taps, mouse input and frame steps, then checks the static
 * state of CameraControls, the slot images in InGameUI and the item models under the main camera.
 * Each test starts its own level with Play.start and reads the slots through ids, which gives each
 * slot's itemId or -1 when empty, and checks sounds through playing. The drag test sets the static
 * CameraControls.inventoryMode to 0 and puts it back to 1 in a finally block, so the mode cannot
 * carry over into later tests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Items through the real input path: tapping an item takes it into the first free slot, a slot
/// tap selects or deselects it, the selected item is used on its target, and with inventoryMode 0
/// it is dragged there from its slot.
/// </summary>
public class InventoryTests
{
    /// <summary>
    /// The slot's transform position, cut to x and y, is the point the tests tap or press for that
    /// slot.
    /// </summary>
    static Vector2 slot(int i) { return InGameUI.slots[i].transform.position; }

    /// <summary>Whether a source is playing one of the clips now.</summary>
    public static bool playing(LoadedAudioClip[] clips)
    {
        // Looks at each active AudioSource, so the check holds whichever source plays the clip;
        // FinishTests also uses it for the portal sound.
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && clips.Any(c => c.clip == s.clip));
    }

    /// <summary>
    /// A snapshot by slot, with -1 for an empty slot, so a gap left by a used item stays visible,
    /// as in {0, 2, -1, -1, -1, -1}.
    /// </summary>
    static int[] ids() { return CameraControls.inventory.Select(i => i == null ? -1 : i.itemId).ToArray(); }

    [Fact]
    public void TappedItemsFillSlotsInOrderEaseInAndASeventhIsRefused()
    {
        Play.start(12);
        // Five items tapped in turn come out as ids 4, 5, 6, 8, 9 in tap order, which shows each
        // one lands in the first free slot.
        Element[] taken = { LevelBase12.item_symbol2, LevelBase12.item_symbol3, LevelBase12.item_symbol4, LevelBase12.item_symbol6, LevelBase12.item_raiserPickup };
        foreach (Element e in taken) {
            Vector3 scenePose = e.gameObject.transform.position;
            Play.tap(e);
            // With no gaps yet, the last filled slot holds the item just taken.
            Item item = CameraControls.inventory.Last(i => i != null);
            Assert.True(Vector3.Distance(scenePose, item.gameObject.transform.position) < 0.5f, "the copy starts at the scene item");
            Assert.False(e.visible);
        }
        Assert.True(playing(AudioLib.itemPickup));
        Assert.Equal(new[] { 4, 5, 6, 8, 9, -1 }, ids());
        // 0.6 s lets every ease-in finish before the end positions are checked.
        Play.wait(0.6f);
        for (int i = 0; i < 5; i++) {
            Transform t = CameraControls.inventory[i].gameObject.transform;
            Assert.Same(SceneBuilder.mainCamera.transform.Find("ItemsGame").GetChild(i), t.parent);
            // The target is looked up in itemTransforms by the item's id, not by the slot index.
            Assert.True(Vector3.Distance(LevelBase.itemTransforms[ids()[i]].position, t.localPosition) < 0.001f, "eased into slot " + i);
        }

        // A sixth fills the last slot; a seventh, in either form, changes nothing.
        Assert.True(CameraControls.takeItem(LevelBase12.item_ringKeyPickup, 2));
        // Both the element form and the id-only form return false when all six slots are full, and
        // the refused scene element stays visible.
        Assert.False(CameraControls.takeItem(LevelBase12.item_bp4, 1));
        Assert.False(CameraControls.takeItem(1));
        Assert.Equal(new[] { 4, 5, 6, 8, 9, 2 }, ids());
        Assert.True(LevelBase12.item_bp4.visible);
    }

    [Fact]
    public void TheEnumFormShowsTheLevelsInventoryModel()
    {
        Play.start(10);
        Vector3 scenePose = LevelBase10.item_plank.gameObject.transform.position;
        Play.tap(LevelBase10.item_plank);
        Item item = CameraControls.inventory[0];
        Assert.True(Vector3.Distance(scenePose, item.gameObject.transform.position) < 0.5f, "the copy starts at the scene item");
        Assert.Equal(2, item.itemId);
        // The inventory model is a copy of item_plankInventory rather than of the tapped plank,
        // and it gets item id 2.
        Assert.StartsWith("item_plankInventory", item.gameObject.name);
        Assert.False(LevelBase10.item_plank.visible);
        Assert.True(LevelBase10.item_plankInventory.visible, "the model it was copied from stays");
    }

    [Fact]
    public void ASelectedItemIsUsedOnItsTargetAndItsSlotFreed()
    {
        Play.start(9);
        Play.tap(LevelBase9.item_chestKeyPickup);
        Play.tap(LevelBase9.item_Sticks);
        Play.tapAt(slot(0));
        Assert.Equal(0, CameraControls.selectedItemIndex);
        Assert.True(playing(AudioLib.itemSelect));
        // After 0.2 s the selected slot's image is fully opaque and turned away from its rest
        // rotation.
        Play.wait(0.2f);
        Image image = InGameUI.slots[0].GetComponent<Image>();
        Assert.Equal(1f, image.color.a);
        Assert.NotEqual(Quaternion.identity, image.transform.localRotation);
        Play.tapAt(slot(0));
        Assert.Equal(-1, CameraControls.selectedItemIndex);
        Assert.True(playing(AudioLib.itemDeselect));
        Play.wait(0.2f);
        // Deselecting fades the slot back to alpha 0.4, compared to three decimals.
        Assert.Equal(0.4f, image.color.a, 3);

        // The sticks don't fit the key's place; the key does.
        Play.tapAt(slot(1));
        // With the sticks in slot 1 selected, the key's place ignores the tap and the portal stays
        // unusable.
        Play.tap(LevelBase9.placeKey);
        Assert.False(LevelBase9.portal.usable);
        // Tapping another slot moves the selection straight to it, without a deselect in between.
        Play.tapAt(slot(0));
        Assert.Equal(0, CameraControls.selectedItemIndex);
        // A correct use empties the item's slot, clears the selection to -1 and closes the UseKey
        // quest.
        Play.tap(LevelBase9.placeKey);
        Assert.True(LevelBase9.portal.usable);
        Assert.True(LevelBase9.chestKey.visible);
        Assert.Null(CameraControls.inventory[0]);
        Assert.Equal(-1, CameraControls.selectedItemIndex);
        Assert.DoesNotContain("UseKey", LevelBase.openQuests);

        // The freed slot is the first free one again.
        Play.tap(LevelBase9.item_doorKey);
        // The door key takes the freed slot 0 ahead of the sticks in slot 1.
        Assert.Equal(new[] { 0, 2, -1, -1, -1, -1 }, ids());
    }

    [Fact]
    public void WithoutASelectionTheTargetIgnoresTheTap()
    {
        Play.start(9);
        Play.tap(LevelBase9.item_chestKeyPickup);
        Play.tap(LevelBase9.placeKey);
        Assert.False(LevelBase9.portal.usable);
        Assert.NotNull(CameraControls.inventory[0]);
    }

    [Fact]
    public void InDragModeTheItemIsDraggedFromItsSlotOntoTheTarget()
    {
        Play.start(9);
        CameraControls.inventoryMode = 0;
        try {
            Play.tap(LevelBase9.item_chestKeyPickup);
            // The item must finish easing into its slot before the drag begins at the slot.
            Play.wait(0.6f);
            Vector2 target = SceneBuilder.screenPoint(LevelBase9.placeKey);
            EngineHost.SetMouse(slot(0));
            EngineHost.SetMouseButton(0, true);
            // One frame with the button down over slot 0 is enough to start dragging that slot.
            EngineHost.Frame();
            Assert.Equal(0, CameraControls.draggingItemIndex);
            for (int i = 1; i <= 30; i++) {
                // Thirty frames move the mouse in a straight line, i / 30 of the way each time, so
                // the last frame sits exactly on the target point.
                EngineHost.SetMouse(slot(0) + (target - slot(0)) * (i / 30f));
                EngineHost.Frame();
            }
            Play.wait(0.3f);
            Vector3 onScreen = SceneBuilder.mainCamera.GetComponent<Camera>().WorldToScreenPoint(CameraControls.inventory[0].gameObject.transform.position);
            Assert.True(Vector3.Distance(target, new Vector3(onScreen.x, onScreen.y)) < 2f, "the item is under the finger");
            EngineHost.SetMouseButton(0, false);
            EngineHost.Frame();
            // Released, it eases back into its slot from where it was dropped. (The level checks
            // its items on Up, which a drag this long never sends, so the key stays unused.)
            Item item = CameraControls.inventory[0];
            Assert.Equal(-1, CameraControls.draggingItemIndex);
            // Right after release the model's local position equals its originalPosition, the
            // point from which it eases back.
            Assert.True(Vector3.Distance(item.originalPosition, item.gameObject.transform.localPosition) < 0.01f);
            Play.wait(0.6f);
            Assert.True(Vector3.Distance(LevelBase.itemTransforms[1].position, item.gameObject.transform.localPosition) < 0.001f);
        }
        finally {
            // Restores the mode the other tests expect, even when an assert above fails.
            CameraControls.inventoryMode = 1;
        }
    }
}
