/*
 * Tests notes through taps on level 9 and level 5: the save bit, the fly-to-screen motion, the
 * panel texts, the note button and notes menu, and hiding on restart. assertPanel compares the
 * four text fields of a Note against expected strings, with the date fixed to level 9's.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Notes through the real input path: a tapped note flies to the screen, its panel opens with the
/// level's texts and its bit is saved; the panel closes, the menu lists the notes found, and a
/// found note is gone when the level starts again.
/// </summary>
public class NoteTests
{
    static InGameUI ui() { return SceneBuilder.canvas.GetComponent<InGameUI>(); }

    static void assertPanel(Note note, string count, string text, string footer)
    {
        Assert.Equal(count, note.count.text);
        Assert.Equal("Level 9 note date", note.date.text);
        Assert.Equal(text, note.text.text);
        Assert.Equal(footer, note.footer.text);
    }

    [Fact]
    public void ATappedNoteFliesToTheScreenAndOpensItsPanelUntilClosed()
    {
        Play.start(9);
        GameObject note1 = LevelBase9.note1.gameObject;
        Transform quad = SceneBuilder.mainCamera.transform.Find("ScreenQuad");
        float before = Vector3.Distance(note1.transform.position, quad.position);
        Play.tap(LevelBase9.note1);
        // notesCollected is indexed by level minus one, so 8 is level 9. note1 sets bit 1, and
        // note3 later brings the mask to 5, so note3 is bit 4.
        Assert.Equal(1, PlayerSave.current.notesCollected[8]);
        Assert.True(InGameUI.note.gameObject.activeSelf);
        assertPanel(InGameUI.note, "1/3", "Level 9 note 1 text", "");
        Assert.True(InventoryTests.playing(AudioLib.notePickup));
        Play.wait(0.2f);
        // The note moves toward the ScreenQuad child of the main camera, arrives by 0.6 s, and
        // stays active until it is hidden after another 0.5 s.
        float mid = Vector3.Distance(note1.transform.position, quad.position);
        Assert.True(mid > 0.1f && mid < before, "on its way");
        Play.wait(0.4f);
        Assert.True(Vector3.Distance(note1.transform.position, quad.position) < 0.01f, "at the screen quad");
        Assert.True(note1.activeSelf);
        Play.wait(0.5f);
        Assert.False(note1.activeSelf);

        // The open panel holds back taps on the level; closed, it lets them through.
        Play.tap(LevelBase9.item_doorKey);
        Assert.Null(CameraControls.inventory[0]);
        // noteClose disables the text at once, and the panel object is deactivated within 0.7 s.
        ui().noteClose();
        Assert.False(InGameUI.note.text.enabled);
        Play.wait(0.7f);
        Assert.False(InGameUI.note.gameObject.activeSelf);
        Play.tap(LevelBase9.item_doorKey);
        Assert.NotNull(CameraControls.inventory[0]);

        Play.tap(LevelBase9.note3);
        Assert.Equal(5, PlayerSave.current.notesCollected[8]);
        // Only note 3's panel shows a footer.
        assertPanel(InGameUI.note, "3/3", "Level 9 note 3 text", "Level 9 coordinates");
    }

    [Fact]
    public void TheMenuListsFoundNotesAndFoundNotesStayHiddenOnRestart()
    {
        Play.start(9);
        Play.tap(LevelBase9.note2);
        Play.wait(1.2f);
        ui().noteClose();
        Play.wait(0.7f);
        // The note button counts found notes over the level's total. In the menu, missing entries
        // show notFound, and found ones show their text and date.
        Assert.Equal("(1/3)", ui().noteButton.text);
        ui().menuNotes();
        Note[] menu = InGameUI.notesMenu;
        Assert.True(menu[0].notFound.enabled && !menu[0].text.enabled);
        Assert.True(!menu[1].notFound.enabled && menu[1].text.enabled && menu[1].date.enabled);
        assertPanel(menu[1], "2/3", "Level 9 note 2 text", "");
        Assert.True(menu[2].notFound.enabled);

        // restart keeps the save, so note2's bit hides it and deactivates it, while the notes not
        // yet taken stay visible.
        Play.restart(9);
        Assert.True(LevelBase9.note1.gameObject.activeSelf);
        Assert.False(LevelBase9.note2.visible);
        Assert.False(LevelBase9.note2.gameObject.activeSelf);
        Assert.True(LevelBase9.note3.visible);
    }

    [Fact]
    public void LevelsFiveAndSixReadEachOthersNoteTexts()
    {
        Play.start(5);
        // Level 5's note shows level 6's date and text but sets the bit in index 4, level 5's own
        // mask.
        Play.tap(LevelBase5.note1);
        Assert.Equal("Level 6 note date", InGameUI.note.date.text);
        Assert.Equal("Level 6 note 1 text", InGameUI.note.text.text);
        Assert.Equal(1, PlayerSave.current.notesCollected[4]);
    }
}
