// Stand-in for Unity (UnityEngine): Transform hierarchy (local and world position, rotation, scale) and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each transform's parent link and child list, with parentless ones in the static roots
    /// list, and works out world position, rotation and scale on every read by composing local
    /// values up the parent chain. SetParent refuses a parent at or below the transform itself and
    /// keeps the world pose by default, saving it before the relink and writing it back after.
    /// </summary>
    public class Transform : Component
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value, true); }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent is null ? value : Divide(Quaternion.Inverse(_parent.rotation) * (value - _parent.position), _parent.lossyScale);
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        // Both act in local space, as Unity's default Space.Self.
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        public void Translate(Vector3 translation) => position += rotation * translation;

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parent is object && parent.destroyed)
                parent = null;
            if (ReferenceEquals(parent, _parent))
                return;
            for (Transform t = parent; t is object; t = t._parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError($"Can't parent '{name}' under its own child.");
                    return;
                }
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            (_parent?.children ?? roots).Remove(this);
            _parent = parent;
            (parent?.children ?? roots).Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = parent is null ? scale : Divide(scale, parent.lossyScale);
            }
            EngineLoop.Switch(gameObject, was);
        }

        // Each path part names a direct child; inactive children count.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null)
                    return null;
            }
            return t;
        }

        internal void CopyLocal(Transform source)
        {
            localPosition = source.localPosition;
            localRotation = source.localRotation;
            localScale = source.localScale;
            if (this is RectTransform rt && source is RectTransform sr)
                rt.sizeDelta = sr.sizeDelta;
        }

        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    // Anchors and pivot sit in the middle: anchoredPosition is the local x/y, rect is centred on the pivot.
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
