// Stand-in for the Unity engine, written for this game's calls: the base of every engine object,
// with Unity's destroyed-object test, Instantiate, Destroy and the object lookups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = string.Empty;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o ? this == o : false; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }

        /// <summary>Destroys the object at the end of the frame (a GameObject with its children).</summary>
        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null)) {
                Engine.pendingDestroy.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) {
                // Any object in a tree marks its root here, so a child keeps its whole tree across
                // scene loads; Unity applies DontDestroyOnLoad only to root objects and warns for
                // others.
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are searched, so FindObjectsOfType<GameObject>() gives an empty
            // array here, while Unity returns the active GameObjects; the Type overload below does
            // handle GameObject.
            return Engine.allObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }

        /// <summary>The active objects of a type, in an array of that type.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            Object[] found = type == typeof(GameObject)
                ? Engine.allObjects.Where(o => o.activeInHierarchy).ToArray()
                : Engine.allObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Where(type.IsInstanceOfType).ToArray();
            Array typed = Array.CreateInstance(type, found.Length);
            Array.Copy(found, typed, found.Length);
            return (Object[])typed;
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Instantiate((Object)original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = (T)Instantiate((Object)original, null, false);
            Transform t = clone is GameObject g ? g.transform : (clone as Component).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            if (original is GameObject go) {
                return cloneTree(go, parent, instantiateInWorldSpace);
            }
            if (original is Component c) {
                GameObject clone = cloneTree(c.gameObject, parent, instantiateInWorldSpace);
                return clone.components[c.gameObject.components.IndexOf(c)];
            }
            if (original is Material m) {
                return new Material(m);
            }
            // Any other kind of object, such as a ScriptableObject, throws here, whereas Unity can
            // clone any Object.
            throw new ArgumentException("Instantiate: unsupported object " + original);
        }

        /// <summary>
        /// Clones a GameObject tree with its components; references inside the tree point to the clones.
        /// </summary>
        private static GameObject cloneTree(GameObject original, Transform parent, bool worldSpace)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = cloneObjects(original, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList()) {
                if (pair.Value is Component component && !(component is Transform)) {
                    remapFields(component, map);
                }
            }
            root.name = original.name + "(Clone)";
            Vector3 position = original.transform.position;
            Quaternion rotation = original.transform.rotation;
            if (parent != null) {
                root.transform.SetParent(parent, false);
                if (worldSpace) {
                    root.transform.position = position;
                    root.transform.rotation = rotation;
                }
            }
            else {
                root.transform.localPosition = position;
                root.transform.localRotation = rotation;
            }
            root.awakeTree();
            return root;
        }

        private static GameObject cloneObjects(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(original.name, true);
            if (original.transform is RectTransform) {
                clone.transform.toRectTransform();
            }
            clone.tag = original.tag;
            clone.layer = original.layer;
            clone.activeSelfValue = original.activeSelf;
            map[original] = clone;
            Transform t = original.transform;
            clone.transform.copyLocal(t);
            map[t] = clone.transform;
            foreach (Component c in original.components) {
                if (c is Transform) {
                    continue;
                }
                Component copy = c.cloneComponent();
                copy.attach(clone);
                map[c] = copy;
            }
            foreach (Transform child in t.children) {
                GameObject childClone = cloneObjects(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        private static void remapFields(Component component, Dictionary<Object, Object> map)
        {
            for (Type type = component.GetType(); type != null && type != typeof(Component); type = type.BaseType) {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    object value = field.GetValue(component);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) {
                        field.SetValue(component, mapped);
                    }
                    else if (value is Array array && typeof(Object).IsAssignableFrom(field.FieldType.GetElementType())) {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++) {
                            if (copy.GetValue(i) is Object item && map.TryGetValue(item, out Object mappedItem)) {
                                copy.SetValue(mappedItem, i);
                            }
                        }
                        field.SetValue(component, copy);
                    }
                }
            }
        }
    }
}
