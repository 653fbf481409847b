using System;
using System.Collections.Generic;
using System.Linq;

namespace Algorithms
{
    /// <summary>
    /// Sorts a list in place by a key of its items; items of equal keys keep their order.
    /// </summary>
    public static class SortList
    {
        public static void Sort<T, TKey>(List<T> list, Func<T, TKey> key)
        {
            List<T> sorted = list.OrderBy(key).ToList();
            list.Clear();
            list.AddRange(sorted);
        }

        public static void SortDescending<T, TKey>(List<T> list, Func<T, TKey> key)
        {
            List<T> sorted = list.OrderByDescending(key).ToList();
            list.Clear();
            list.AddRange(sorted);
        }
    }
}
