/*
 * Number hands out digit strings without calling ToString, and Abs negates a negative float
 * without a library call. Both Contains overloads walk the items by index with
 * EqualityComparer<T>.Default and stop at the first match, so null items compare without throwing.
 */
using System.Collections.Generic;

namespace MExtensions
{
    /// <summary>
    /// Small calculations written without allocation.
    /// </summary>
    public static class MCalculations
    {
        /// <summary>The digits 0 to 9 as text, indexed by their value.</summary>
        public static readonly string[] Number = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

        /// <summary>
        /// -0f is not below 0, so it comes back as -0f, and NaN comes back as NaN.
        /// </summary>
        public static float Abs(float value)
        {
            return value < 0f ? -value : value;
        }

        public static bool Contains<T>(List<T> list, T item)
        {
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0, imax = list.Count; i < imax; i++)
            {
                if (comparer.Equals(list[i], item))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool Contains<T>(BetterList<T> list, T item)
        {
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            // The walk stops at size, the count of items in use.
            for (int i = 0, imax = list.size; i < imax; i++)
            {
                if (comparer.Equals(list[i], item))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
