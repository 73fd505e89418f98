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

    }
}
