using UnityEngine;

/// <summary>
/// Plays a level's scene as a person does, through the real input path: a tap is the mouse down
/// over the element as the camera sees it, a frame, the mouse up; a drag moves the mouse between
/// frames; waiting runs frames. Shared by every test that plays a level.
/// </summary>
public static class Play
{
    /// <summary>
    /// Starts the level from a fresh engine and save, past its opening fade. A test's own scene
    /// data goes in through edit, run once the scene is built and before the level starts.
    /// </summary>
    public static void start(int levelId, System.Action edit = null)
    {
        SceneBuilder.reset();
        EngineHost.EchoLog = false;
        SceneBuilder.load(levelId);
        edit?.Invoke();
        wait(2f);
    }

    /// <summary>Starts the level again from a fresh engine on the same save, as a later visit does.</summary>
    public static void restart(int levelId)
    {
        PlayerSave save = PlayerSave.current;
        SceneBuilder.reset();
        PlayerSave.current = save;
        SceneBuilder.load(levelId);
        wait(2f);
    }

    public static void tap(string name) { tapAt(SceneBuilder.screenPoint(name)); }

    public static void tap(Element element) { tapAt(SceneBuilder.screenPoint(element)); }

    public static void tapAt(Vector2 point)
    {
        EngineHost.SetMouse(point);
        EngineHost.SetMouseButton(0, true);
        EngineHost.Frame();
        EngineHost.SetMouseButton(0, false);
        EngineHost.Frame();
    }

    /// <summary>Presses on the element and moves the finger by delta (pixels) over the given frames.</summary>
    public static void drag(Element element, Vector2 delta, int frames = 10) { dragAt(SceneBuilder.screenPoint(element), delta, frames); }

    public static void dragAt(Vector2 from, Vector2 delta, int frames = 10)
    {
        EngineHost.SetMouse(from);
        EngineHost.SetMouseButton(0, true);
        EngineHost.Frame();
        for (int i = 1; i <= frames; i++) {
            EngineHost.SetMouse(from + delta * ((float)i / frames));
            EngineHost.Frame();
        }
        EngineHost.SetMouseButton(0, false);
        EngineHost.Frame();
    }

    /// <summary>Presses on the element and holds the finger still for the given time before lifting it.</summary>
    public static void hold(Element element, float seconds)
    {
        EngineHost.SetMouse(SceneBuilder.screenPoint(element));
        EngineHost.SetMouseButton(0, true);
        EngineHost.Frame();
        wait(seconds);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Frame();
    }

    public static void wait(float seconds) { EngineHost.Run(seconds); }

    /// <summary>Taps the inventory slot (selects or deselects its item).</summary>
    public static void tapSlot(int slot) { tapAt(InGameUI.slots[slot].GetComponent<RectTransform>().position); }

    /// <summary>Uses the item in the slot on the element: selects it unless it is selected, then taps the element.</summary>
    public static void use(int slot, Element target)
    {
        if (CameraControls.selectedItemIndex != slot) {
            tapSlot(slot);
        }
        tap(target);
    }

    /// <summary>
    /// Checks that the quest is the next one open, plays the moves and checks that they solved it.
    /// </summary>
    public static void solve(string quest, System.Action moves)
    {
        Xunit.Assert.Equal(quest, LevelBase.openQuests[0]);
        moves();
        Xunit.Assert.DoesNotContain(quest, LevelBase.openQuests);
    }

    /// <summary>Taps a note, waits for it to open and closes it with the note button's action (the stand-in's Button has no click).</summary>
    public static void takeNote(Element note)
    {
        tap(note);
        wait(1.5f);
        SceneBuilder.canvas.GetComponent<InGameUI>().noteClose();
        wait(1f);
    }

    /// <summary>Takes the note: its bit is then set in the level's collected mask and the panel is closed.</summary>
    public static void takeNote(Element note, int bit)
    {
        takeNote(note);
        Xunit.Assert.Equal(bit, PlayerSave.current.notesCollected[Menu.lastLevel - 1] & bit);
        Xunit.Assert.False(InGameUI.note.gameObject.activeSelf);
    }

    /// <summary>Taps the portal: the level ends and is saved as finished.</summary>
    public static void finish(Element portal)
    {
        tap(portal);
        Xunit.Assert.True(CameraControls.levelEndTimestamp > 0f);
        Xunit.Assert.Equal(1, PlayerSave.current.levelFinished[Menu.lastLevel - 1]);
    }

    /// <summary>The view on top of the camera stack.</summary>
    public static CameraControls.EscapeCamera view { get { return CameraControls.cameraStack[CameraControls.cameraStack.Count - 1]; } }

    /// <summary>The back button's action (the stand-in's Button has no click), then frames until the move ends.</summary>
    public static void back() { SceneBuilder.canvas.GetComponent<InGameUI>().back(); wait(2f); }

    /// <summary>A drag from the empty strip below the grid (above it when dragging down), where no element is.</summary>
    public static void dragEmpty(Vector2 delta) { dragAt(new Vector2(SceneBuilder.ScreenWidth / 2f, delta.y < 0f ? 1135f : 140f), delta); }
}
