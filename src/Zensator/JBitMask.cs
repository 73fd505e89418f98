/*
 * Bit flag helpers over int and long. Compare and the Mask methods take the flag as a whole mask
 * value, while IsSet, Set and Unset take it as a bit index shifted into place.
 */
using UnityEngine;

namespace Zensator
{
    public static class JBitMask
    {
        /// <summary>
        /// Treats flag as a mask: the result is true when any bit matches or both values are equal,
        /// so flag 0 only matches flags 0. E.g. flags 6 and flag 4 give true. T is unboxed straight
        /// to int, so an enum with another underlying type throws InvalidCastException; the long
        /// overloads likewise need a long-based enum.
        /// </summary>
        public static bool Compare<T>(int flags, T flag) where T : struct
        {
            var flagInt = (int)(object)flag;
            return flags == flagInt || (flags & flagInt) != 0;
        }

        public static bool Compare<T>(long flags, T flag) where T : struct
        {
            var flagLong = (long)(object)flag;
            return flags == flagLong || (flags & flagLong) != 0;
        }

        /// <summary>
        /// Treats flag as a bit index, so flag 3 tests the value 8. C# masks int shift counts to 5
        /// bits (6 bits for long), so index 32 wraps to bit 0; keep indexes below 32, or below 64
        /// for long.
        /// </summary>
        public static bool IsSet<T>(int flags, T flag) where T : struct
        {
            int flagInt = 1 << (int)(object)flag;
            return (flags & flagInt) != 0;
        }

        public static bool IsSet<T>(long flags, T flag) where T : struct
        {
            long flagLong = ((long)1) << (int)(object)flag;
            return (flags & flagLong) != 0;
        }

        public static void Set<T>(ref int flags, T flag) where T : struct
        {
            var flagInt = 1 << (int) (object) flag;
            flags = flags | flagInt;
        }

        public static void Set<T>(ref long flags, T flag) where T : struct
        {
            long flagLong = ((long)1) << (int)(object)flag;
            flags = flags | flagLong;
        }

        public static void Unset<T>(ref int flags, T flag) where T : struct
        {
            var flagInt = 1 << (int) (object) flag;
            flags = flags & ~flagInt;
        }

        public static void Unset<T>(ref long flags, T flag) where T : struct
        {
            long flagLong = ((long)1) << (int)(object)flag;
            flags = flags & ~flagLong;
        }

        public static void SetMask(ref long flags, long flagValue)
        {
            flags = flags | flagValue;
        }

        /// <summary>
        /// True only when every bit of flag is set; an empty mask is never reported as set.
        /// </summary>
        public static bool IsMaskSet(long flags, long flag)
        {
            return flag != 0 && (flags & flag) == flag;
        }

        public static void UnsetMask(ref long flags, long flagValue)
        {
            flags = flags & ~flagValue;
        }

        public static void SetMask(ref int flags, int flagValue)
        {
            flags = flags | flagValue;
        }

        public static bool IsMaskSet(int flags, int flag)
        {
            return flag != 0 && (flags & flag) == flag;
        }

        public static void UnsetMask(ref int flags, int flagValue)
        {
            flags = flags & ~flagValue;
        }
    }
}
