/*
 * A list of IDisposable items that owns them: Remove, RemoveAt and Clear dispose the affected
 * items, while Add, Insert and the indexer setter dispose nothing, not even an item being
 * overwritten. Every member that touches the inner list locks it, and enumeration walks a copy
 * taken under that lock, so a foreach does not see later changes and does not hold the lock while
 * it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UTIL.Helper
{
    public class DisposableCollection<T> : IList<T> where T : class, IDisposable
    {
        /// <summary>
        /// Also the lock object for every member; it is never replaced after construction.
        /// </summary>
        private List<T> _localCollection;

        public DisposableCollection()
        {
            _localCollection = new List<T>();
        }

        #region IList
        public T this[int index]
        {
            get
            {
                lock (_localCollection)
                {
                    return _localCollection[index];
                }
            }
            set
            {
                lock (_localCollection)
                {
                    _localCollection[index] = value;
                }
            }
        }

        public int Count
        {
            get
            {
                lock (_localCollection)
                {
                    return _localCollection.Count;
                }
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(T item)
        {
            lock (_localCollection)
            {
                _localCollection.Add(item);
            }
        }

        public void Clear()
        {
            lock (_localCollection)
            {
                // All serves only as a loop; the lambda returns true so every item is visited and
                // disposed before the list is emptied.
                _localCollection.All((arg) =>
                {
                    DisposeType(arg);
                    return true;
                });
                _localCollection.Clear();
            }
        }

        public bool Contains(T item)
        {
            lock (_localCollection)
            {
                return _localCollection.Contains(item);
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (_localCollection)
            {
                _localCollection.CopyTo(array, arrayIndex);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (_localCollection)
            {
                return ((IEnumerable<T>)_localCollection.ToArray()).GetEnumerator();
            }
        }

        public int IndexOf(T item)
        {
            lock (_localCollection)
            {
                return _localCollection.IndexOf(item);
            }
        }

        public void Insert(int index, T item)
        {
            lock (_localCollection)
            {
                _localCollection.Insert(index, item);
            }
        }

        public bool Remove(T item)
        {
            lock (_localCollection)
            {
                // Disposes first, even when the item is not in the list, so a false return still
                // leaves it disposed.
                DisposeType(item);
                return _localCollection.Remove(item);
            }
        }

        public void RemoveAt(int index)
        {
            lock (_localCollection)
            {
                // A bad index throws here, before anything is disposed or removed.
                DisposeType(_localCollection[index]);
                _localCollection.RemoveAt(index);
            }
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        private void DisposeType(T item)
        {
            // Null entries, which Add accepts, are skipped.
            if (item == null)
            {
                return;
            }

            item?.Dispose();
        }
    }
}
