using System.Collections.ObjectModel;

namespace Torvitec.App.Core.Extensions.System.Collections.ObjectModel
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Sets the item again at its place, so bound views redraw it; an item not held is ignored.
        /// </summary>
        public static void Refresh<T>(this ObservableCollection<T> collection, T item)
        {
            var index = collection.IndexOf(item);
            if (index >= 0)
                collection[index] = item;
        }
    }
}
