/*
 * Copies any sequence into a new ObservableCollection, so bound UI is notified of later additions
 * and removals.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SellaLor.Extensions
{
    public static class IEnumerableExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            ObservableCollection<T> itemsCollection = new ObservableCollection<T>();
            itemsCollection.AddRange(items);

            return itemsCollection;
        }
    }
}
