// Stand-in for Unity (UnityEngine): Object with Unity's null semantics, Destroy, Find and Instantiate (clone, copy, remap).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        /// <summary>
        /// Ids here count up from 1 for every object, including those made at run time, unlike
        /// Unity, where objects created at run time get negative instance IDs.
        /// </summary>
        int _id = Interlocked.Increment(ref _nextId);
        string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public int GetInstanceID() => _id;

        public override int GetHashCode() => _id;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;

        public override string ToString() => $"{name} ({GetType().FullName})";

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f) => EngineLoop.QueueDestroy(obj, t);

        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        // Like Unity, only a root object (or a component on one) is kept across scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null || go.destroyed)
                return;
            if (go.transform.parent is null)
                go.keepOnLoad = true;
            else
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        // Components on active objects, in creation order.
        public static T[] FindObjectsOfType<T>() where T : Object
            => EngineLoop.components.Where(c => !c.destroyed && c.gameObject.activeInHierarchy).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Clone(original, null, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Clone(original, parent, true, position, rotation);

        // The whole hierarchy is built first (new component instances, so field initialisers run), then the
        // serialized fields are copied with references into the hierarchy remapped, then the clone is placed;
        // Awake/OnEnable of its active objects run only after all of that.
        static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                // An object outside the scene hierarchy is copied shallowly here, so the copy
                // shares its arrays, lists and class instances with the original, unlike Unity,
                // which copies such an object through serialization.
                var copy = (Object)original.MemberwiseClone();
                copy._id = Interlocked.Increment(ref _nextId);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            EngineLoop.hold++;
            try
            {
                root = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component c && !(c is Transform))
                        CopyFields(c, pair.Value, c.GetType(), map, 0);
                root.name = source.name + "(Clone)";
                Transform t = root.transform;
                if (parent != null)
                    t.SetParent(parent, false);
                if (place)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else if (parent == null)
                {
                    t.localPosition = source.transform.position;
                    t.localRotation = source.transform.rotation;
                }
            }
            finally
            {
                EngineLoop.hold--;
            }
            EngineLoop.Activate(root);
            return (T)(original is GameObject ? root : map[original]);
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.activeSelf = source.activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            go.transform.CopyLocal(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                Component n = go.AddComponent(c.GetType());
                if (c is Behaviour b)
                    ((Behaviour)n)._enabled = b._enabled;
                map[c] = n;
            }
            foreach (Transform child in source.transform.children.ToArray())
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        // Game types copy what Unity serializes: public or [SerializeField] fields, not [NonSerialized], readonly or
        // static. The engine's own stand-in types keep their state in any field (auto-properties), so all are copied.
        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        continue;
                    if (TryCopy(f.GetValue(source), f.FieldType, map, depth, out object value))
                        f.SetValue(target, value);
                }
            }
        }

        // Values: plain data as is, Objects remapped into the clone, arrays, List<T> and [Serializable] classes
        // deep-copied; delegates and other classes are not serialized, so the new instance keeps its initialiser.
        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            if (typeof(Delegate).IsAssignableFrom(type) || depth > 10)
                return false;
            // Null stays null in the clone here, unlike Unity, whose serializer gives a null array
            // or list field an empty one and a null [Serializable] class field a new instance.
            if (value == null || value is string || value.GetType().IsValueType)
                return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out Object clone))
                    result = clone;
                return true;
            }
            Type vt = value.GetType();
            if (vt.IsArray || vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.IsArray ? vt.GetElementType() : vt.GetGenericArguments()[0];
                var items = (IList)value;
                IList list = vt.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(vt);
                for (int i = 0; i < items.Count; i++)
                {
                    if (!TryCopy(items[i], et, map, depth + 1, out object item))
                        return false;
                    if (vt.IsArray)
                        list[i] = item;
                    else
                        list.Add(item);
                }
                result = list;
                return true;
            }
            if (!vt.IsDefined(typeof(SerializableAttribute), false) || vt.Assembly == typeof(object).Assembly)
                return false;
            result = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(vt, true) : RuntimeHelpers.GetUninitializedObject(vt);
            CopyFields(value, result, vt, map, depth + 1);
            return true;
        }
    }
}
