using UnityEngine;

namespace Zensator
{
    public static class UnityExtensions
    {
        public static bool Contains(this LayerMask mask, int layer)
        {
            // True when the layer's bit is already set: mask 0b0101 contains layer 2.
            return mask == (mask | (1 << layer));
        }

        /// <summary>
        /// The object's T, added first when it has none.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// Null when the object is not a UI object.
        /// </summary>
        public static RectTransform GetRectTransform(this GameObject go)
        {
            return go.GetComponent<RectTransform>();
        }

    }
}
