/*
 * Extends the recycler adapter so that items from a headers source come before the bound items and
 * items from a footers source come after them, all in one flat position space laid out as headers,
 * then items, then footers. GetItem and ItemCount translate between that space and each source.
 * Every change notification from the items, headers or footers collection is shifted by the
 * matching offset before it reaches RecyclerView. Header and footer collections that raise change
 * events are subscribed weakly; the subscription is dropped when the source is replaced and on
 * dispose. Exceptions thrown while notifying are logged as warnings, not rethrown.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Android.Runtime;
using Torvitec.App.Core.Extensions.System;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.WeakSubscription;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace Torvitec.App.Android.Adapters
{
    public class HeaderFooterAdapter : RecyclerAdapter
    {
        private readonly ILogger _logger;

        /// <summary>
        /// When true, LogTrace writes every notification and every ItemCount query to the logger.
        /// It is false until set.
        /// </summary>
        public bool Trace { get; set; }

        public HeaderFooterAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
            _logger = Mvx.IoCProvider.Resolve<ILogger>();
        }

        public HeaderFooterAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            _logger = Mvx.IoCProvider.Resolve<ILogger>();
        }

        /// <summary>
        /// Get the underlying viewmodel item, throw index out of range when not found.
        /// This method takes into account the items that may be inserted at the start of the collection.
        /// </summary>
        /// <param name="viewPosition"></param>
        /// <returns></returns>
        public override object GetItem(int viewPosition)
        {
            // Example with 2 headers, 5 items and 1 footer: positions 0 and 1 are headers,
            // positions 2 to 6 map to items 0 to 4 through viewPosition - 2, and position 7 maps
            // to footer 7 - 5 - 2 = 0.
            if (viewPosition < HeaderCount)
            {
                return _headersSource.ElementAt(GetHeaderViewPosition(viewPosition));
            }

            if (viewPosition >= (HeaderCount + base.ItemCount))
            {
                return _footersSource.ElementAt(viewPosition - base.ItemCount - HeaderCount);
            }

            return base.GetItem(viewPosition - HeaderCount);
        }

        public override int ItemCount
        {
            get
            {
                LogTrace($"Has {base.ItemCount} items, {HeaderCount} header and {FooterCount} footer");
                // RecyclerView sizes the list from this total, so headers and footers count as
                // ordinary rows.
                return base.ItemCount + HeaderCount + FooterCount;
            }
        }

        private IEnumerable _headersSource;
        private IDisposable _headersSourceChangedSubscription;

        public virtual IEnumerable HeadersSource
        {
            get { return _headersSource; }
            set { SetHeadersSource(value); }
        }

        /// <summary>
        /// Recomputed on each access from the current source. A null source counts as zero headers.
        /// </summary>
        public int HeaderCount => HeadersSource?.Count() ?? 0;

        private void SetHeadersSource(IEnumerable value)
        {
            SetSource(ref _headersSource, ref _headersSourceChangedSubscription, value, OnHeadersSourceCollectionChanged);
        }

        private void OnHeadersSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyHeaderChanged(e);
        }

        /// <summary>
        /// Header rows begin at view position 0, so a header index is already its view position.
        /// GetItem also calls this method, passing a view position and using the result as a header
        /// index, so the identity mapping serves both directions.
        /// </summary>
        protected virtual int GetHeaderViewPosition(int index)
        {
            return index;
        }

        protected virtual int GetHeaderViewPosition(object item)
        {
            // The result is an index within the header source, not an adapter position, or -1 when
            // no source is set.
            return HeadersSource?.GetPosition(item) ?? -1;
        }

        protected override bool IsInteractionEnabledForViewHolder(IMvxRecyclerViewHolder viewHolder)
        {
            // A holder type without a ViewModel property cannot be matched, so it stays
            // interactive.
            if (!viewHolder.GetType().TryGetTypeOfProperty("ViewModel", out var viewModelType))
            {
                return true; // ignored
            }

            // Matching is by type, not by instance: any holder whose ViewModel type equals the
            // runtime type of some header or footer item is treated as non-interactive.
            if (_headersSource != null && _headersSource.Cast<object>().Any(o => o.GetType() == viewModelType))
                return false;

            if (_footersSource != null && _footersSource.Cast<object>().Any(o => o.GetType() == viewModelType))
                return false;

            return true;
        }

        /// <summary>
        /// Translates header collection changes into RecyclerView range notifications at header
        /// positions. Example: adding 2 headers at index 1 notifies 2 rows inserted at position 1,
        /// which pushes every item and footer down by 2.
        /// </summary>
        public virtual void NotifyHeaderChanged(NotifyCollectionChangedEventArgs e)
        {
            try
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        LogTrace($"Notifying header range inserted at {GetHeaderViewPosition(e.NewStartingIndex)} for {e.NewItems.Count} items");
                        NotifyItemRangeInserted(GetHeaderViewPosition(e.NewStartingIndex), e.NewItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        LogTrace($"Notifying header range removed at {GetHeaderViewPosition(e.OldStartingIndex)} for {e.OldItems.Count} items");
                        NotifyItemRangeRemoved(GetHeaderViewPosition(e.OldStartingIndex), e.OldItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        LogTrace($"Notifying header range changed at {GetHeaderViewPosition(e.NewStartingIndex)} for {e.NewItems.Count} items");
                        NotifyItemRangeChanged(GetHeaderViewPosition(e.NewStartingIndex), e.NewItems.Count);
                        break;
                    // Move uses the old and new starting indexes reported by the event.
                    case NotifyCollectionChangedAction.Move:
                        // Moves are reported one row at a time. With OldStartingIndex 0,
                        // NewStartingIndex 2 and two items, this notifies 0 to 2 and then 1 to 3.
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            object oldItem = e.OldItems[i];
                            object newItem = e.NewItems[i];
                            LogTrace($"Notifying header item moved from {GetHeaderViewPosition(e.OldStartingIndex + i)} to {GetHeaderViewPosition(e.NewStartingIndex + i)}");
                            NotifyItemMoved(GetHeaderViewPosition(e.OldStartingIndex + i), GetHeaderViewPosition(e.NewStartingIndex + i));
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        LogTrace("Notifying full dataset changed by header reset");
                        // A reset cannot be expressed as a range, so the whole list is rebound,
                        // including items and footers.
                        NotifyDataSetChanged();
                        break;
                }
            }
            catch (Exception exception)
            {
                // Any exception raised while notifying is logged as a warning and not rethrown.
                _logger.LogWarning("Exception masked during Adapter RealNotifyDataSetChanged {0}. Are you trying to update your collection from a background task? See http://goo.gl/0nW0L6", exception);
            }
        }

        private IEnumerable _footersSource;
        private IDisposable _footersSourceChangedSubscription;

        public virtual IEnumerable FootersSource
        {
            get { return _footersSource; }
            set { SetFootersSource(value); }
        }

        /// <summary>
        /// Recomputed on each access. A null source counts as zero footers.
        /// </summary>
        public int FooterCount => FootersSource?.Count() ?? 0;

        private void SetFootersSource(IEnumerable value)
        {
            SetSource(ref _footersSource, ref _footersSourceChangedSubscription, value, OnFootersSourceCollectionChanged);
        }

        private void OnFootersSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyFooterChanged(e);
        }

        /// <summary>
        /// Footers sit after the headers and the items. Example: with 2 headers and 5 items, footer
        /// index 0 is view position 7.
        /// </summary>
        protected virtual int GetFooterViewPosition(int index)
        {
            return index + base.ItemCount + HeaderCount;
        }

        protected virtual int GetFooterViewPosition(object item)
        {
            // The result is an index within the footer source, not an adapter position, or -1 when
            // no source is set.
            return FootersSource?.GetPosition(item) ?? -1;
        }

        /// <summary>
        /// Works like NotifyHeaderChanged, but positions are offset by the headers plus the items,
        /// so a footer change never touches header or item rows.
        /// </summary>
        public virtual void NotifyFooterChanged(NotifyCollectionChangedEventArgs e)
        {
            try
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        LogTrace($"Notifying footer range inserted at {GetFooterViewPosition(e.NewStartingIndex)} for {e.NewItems.Count} items");
                        NotifyItemRangeInserted(GetFooterViewPosition(e.NewStartingIndex), e.NewItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        LogTrace($"Notifying footer range removed at {GetFooterViewPosition(e.OldStartingIndex)} for {e.OldItems.Count} items");
                        NotifyItemRangeRemoved(GetFooterViewPosition(e.OldStartingIndex), e.OldItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        LogTrace($"Notifying footer range changed at {GetFooterViewPosition(e.NewStartingIndex)} for {e.NewItems.Count} items");
                        NotifyItemRangeChanged(GetFooterViewPosition(e.NewStartingIndex), e.NewItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Move:
                        // Example with 2 headers and 5 items: moving footer 0 to footer 1 notifies
                        // a move from 7 to 8.
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            object oldItem = e.OldItems[i];
                            object newItem = e.NewItems[i];
                            LogTrace($"Notifying footer item moved from {GetFooterViewPosition(e.OldStartingIndex + i)} to {GetFooterViewPosition(e.NewStartingIndex + i)}");
                            NotifyItemMoved(GetFooterViewPosition(e.OldStartingIndex + i), GetFooterViewPosition(e.NewStartingIndex + i));
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        LogTrace("Notifying full dataset changed by footer reset");
                        NotifyDataSetChanged();
                        break;
                }
            }
            catch (Exception exception)
            {
                _logger.LogWarning("Exception masked during Adapter RealNotifyDataSetChanged {0}. Are you trying to update your collection from a background task? See http://goo.gl/0nW0L6", exception);
            }
        }

        /// <summary>
        /// Shared by headers and footers. The same instance is ignored unless
        /// ReloadOnAllItemsSourceSets is set. Otherwise the old subscription is released before the
        /// field changes, so the replaced collection can no longer notify this adapter. A new
        /// subscription is taken if the value raises change events. The whole list is then
        /// refreshed, because every position after the changed section may have shifted.
        /// </summary>
        private void SetSource(ref IEnumerable field, ref IDisposable subscription, IEnumerable value, EventHandler<NotifyCollectionChangedEventArgs> listener)
        {
            if (field == value && !ReloadOnAllItemsSourceSets)
                return;

            subscription?.Dispose();
            subscription = null;

            field = value;
            if (field != null && !(field is IList))
            {
                MvxBindingLog.Trace("Binding to IEnumerable rather than IList - this can be inefficient, especially for large lists");
            }

            var newObservable = field as INotifyCollectionChanged;
            if (newObservable != null)
                subscription = newObservable.WeakSubscribe(listener);
            NotifyDataSetChanged();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Released after base disposal and set to null, so a second Dispose does nothing more
            // for either subscription.
            _headersSourceChangedSubscription?.Dispose();
            _headersSourceChangedSubscription = null;

            _footersSourceChangedSubscription?.Dispose();
            _footersSourceChangedSubscription = null;
        }

        #region NotifyItems view position calculations

        protected override int GetViewPosition(object item)
        {
            // The base returns a source index. Adding HeaderCount turns it into an adapter
            // position, so item 3 with 2 headers is row 5.
            return base.GetViewPosition(item) + HeaderCount; // Add headers to view position
        }

        /// <summary>
        /// Handles changes to the main items source by shifting every index by HeaderCount.
        /// Example: inserting 3 items at source index 0 with 2 headers notifies 3 rows inserted at
        /// position 2.
        /// </summary>
        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            try
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        LogTrace($"Notifying range inserted at {e.NewStartingIndex + HeaderCount} for {e.NewItems.Count} items");
                        NotifyItemRangeInserted(e.NewStartingIndex + HeaderCount, e.NewItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        LogTrace($"Notifying range removed at {e.OldStartingIndex + HeaderCount} for {e.OldItems.Count} items");
                        NotifyItemRangeRemoved(e.OldStartingIndex + HeaderCount, e.OldItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        LogTrace($"Notifying range changed at {e.NewStartingIndex + HeaderCount} for {e.NewItems.Count} items");
                        NotifyItemRangeChanged(e.NewStartingIndex + HeaderCount, e.NewItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Move:
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            object oldItem = e.OldItems[i];
                            object newItem = e.NewItems[i];
                            // Each moved row is shifted by the headers. With 1 header, moving item
                            // 0 to item 4 notifies 1 to 5.
                            int oldPosition = e.OldStartingIndex + i + HeaderCount;
                            int newPosition = e.NewStartingIndex + i + HeaderCount;
                            LogTrace($"Notifying item moved from {oldPosition} to {newPosition}");
                            NotifyItemMoved(oldPosition, newPosition);
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        LogTrace("Notifying full dataset changed by item reset");
                        NotifyDataSetChanged();
                        break;
                }
            }
            catch (Exception exception)
            {
                _logger.LogWarning("Exception masked during Adapter RealNotifyDataSetChanged {0}. Are you trying to update your collection from a background task? See http://goo.gl/0nW0L6", exception);
            }
        }

        #endregion

        /// <summary>
        /// The runtime type name is prefixed so traces from subclasses can be told apart.
        /// Interpolated messages at the call sites are still built before this check runs.
        /// </summary>
        private void LogTrace(string message)
        {
            if (!Trace)
                return;

            _logger.LogTrace(GetType().Name + " " +  message);
        }
    }
}
