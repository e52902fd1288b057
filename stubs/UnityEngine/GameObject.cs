// Stand-in for the Unity engine, written for this game's calls: a GameObject with its components,
// tag, layer and active state, found by name or tag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dontDestroyOnLoad;
        internal string sceneName;
        internal bool isAsset;
        private Transform transformValue;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        /// <summary>An object of the scene, or (not in the scene) an asset such as a loaded prefab.</summary>
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            sceneName = Engine.buildingScene;
            transformValue = new Transform();
            transformValue.attach(this);
            isAsset = !inScene;
            if (inScene) {
                Engine.allObjects.Add(this);
            }
        }

        public Transform transform { get { return transformValue; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy {
            get { return !isAsset && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) {
                return;
            }
            activeSelfValue = value;
            if (value) {
                awakeTree();
            }
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public Component AddComponent(Type type)
        {
            Component component = type == typeof(RectTransform) ? transform.toRectTransform() : (Component)Activator.CreateInstance(type);
            if (!(component is RectTransform)) {
                component.attach(this);
            }
            if (activeInHierarchy) {
                component.awake();
            }
            return component;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeSelf) {
                return;
            }
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children) {
                collect(child.gameObject, includeInactive, found);
            }
        }

        /// <summary>
        /// Calls the named method, with the parameter if it takes one, on every MonoBehaviour of this
        /// object and its active children.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            // The options argument is ignored, so a broadcast that reaches no method of that name
            // passes silently even with RequireReceiver; Unity reports an error in that case.
            if (!activeInHierarchy) {
                return;
            }
            foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>()) {
                behaviour.invoke(methodName, parameter);
            }
        }

        /// <summary>The first active object with this name; a path "a/b" walks down from a root object.</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            if (path.Length > 1) {
                GameObject root = Engine.allObjects.FirstOrDefault(o => o.transform.parent == null && o.name == path[0] && o.activeInHierarchy);
                Transform found = root?.transform.Find(string.Join("/", path.Skip(1)));
                return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
            }
            return Engine.allObjects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined finds nothing and gives null in this stub, whereas Unity
            // throws an exception for a tag that is not declared.
            return Engine.allObjects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        }

        internal void setTransform(Transform t) { transformValue = t; }

        internal void awakeTree()
        {
            if (!activeInHierarchy) {
                return;
            }
            foreach (Component c in components.ToList()) {
                c.awake();
            }
            foreach (Transform child in transform.children.ToList()) {
                child.gameObject.awakeTree();
            }
        }
    }
}
