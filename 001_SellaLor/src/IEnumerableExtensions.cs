/*
 * Adds each item to any IList in enumeration order, with one Add call per item.
 */
using System.Collections.Generic;

namespace SellaLor {
    public static class IListExtensions {
        public static void AddRange<T>(this IList<T> collection, IEnumerable<T> items) {
            foreach (var item in items) {
                collection.Add(item);
            }
        }
    }
}
