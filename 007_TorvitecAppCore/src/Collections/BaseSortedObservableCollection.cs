using System.Collections.Generic;
using System.Linq;
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.Collections
{
    /// <summary>
    /// Keeps its items in the order Compare gives: every added item is inserted at its place,
    /// after the items that compare equal to it.
    /// </summary>
    public abstract class BaseSortedObservableCollection<T> : MvxObservableCollection<T>, ISortedObservableCollection<T>
    {
        protected BaseSortedObservableCollection()
        {
        }

        protected BaseSortedObservableCollection(IEnumerable<T> items)
        {
            using (SuppressEvents())
            {
                AddRange(items);
            }
        }

        public abstract int Compare(T x, T y);

        /// <summary>
        /// Moves the items into the order of the given comparer, keeping the order of equal items.
        /// </summary>
        public void Resort(IComparer<T> comparer)
        {
            var sorted = this.OrderBy(item => item, comparer).ToList();
            for (var index = 0; index < sorted.Count; index++)
            {
                var current = IndexOf(sorted[index]);
                if (current != index)
                {
                    Move(current, index);
                }
            }
        }

        protected override void InsertItem(int index, T item)
        {
            var position = Count;
            while (position > 0 && Compare(this[position - 1], item) > 0)
            {
                position--;
            }

            base.InsertItem(position, item);
        }
    }
}
