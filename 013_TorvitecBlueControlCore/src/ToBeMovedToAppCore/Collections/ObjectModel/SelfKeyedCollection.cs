using System.Collections.ObjectModel;

namespace Torvitec.BlueControl.Core.ToBeMovedToAppCore.Collections.ObjectModel
{
    /// <summary>
    /// A collection that uses the value itself as key (item must implement <typeparamref name="TKey"/>).
    /// </summary>
    public class SelfKeyedCollection<TKey, TItem>
        : KeyedCollection<TKey, TItem>
        where TItem : TKey
    {
        /// <summary>
        /// The item is its own key, which the TItem : TKey constraint allows without conversion;
        /// adding an equal item twice throws on the duplicate key.
        /// </summary>
        protected override TKey GetKeyForItem( TItem item ) => item;
    }
}
