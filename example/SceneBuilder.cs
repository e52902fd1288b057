using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds a level's scene and the GameUI scene in code, as Unity builds them from scene files, and
/// registers both with the stand-in engine. The layout: every camera element (cam*, *Via,
/// autoCamera) sits at the origin facing +z, so the main camera, once it reaches any of them,
/// looks at a grid of all the other elements, one per cell of the screen's middle; the UI keeps
/// to the screen's edges. All elements share the camera group, so every camera sees every element.
/// </summary>
public static class SceneBuilder
{
    public const int ScreenWidth = 720, ScreenHeight = 1280;
    /// <summary>The group of every camera, held by every element's instance.</summary>
    public const int CameraGroup = 1;
    /// <summary>Field of view CameraControls picks for this screen (ratio 0.5625).</summary>
    const float Fov = 82f, GridDepth = 20f, FrameDepth = 1.25f;
    /// <summary>The grid's screen rectangle, in pixels: clear of the slots below and the buttons above.</summary>
    static readonly Rect GridArea = new Rect(40f, 180f, 640f, 920f);

    public static GameObject level, mainCamera, canvas;

    /// <summary>
    /// A fresh start: the scenes cleared (EngineHost.Reset) and a new save, not the file a former
    /// run wrote.
    /// </summary>
    public static void reset()
    {
        EngineHost.Reset();
        PlayerSave.current = new PlayerSave();
    }

    /// <summary>Registers the level's scene ("Level" + id) and GameUI, and loads the level as the engine opens it.</summary>
    public static void load(int levelId)
    {
        EngineHost.RegisterScene("GameUI", buildGameUI);
        EngineHost.RegisterScene("Level" + levelId, () => buildLevel(levelId));
        EngineHost.LoadScene("Level" + levelId);
    }

    /// <summary>The element's screen point as the main camera sees it now (z: depth).</summary>
    public static Vector3 screenPoint(string name)
    {
        return Camera.main.WorldToScreenPoint(level.transform.Find(name).position);
    }

    public static Vector3 screenPoint(Element element)
    {
        return Camera.main.WorldToScreenPoint(element.gameObject.transform.position);
    }

    public static bool isCamera(string name)
    {
        return (name.StartsWith("cam") && !name.EndsWith("Zoom")) || name.EndsWith("Via") || name == "autoCamera";
    }

    /// <summary>The level's element names: LevelBaseN's Element fields, then the members of its lists.</summary>
    public static List<string> elementNames(int levelId)
    {
        Type levelBase = typeof(CameraControls).Assembly.GetType("LevelBase" + levelId);
        FieldInfo[] fields = levelBase.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
        List<string> names = fields.Where(f => f.FieldType == typeof(Element)).Select(f => f.Name).ToList();
        foreach (FieldInfo list in fields.Where(f => f.FieldType == typeof(Element[]) && f.Name.EndsWith("List"))) {
            string prefix = list.Name.Substring(0, list.Name.Length - "List".Length);
            int count = LevelTables.levels[levelId].lists[prefix];
            names.AddRange(Enumerable.Range(1, count).Select(i => prefix + i).Where(n => !names.Contains(n)));
        }
        return names;
    }

