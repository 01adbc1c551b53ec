/*
 * Keeps items that each name a Type and lets them be looked up by that type through the indexer.
 * Adding two items with the same ItemType throws an ArgumentException, because KeyedCollection
 * forbids duplicate keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torvitec.Core;
using Torvitec.Core.Linq;

namespace Torvitec.App.Core.Views.Selectors
{
    public class ViewMappingCollection<T> : KeyedCollection<Type, T>
        where T : IItemTypeReference
    {
        public ViewMappingCollection()
        {
        }

        public ViewMappingCollection(IEnumerable<T> collection)
        {
            Guard.NotNull(collection, nameof(collection));

            this.AddRange(collection);
        }

        /// <summary>
        /// The key is read when an item is added, so changing an item's ItemType afterwards leaves
        /// it under the old key.
        /// </summary>
        protected override Type GetKeyForItem(T item)
        {
            return item.ItemType;
        }
    }
}
