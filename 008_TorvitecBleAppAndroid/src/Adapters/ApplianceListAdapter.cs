/*
 * Feeds a RecyclerView of appliances from an MvvmCross-bound collection and turns drag gestures
 * into item-move notifications. Move events from the collection become one NotifyItemMoved call
 * per moved item, and every other change goes to the base adapter. Drag callbacks notify the
 * RecyclerView, and OnItemMoved also passes the move to the listener given at construction. Each
 * appliance view holder the adapter creates gets a layout inflater and the adapter's Click and
 * LongClick handlers.
 */
using System;
using System.Collections.Specialized;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Torvitec.App.Android.Adapters;
using Torvitec.BleApp.Android.Views.RecyclerViewHelper;
using Torvitec.BleApp.Android.Views.ViewHolders;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;

namespace Torvitec.BleApp.Android.Adapters
{
    public class ApplianceListAdapter : Torvitec.App.Android.Adapters.RecyclerAdapter, IItemTouchHelperAdapter
    {
        #region Events

        public event EventHandler<EventArgs> Click;

        public event EventHandler<EventArgs> LongClick;

        #endregion

        #region Attributes

        private readonly LayoutInflater _layoutInflater;
        private readonly IOnItemMoveListener _mDragStartListener;
        private MvxRecyclerViewHolder _viewHolder;

        #endregion

        #region Constructors

        /// <summary>
        /// The listener received here is the one that OnItemMoved passes each finished move to.
        /// </summary>
        public ApplianceListAdapter(IMvxAndroidBindingContext bindingContext, IOnItemMoveListener mDragStartListener) : base(bindingContext)
        {
            _mDragStartListener = mDragStartListener;
        }

        #endregion

        #region IntPtr constructor

        /// <summary>
        /// Lets the Android runtime build a managed wrapper around an existing Java adapter
        /// instance.
        /// </summary>
        public ApplianceListAdapter(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        #endregion

        #region Constructor

        public ApplianceListAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }
        #endregion

        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            // Exceptions from either branch are logged as a warning through the ILogger resolved
            // from the MvvmCross container and are not rethrown.
            try
            {
                // A move of several items is reported one item at a time. Moving 2 items from
                // index 3 to index 0 notifies 3→0 and then 4→1.
                if (e.Action == NotifyCollectionChangedAction.Move)
                {
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        NotifyItemMoved(e.OldStartingIndex + i, e.NewStartingIndex + i);
                    }
                }
                else
                {
                    base.NotifyDataSetChanged(e);
                }
            }
            catch (Exception exception)
            {
                //print a message informing  people what is going on - do not
                //throw away this exception
                Mvx.IoCProvider.Resolve<ILogger>().LogWarning("Exception masked during Adapter RealNotifyDataSetChanged {0}. Are you trying to update your collection from a background task? See http://goo.gl/0nW0L6",exception.ToLongString());
            }
        }

        /// <summary>
        /// Only tells the RecyclerView about the move and always reports it as handled. The drag
        /// listener is not informed.
        /// </summary>
        public bool OnItemMove(int fromPosition, int toPosition)
        {
            NotifyItemMoved(fromPosition, toPosition);
            return true;
        }

        public void OnItemDismiss(int position)
        {
            // Only notifies the RecyclerView of the removal. Nothing in this adapter removes the
            // item from the bound collection.
            NotifyItemRemoved(position);
        }

        /// <summary>
        /// Unlike OnItemMove, this also passes the positions to the drag listener after notifying
        /// the view, then reports the move as handled.
        /// </summary>
        public bool OnItemMoved(int fromPosition, int toPosition)
        {
            NotifyItemMoved(fromPosition, toPosition);
            _mDragStartListener.OnItemMoved(fromPosition, toPosition);
            return true;
        }

        protected override MvxRecyclerViewHolder NewViewHolder(int viewType, View view, MvxAndroidBindingContext bindingContext)
        {
            var viewHolder = base.NewViewHolder(viewType, view, bindingContext);

            if (viewHolder is ApplianceViewHolder applianceViewHolder)
            {
                // Uses the inflater of the holder view's context when the adapter has no inflater
                // of its own.
                applianceViewHolder.LayoutInflater = _layoutInflater ?? global::Android.Views.LayoutInflater.From(view.Context);
                // Subscribes the handlers attached to the adapter's event at this moment. Handlers
                // added to the adapter later reach only holders created after that.
                viewHolder.Click += Click;
                viewHolder.LongClick += LongClick;
            }

            return viewHolder;
        }
    }
}
