// Stand-in for the Unity engine, written for this game's calls: the frame loop, and EngineHost, the
// small surface that the host (example/ and tests/) drives it with.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static string buildingScene = string.Empty;

        internal static void destroyNow(Object obj)
        {
            if (obj.destroyed) {
                return;
            }
            if (obj is GameObject go) {
                foreach (Transform child in go.transform.children.ToList()) {
                    destroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToList()) {
                    destroyNow(c);
                }
                go.transform.parent?.children.Remove(go.transform);
                allObjects.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Component c) {
                if (c is MonoBehaviour behaviour && behaviour.awoken) {
                    behaviour.invoke("OnDestroy");
                }
                c.destroyed = true;
                if (!(c is Transform)) {
                    c.gameObject.components.Remove(c);
                }
            }
            else {
                obj.destroyed = true;
            }
        }
    }

    /// <summary>
    /// The host's part: runs frames, sets the input and the screen, registers scene builders and reads
    /// what the game loaded, opened and logged.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();

        /// <summary>Every scene name the game loaded, in order.</summary>
        public static readonly List<string> LoadedScenes = new List<string>();

        /// <summary>Every address given to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Every line written through Debug.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Every analytics event name sent.</summary>
        public static readonly List<string> AnalyticsEvents = new List<string>();

        /// <summary>Whether Debug lines are also written to the console.</summary>
        public static bool EchoLog = true;

        /// <summary>Folder that Resources.Load reads from; by default Resources/ beside the program.</summary>
        public static string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Registers the code that builds a scene when the game loads it by name.</summary>
        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// <summary>Builds a registered scene, as the engine does when it opens the game on it.</summary>
        public static void LoadScene(string name) { SceneManagement.SceneManager.LoadScene(name); }

        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetMouse(Vector2 position) { Input.mousePosition = new Vector3(position.x, position.y, 0f); }

        public static void SetMouseButton(int button, bool down) { Input.hostButtons[button] = down; }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) {
                Input.hostKeys.Add(key);
            }
            else {
                Input.hostKeys.Remove(key);
            }
        }

        /// <summary>
        /// Runs one frame: Start for behaviours that have not started, Update, OnGUI, audio, then the
        /// objects destroyed during the frame.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.beginFrame();
            List<MonoBehaviour> behaviours = activeBehaviours();
            foreach (MonoBehaviour b in behaviours) {
                if (!b.started && !b.destroyed && b.isActiveAndEnabled) {
                    b.started = true;
                    b.invoke("Start");
                }
            }
            foreach (MonoBehaviour b in behaviours) {
                if (!b.destroyed && b.isActiveAndEnabled) {
                    b.invoke("Update");
                }
            }
            foreach (MonoBehaviour b in behaviours) {
                if (!b.destroyed && b.isActiveAndEnabled) {
                    b.invoke("OnGUI");
                }
            }
            foreach (AudioSource source in Engine.allObjects.SelectMany(o => o.components).OfType<AudioSource>().ToList()) {
                source.advance(deltaTime);
            }
            flushDestroyed();
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = (int)Math.Round(seconds / deltaTime);
            for (int i = 0; i < frames; i++) {
                Frame(deltaTime);
            }
        }

        /// <summary>
        /// Destroys the objects of every scene and clears input, logs and cached resources. Objects
        /// kept by DontDestroyOnLoad stay, as they do for the whole run of the game, and so Time.time
        /// goes on from where it is: it never goes back across scene loads.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in Engine.allObjects.Where(o => o.transform.parent == null && !o.dontDestroyOnLoad).ToList()) {
                Engine.destroyNow(go);
            }
            Engine.pendingDestroy.Clear();
            sceneBuilders.Clear();
            SceneManagement.SceneManager.loaded.Clear();
            LoadedScenes.Clear();
            OpenedUrls.Clear();
            Log.Clear();
            AnalyticsEvents.Clear();
            Resources.cache.Clear();
            Time.deltaTime = 0f;
            Input.reset();
            EventSystems.EventSystem.current = null;
        }

        internal static void flushDestroyed()
        {
            while (Engine.pendingDestroy.Count > 0) {
                List<Object> pending = Engine.pendingDestroy.ToList();
                Engine.pendingDestroy.Clear();
                foreach (Object obj in pending) {
                    Engine.destroyNow(obj);
                }
            }
        }

        private static List<MonoBehaviour> activeBehaviours()
        {
            return Engine.allObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static readonly bool[] hostButtons = new bool[3];
        private static readonly bool[] current = new bool[3];
        private static readonly bool[] previous = new bool[3];
        internal static readonly HashSet<KeyCode> hostKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> currentKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButton(int button) { return current[button]; }

        public static bool GetMouseButtonDown(int button) { return current[button] && !previous[button]; }

        public static bool GetMouseButtonUp(int button) { return !current[button] && previous[button]; }

        public static bool GetKeyDown(KeyCode key) { return currentKeys.Contains(key) && !previousKeys.Contains(key); }

        internal static void beginFrame()
        {
            for (int i = 0; i < current.Length; i++) {
                previous[i] = current[i];
                current[i] = hostButtons[i];
            }
            previousKeys = currentKeys;
            currentKeys = new HashSet<KeyCode>(hostKeys);
        }

        internal static void reset()
        {
            Array.Clear(hostButtons, 0, 3);
            Array.Clear(current, 0, 3);
            Array.Clear(previous, 0, 3);
            hostKeys.Clear();
            currentKeys.Clear();
            previousKeys.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public static class Debug
    {
        public static void Log(object message) { write(message); }

        public static void LogWarning(object message) { write(message); }

        public static void LogError(object message) { write(message); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        private static void write(object message)
        {
            string line = message?.ToString() ?? "Null";
            EngineHost.Log.Add(line);
            if (EngineHost.EchoLog) {
                Console.WriteLine(line);
            }
        }
    }

    public static class Application
    {
        public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-save");

        public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>Seeds the generator, so a run can be repeated.</summary>
        public static void InitState(int seed) { generator = new System.Random(seed); }

        /// <summary>An integer from min (inclusive) to max (exclusive).</summary>
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

        /// <summary>A float from min to max, both inclusive.</summary>
        public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }

        public static Vector3 insideUnitSphere {
            get {
                while (true) {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) {
                        return v;
                    }
                }
            }
        }
    }

    public static class GUI
    {
        /// <summary>Draws nothing; a button here is never clicked.</summary>
        public static bool Button(Rect position, string text) { return false; }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            EngineHost.AnalyticsEvents.Add(customEventName);
            return AnalyticsResult.Ok;
        }
    }
}
