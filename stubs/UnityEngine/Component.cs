// Stand-in for the Unity engine, written for this game's calls: components, behaviours and the
// MonoBehaviour messages (Awake, Start, Update, OnGUI, OnDestroy) that the frame loop sends.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public override string name { get { return owner.name; } set { owner.name = value; } }

        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public bool CompareTag(string tag) { return owner.CompareTag(tag); }

        internal void attach(GameObject go)
        {
            owner = go;
            go.components.Add(this);
        }

        internal void attachInPlaceOf(Component other)
        {
            owner = other.gameObject;
            owner.components[owner.components.IndexOf(other)] = this;
        }

        internal virtual Component cloneComponent() { return (Component)MemberwiseClone(); }

        internal virtual void awake() { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        internal bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        internal override Component cloneComponent()
        {
            MonoBehaviour clone = (MonoBehaviour)base.cloneComponent();
            clone.awoken = false;
            clone.started = false;
            return clone;
        }

        internal override void awake()
        {
            if (!awoken) {
                awoken = true;
                invoke("Awake");
            }
        }

        /// <summary>Calls a message method by name, if the behaviour has one; one that takes a parameter gets it.</summary>
        internal void invoke(string method, object parameter = null)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo info = GetType().GetMethod(method, flags, null, Type.EmptyTypes, null);
            MethodInfo withParameter = info == null ? Array.Find(GetType().GetMethods(flags), m => m.Name == method && m.GetParameters().Length == 1) : null;
            if (info == null && withParameter == null) {
                return;
            }
            try {
                if (info != null) {
                    info.Invoke(this, null);
                }
                else {
                    withParameter.Invoke(this, new[] { parameter });
                }
            }
            catch (TargetInvocationException e) {
                // An exception thrown inside a message method reaches the caller of invoke here
                // with its original stack trace, so it stops the rest of this stub's frame; Unity
                // instead logs such an exception and goes on calling the other behaviours.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