    static void buildLevel(int levelId)
    {
        EngineHost.SetScreenSize(ScreenWidth, ScreenHeight);
        LevelTables.Table table = LevelTables.levels[levelId];
        List<string> names = elementNames(levelId);

        level = new GameObject("Level");
        level.tag = "Level";
        LevelContainer container = level.AddComponent<LevelContainer>();
        container.levelId = levelId;

        Mesh cube = cubeMesh();
        Material material = new Material(Shader.Find("Standard")) { name = "Default" };
        List<string> gridNames = names.Where(n => !isCamera(n) && !table.places.ContainsKey(n) && !table.lasers.ContainsKey(n)).ToList();
        int columns = (int)Math.Ceiling(Math.Sqrt(gridNames.Count * GridArea.width / GridArea.height));
        int rows = (int)Math.Ceiling(gridNames.Count / (float)Math.Max(columns, 1));
        float cell = Math.Min(GridArea.width / Math.Max(columns, 1), GridArea.height / Math.Max(rows, 1));
        float tan = Mathf.Tan(Fov * 0.5f * Mathf.Deg2Rad);
        // The cube is a third of a cell wide on the screen.
        float size = cell / 3f / (ScreenHeight * 0.5f) * tan * GridDepth;

        List<Instance> instances = new List<Instance>();
        foreach (string name in names) {
            GameObject obj = new GameObject(name);
            obj.transform.SetParent(level.transform, false);
            obj.AddComponent<MeshFilter>().sharedMesh = cube;
            obj.AddComponent<MeshRenderer>().sharedMaterial = material;
            BoxCollider collider = obj.AddComponent<BoxCollider>();
            obj.AddComponent<LevelObjectId>();
            Instance instance = new Instance {
                identifier = name, originalName = name, parent = string.Empty, groups = new[] { CameraGroup },
                frames = new ObjectFrame[0], tags = table.tags.TryGetValue(name, out Tag[] tags) ? tags : new Tag[0],
            };
            if (isCamera(name)) {
                // A camera reference faces along its local -x: this turns the main camera to +z. Its
                // box is off, or every tap would hit the camera it stands in.
                obj.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
                collider.enabled = false;
            }
            else if (table.places.ContainsKey(name) || table.lasers.ContainsKey(name)) {
                // Set apart with no frames, so a state change leaves it where it is. A laser hangs
                // from its ball at its centre, its box off: its beam is not a thing to hit.
                obj.transform.localScale = Vector3.one * size;
                obj.transform.localPosition = table.places.ContainsKey(name) ? table.places[name] : Vector3.zero;
                collider.enabled = table.places.ContainsKey(name);
            }
            else {
                // Cell centres row by row from the top left; the element's state moves it straight
                // away from the camera, so it stays at its screen point.
                int index = gridNames.IndexOf(name);
                float sx = GridArea.x + (index % columns + 0.5f) * cell, sy = GridArea.y + GridArea.height - (index / columns + 0.5f) * cell;
                Vector3 position = new Vector3((sx / ScreenWidth * 2f - 1f) * tan * ScreenWidth / ScreenHeight, (sy / ScreenHeight * 2f - 1f) * tan, 1f) * GridDepth;
                obj.transform.localPosition = position;
                obj.transform.localScale = Vector3.one * size;
                instance.frames = new[] {
                    new ObjectFrame { position = position, rotation = Quaternion.identity, scale = Vector3.one * size },
                    new ObjectFrame { position = position * FrameDepth, rotation = Quaternion.identity, scale = Vector3.one * size },
                };
            }
            instances.Add(instance);
        }
        container.levelData = new LevelData { instances = instances.ToArray() };
        foreach (KeyValuePair<string, string> laser in table.lasers) {
            Transform beam = level.transform.Find(laser.Key);
            beam.SetParent(level.transform.Find(laser.Value), false);
            beam.localScale = Vector3.one;
        }
        foreach (KeyValuePair<string, string> crane in table.cranes) {
            level.transform.Find(crane.Key).SetParent(level.transform.Find(crane.Value), true);
        }

        // Objects that level scripts find by name.
        new GameObject("PParticlesSand").AddComponent<ParticleSystem>();

        // The main camera and what CameraControls is connected to; its fields are set before it wakes.
        mainCamera = new GameObject("Main Camera");
        mainCamera.SetActive(false);
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>().fieldOfView = Fov;
        CameraControls controls = mainCamera.AddComponent<CameraControls>();
        GameObject itemCamera = child("ItemCamera", mainCamera, Vector3.zero);
        itemCamera.AddComponent<Camera>().fieldOfView = Fov;
        controls.itemCameraConnector = itemCamera;
        // The screen quad spans the screen's height one unit ahead, so a drag over the full height
        // moves 40 drag units.
        GameObject screenQuad = child("ScreenQuad", mainCamera, Vector3.forward);
        screenQuad.layer = LayerMask.NameToLayer("ScreenQuad");
        screenQuad.transform.localScale = new Vector3(2f * tan, 2f * tan, 1f);
        screenQuad.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.01f);
        controls.screenQuadConnector = screenQuad;
        controls.itemsGameConnector = child("ItemsGame", mainCamera, Vector3.zero);
        controls.itemsWalkthroughConnector = child("ItemsWalkthrough", mainCamera, Vector3.zero);
        controls.inventorySlotsConnector = slotAnchors(controls.itemsGameConnector);
        controls.inventorySlotsConnectorWalkthrough = slotAnchors(controls.itemsWalkthroughConnector);
        mainCamera.SetActive(true);
    }

    static GameObject child(string name, GameObject parent, Vector3 localPosition)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent.transform, false);
        obj.transform.localPosition = localPosition;
        return obj;
    }

    static GameObject[] slotAnchors(GameObject items)
    {
        return Enumerable.Range(0, 6).Select(i => {
            GameObject anchor = child("Slot" + i, items, Vector3.zero);
            anchor.layer = LayerMask.NameToLayer("ItemSlot");
            return anchor;
        }).ToArray();
    }

    /// <summary>The unit cube: 24 vertices (4 per face, outward normals), 12 triangles.</summary>
    static Mesh cubeMesh()
    {
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        Vector3[] normals = { Vector3.right, -Vector3.right, Vector3.up, -Vector3.up, Vector3.forward, -Vector3.forward };
        foreach (Vector3 n in normals) {
            Vector3 u = new Vector3(n.y, n.z, n.x), v = Vector3.Cross(n, u);
            int start = vertices.Count;
            vertices.Add((n - u - v) * 0.5f);
            vertices.Add((n - u + v) * 0.5f);
            vertices.Add((n + u + v) * 0.5f);
            vertices.Add((n + u - v) * 0.5f);
            triangles.AddRange(new[] { start, start + 2, start + 1, start, start + 3, start + 2 });
        }
        Mesh mesh = new Mesh { name = "Cube" };
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateNormals();
        return mesh;
    }

    // ---- GameUI ----

    /// <summary>A UI object at a screen rectangle (overlay canvas: positions in pixels).</summary>
    static GameObject ui(string name, GameObject parent, float x, float y, float w, float h, bool active = true)
    {
        GameObject obj = new GameObject(name);
        if (parent != null) {
            obj.transform.SetParent(parent.transform, false);
        }
        RectTransform rect = obj.AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(w, h);
        rect.position = new Vector3(x, y, 0f);
        obj.SetActive(active);
        return obj;
    }

    /// <summary>An image; only buttons and slots are raycast targets.</summary>
    static GameObject image(string name, GameObject parent, float x, float y, float w, float h, bool button = false, bool active = true)
    {
        GameObject obj = ui(name, parent, x, y, w, h, active);
        obj.AddComponent<Image>().raycastTarget = button;
        if (button) {
            obj.AddComponent<Button>();
        }
        return obj;
    }

    /// <summary>A full-screen panel, hidden at first, whose image catches taps as the real panels do, so none reaches the level behind it.</summary>
    static GameObject panel(string name, GameObject parent)
    {
        GameObject obj = ui(name, parent, ScreenWidth / 2f, ScreenHeight / 2f, ScreenWidth, ScreenHeight, false);
        obj.AddComponent<Image>();
        return obj;
    }

    static Text text(string name, GameObject parent, float x, float y)
    {
        Text t = ui(name, parent, x, y, 200f, 40f).AddComponent<Text>();
        t.raycastTarget = false;
        return t;
    }

    static Note note(string name, GameObject parent, bool active)
    {
        GameObject obj = ui(name, parent, ScreenWidth / 2f, ScreenHeight / 2f, 600f, 800f);
        obj.AddComponent<CanvasGroup>();
        obj.AddComponent<Button>();
        Note n = obj.AddComponent<Note>();
        n.date = text("Date", obj, 360f, 1000f);
        n.count = text("Count", obj, 360f, 960f);
        n.text = text("Text", obj, 360f, 640f);
        n.footer = text("Footer", obj, 360f, 320f);
        n.notFound = text("NotFound", obj, 360f, 640f);
        obj.SetActive(active);
        return n;
    }

    static void buildGameUI()
    {
        float w = ScreenWidth, h = ScreenHeight;
        canvas = ui("uiCanvas", null, w / 2f, h / 2f, w, h);
        canvas.SetActive(false);
        canvas.AddComponent<Canvas>().worldCamera = null;
        canvas.AddComponent<CanvasScaler>();
        InGameUI inGameUI = canvas.AddComponent<InGameUI>();

        GameObject gameplay = ui("uiGameplay", canvas, w / 2f, h / 2f, w, h);
        gameplay.AddComponent<CanvasGroup>();
        inGameUI.gameplayScreen = gameplay;
        // Buttons along the top edge, slots along the bottom edge.
        inGameUI.backButtonRef = image("uiBack", gameplay, 60f, h - 60f, 100f, 100f, true);
        inGameUI.menuButtonRef = image("uiMenuButton", gameplay, w - 180f, h - 60f, 100f, 100f, true);
        inGameUI.helpButtonRef = image("uiHelp", gameplay, w - 60f, h - 60f, 100f, 100f, true);
        inGameUI.hintGlowRef = image("uiHintGlow", inGameUI.helpButtonRef, w - 60f, h - 60f, 100f, 100f);
        inGameUI.hintGlowRef.AddComponent<HelpGlow>();
        inGameUI.levelNameRef = text("uiLevelName", gameplay, w / 2f, h - 60f).gameObject;
        inGameUI.rotationHintX = image("uiRotationHintX", gameplay, w / 2f, h - 130f, 200f, 40f);
        inGameUI.rotationHintY = image("uiRotationHintY", gameplay, w - 30f, h / 2f, 40f, 200f);
        inGameUI.slotsRef = Enumerable.Range(0, 6).Select(i => image("uiSlot" + i, gameplay, 60f + i * 120f, 70f, 100f, 100f, true)).ToArray();
        inGameUI.tutorialDragDownRef = image("uiTutorialDragDown", gameplay, w / 2f, h / 2f, 100f, 100f);
        inGameUI.tutorialDragLeftRef = image("uiTutorialDragLeft", gameplay, w / 2f, h / 2f, 100f, 100f);
        inGameUI.tutorialDragRightRef = image("uiTutorialDragRight", gameplay, w / 2f, h / 2f, 100f, 100f);
        inGameUI.tutorialItemRef = image("uiTutorialItem", gameplay, w / 2f, h / 2f, 100f, 100f);
        inGameUI.tutorialPlaceKeyRef = image("uiTutorialPlaceKey", gameplay, w / 2f, h / 2f, 100f, 100f);

        GameObject walkthrough = ui("uiWalkthrough", canvas, w / 2f, h / 2f, w, h, false);
        inGameUI.walkthroughScreen = walkthrough;
        inGameUI.slotsWalkhtroughRef = Enumerable.Range(0, 6).Select(i => image("uiSlotWalkthrough" + i, walkthrough, 60f + i * 120f, 70f, 100f, 100f)).ToArray();
        inGameUI.pointerRef = image("uiPointer", walkthrough, w / 2f, h / 2f, 60f, 60f);
        inGameUI.fastForwardRef = image("uiFastForward", walkthrough, w - 60f, h - 180f, 100f, 100f).GetComponent<Image>();

        inGameUI.hintsScreen = panel("uiHints", canvas);
        inGameUI.coinCount = text("uiCoinCount", inGameUI.hintsScreen, w / 2f, h / 2f);
        inGameUI.watchAds = ui("uiWatchAds", inGameUI.hintsScreen, w / 2f, h / 3f, 300f, 100f);
        inGameUI.hintsBuyScreen = panel("uiHintsBuy", canvas);
        inGameUI.discount25 = ui("uiDiscount25", inGameUI.hintsBuyScreen, w / 2f, h / 2f, 200f, 100f);
        inGameUI.discount40 = ui("uiDiscount40", inGameUI.hintsBuyScreen, w / 2f, h / 3f, 200f, 100f);
        // The buy buttons' texts, each with the price of its product (named by the id's last part, as
        // Products matches the store's answers) once the store knows it.
        string[] products = { "CoinsSmall", "coins_small", "CoinsBig", "coins_big", "AllLevels", "all_levels" };
        for (int i = 0; i < products.Length; i += 2) {
            SyncPrice price = text("uiPrice" + products[i], inGameUI.hintsBuyScreen, w / 2f, h / 4f).gameObject.AddComponent<SyncPrice>();
            price.baseText = "%buy" + products[i] + "%";
            price.product = products[i + 1];
        }
        inGameUI.hintsRewatchScreen = panel("uiHintsRewatch", canvas);
        inGameUI.hintsWatchAllLevels = panel("uiHintsAllLevels", canvas);

        GameObject menu = panel("uiMenu", canvas);
        inGameUI.menuScreen = menu;
        inGameUI.menuOnScreen = ui("uiMenuOnScreen", menu, w / 2f, h / 2f, w, h);
        inGameUI.menuOffscreenLeft = ui("uiMenuOffscreenLeft", menu, -w / 2f, h / 2f, w, h);
        inGameUI.menuOffscreenRight = ui("uiMenuOffscreenRight", menu, w * 1.5f, h / 2f, w, h);
        inGameUI.menuPanelMain = ui("uiMenuPanelMain", menu, w / 2f, h / 2f, w, h);
        inGameUI.musicSetting = text("uiMusicSetting", inGameUI.menuPanelMain, w / 2f, h / 2f + 100f);
        inGameUI.soundSetting = text("uiSoundSetting", inGameUI.menuPanelMain, w / 2f, h / 2f);
        inGameUI.noteButton = text("uiNoteButtonText", ui("uiNoteButton", inGameUI.menuPanelMain, w / 2f, h / 2f - 100f, 300f, 100f), w / 2f, h / 2f - 100f);
        inGameUI.menuPanelNotes = ui("uiMenuPanelNotes", menu, w * 1.5f, h / 2f, w, h);
        inGameUI.menuNotesRef = Enumerable.Range(1, 3).Select(i => note("uiMenuNote" + i, inGameUI.menuPanelNotes, true)).ToArray();

        inGameUI.noteRef = note("uiNote", canvas, false);
        inGameUI.actionCameraFrameRef = ui("uiActionCameraFrame", canvas, w / 2f, h / 2f, w, h);
        inGameUI.actionCameraFrameRef.AddComponent<ActionCameraFrame>();
        inGameUI.actionCameraFrameRef.AddComponent<CanvasGroup>();
        inGameUI.actionCameraFrameRef.SetActive(false);
        inGameUI.loadingRef = panel("uiLoading", canvas);
        // The overlay covers the screen; CameraControls decides when it catches taps.
        inGameUI.screenOverlayRef = image("uiScreenOverlay", canvas, w / 2f, h / 2f, w, h);

        canvas.SetActive(true);
        new GameObject("uiEventSystem").AddComponent<EventSystem>();
    }
}
