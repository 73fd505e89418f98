// Stand-in for Unity (UnityEngine): GameObject with its components, activation and component lookup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            t.gameObject = this;
            this.components.Add(t);
            transform = t;
            Transform.roots.Add(t);
            foreach (Type type in components)
                AddComponent(type);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Any string is accepted here, whereas Unity throws for a tag that is not defined in its
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is kept here, whereas Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            bool was = activeInHierarchy;
            activeSelf = value;
            EngineLoop.Switch(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // On an active object (outside a scene build) Awake and OnEnable run at once; else when it becomes active.
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                    ReplaceTransform();
                return transform;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            EngineLoop.components.Add(c);
            if (activeInHierarchy)
                EngineLoop.Awaken(c);
            return c;
        }

        void ReplaceTransform()
        {
            Transform old = transform;
            var rt = new RectTransform { gameObject = this, _parent = old._parent };
            rt.CopyLocal(old);
            rt.children.AddRange(old.children);
            foreach (Transform child in rt.children)
                child._parent = rt;
            List<Transform> siblings = old._parent?.children ?? Transform.roots;
            siblings[siblings.IndexOf(old)] = rt;
            components[0] = rt;
            transform = rt;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive, true);
            return found.Count > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive, false);
            return found.ToArray();
        }

        // Depth-first in hierarchy order, this object first.
        void Collect<T>(List<T> found, bool includeInactive, bool first)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                    if (first)
                        return;
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found, includeInactive, first);
                if (first && found.Count > 0)
                    return;
            }
        }

        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed)
                    received |= EngineLoop.Call(c, methodName);
            if (!received)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }
}
