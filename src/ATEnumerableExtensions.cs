using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Extension methods on sequences.
    /// </summary>
    public static class ATEnumerableExtensions
    {
        /// <summary>
        /// Runs a_action on each item.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> a_items, Action<T> a_action)
        {
            foreach (T l_item in a_items)
            {
                a_action(l_item);
            }
        }
    }
}
