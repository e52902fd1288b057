// Stand-in for the Unity engine, written for this game's calls: Resources.Load reading the files
// under the Resources folder (WAV clips, text and binary assets, mixers and prefab placeholders), and the
// SceneManager loading the scenes that the host registered as builders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>
        /// The asset at path (without extension) under the resources folder, or null. A .prefab file
        /// is a placeholder listing the component types of its root object, one a line.
        /// </summary>
        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out Object cached)) {
                return cached;
            }
            string folder = Path.Combine(EngineHost.ResourcesPath, Path.GetDirectoryName(path) ?? string.Empty);
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
            Object asset = null;
            switch (file == null ? string.Empty : Path.GetExtension(file)) {
                case ".wav":
                    asset = AudioClip.fromWav(Path.GetFileName(path), File.ReadAllBytes(file));
                    break;
                case ".txt":
                case ".bytes":
                    asset = new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
                    break;
                case ".mixer":
                    asset = AudioMixer.fromText(Path.GetFileName(path), File.ReadAllLines(file));
                    break;
                case ".prefab":
                    asset = prefab(Path.GetFileName(path), File.ReadAllLines(file));
                    break;
            }
            if (asset != null) {
                cache[path] = asset;
            }
            return asset;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        private static GameObject prefab(string name, string[] lines)
        {
            GameObject go = new GameObject(name, false);
            foreach (string line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))) {
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(line) ?? a.GetType("UnityEngine." + line)).FirstOrDefault(t => t != null);
                go.AddComponent(type);
            }
            return go;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;

        public bool IsValid() { return name != null && SceneManager.loaded.Contains(name); }
    }

    public static class SceneManager
    {
        internal static readonly List<string> loaded = new List<string>();

        public static Scene GetSceneByName(string name) { return new Scene { name = name }; }

        /// <summary>
        /// Loads a scene at once: Single mode destroys the objects of the other scenes at the end of
        /// the frame (those kept by DontDestroyOnLoad stay); a scene the host registered is built now.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            EngineHost.LoadedScenes.Add(sceneName);
            if (mode == LoadSceneMode.Single) {
                foreach (GameObject go in Engine.allObjects.Where(o => o.transform.parent == null && !o.dontDestroyOnLoad).ToList()) {
                    Object.Destroy(go);
                }
                loaded.Clear();
            }
            loaded.Add(sceneName);
            if (EngineHost.sceneBuilders.TryGetValue(sceneName, out Action build)) {
                string previous = Engine.buildingScene;
                Engine.buildingScene = sceneName;
                try {
                    build();
                }
                finally {
                    Engine.buildingScene = previous;
                }
            }
        }
    }
}
