/*
 * Holds a small first-in-first-out set of menu concepts and looks them up by metadata. Lookups
 * match with MenuConceptMeta.Equals(MenuConcept), that is by engine, control and version. Cache
 * skips a concept the queue already contains, then evicts from the front until the count is at
 * most Size, so the oldest entries leave first. Every access to the queue is made under a lock on
 * the queue itself.
 */
using System.Collections.Concurrent;
using System.Linq;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.Caching
{
    public class MenuConceptCache
    {
        private readonly ConcurrentQueue<MenuConcept> _cachedConcepts;

        public MenuConceptCacheSize Size { get; private set; }

        public MenuConceptCache(MenuConceptCacheSize size)
        {
            _cachedConcepts = new ConcurrentQueue<MenuConcept>();
            Size = size;
        }

        public MenuConceptCache()
            : this(MenuConceptCacheSize.Default)
        {
        }

        /// <summary>
        /// Returns the first match in insertion order. When nothing matches, menuConcept is null
        /// and the result is false.
        /// </summary>
        public bool TryGetCachedMenuConceptFor(
            MenuConceptMeta menuConceptMeta,
            out MenuConcept menuConcept)
        {
            Guard.NotNull(menuConceptMeta, nameof(menuConceptMeta));

            lock (_cachedConcepts)
            {
                menuConcept = _cachedConcepts.FirstOrDefault(menuConceptMeta.Equals);
                return menuConcept != null;
            }
        }

        public bool HasCachedMenuConceptFor(MenuConceptMeta menuConceptMeta)
        {
            Guard.NotNull(menuConceptMeta, nameof(menuConceptMeta));

            lock (_cachedConcepts)
            {
                return _cachedConcepts.Any(menuConceptMeta.Equals);
            }
        }

        public void Cache(MenuConcept menuConcept)
        {
            lock (_cachedConcepts)
            {
                if (_cachedConcepts.Contains(menuConcept))
                {
                    return;
                }

                _cachedConcepts.Enqueue(menuConcept);
            }

            EnforceSize();
        }

        public void Resize(MenuConceptCacheSize size)
        {
            Size = size;

            EnforceSize();
        }

        private void EnforceSize()
        {
            lock (_cachedConcepts)
            {
                // With the default size of 1, caching a second distinct concept evicts the first.
                // A size of 0 or below empties the queue, and the TryDequeue check ends the loop
                // once nothing is left to remove.
                while (_cachedConcepts.Count > Size)
                {
                    if (!_cachedConcepts.TryDequeue(out _))
                    {
                        break;
                    }
                }
            }
        }
    }
}
