/*
 * Recycler adapter whose view holders come from the item template selector when it can construct
 * them, with plain MvvmCross holders otherwise. The adapter's click events are wired onto each new
 * holder. The drag and swipe callbacks only notify the recycler of moves, removals and changed
 * ranges, leaving the bound item list untouched. The end of a drag is forwarded to the move
 * listener.
 */
using System.Collections.Generic;
using Android.Views;
using Torvitec.App.Android.Adapters;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.App.Android.Templates.Selectors;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using System;
using Android.Runtime;

namespace Torvitec.BleApp.Android.Views.RecyclerViewHelper
{
    public class RecyclerAdapter: BaseAdapter, IItemTouchHelperAdapter
    {
        /// <summary>
        /// Set only by the constructor that takes it; OnItemMoved calls it.
        /// </summary>
        private IOnItemMoveListener _mDragStartListener;
        
        /// <summary>
        /// Holds only the most recently created view holder.
        /// </summary>
        private MvxRecyclerViewHolder _viewHolder;
        
        private List<ChannelItemViewModel> _itemList;

        public event EventHandler<EventArgs> Click;
        public event EventHandler<EventArgs> LongClick;

        public RecyclerAdapter(IMvxAndroidBindingContext bindingContext, IOnItemMoveListener mDragStartListener, List<ChannelItemViewModel> channels) : base(bindingContext)
        {
            _mDragStartListener = mDragStartListener;
        }

        public RecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public RecyclerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        
       
        protected override MvxRecyclerViewHolder NewViewHolder(int viewType, View view, MvvmCross.Platforms.Android.Binding.BindingContext.MvxAndroidBindingContext bindingContext)
        {
            MvxRecyclerViewHolder viewHolder;
            var templateSelector = ItemTemplateSelector as IConstructingTemplateSelector;

            if (templateSelector != null)
            {
                viewHolder = templateSelector.ConstructViewHolder(viewType, view, bindingContext);    
            }
            else
            {
                viewHolder = new MvxRecyclerViewHolder(view, bindingContext);
            }

            if (IsInteractionEnabledForViewHolder(viewHolder))
            {
                // These add the handlers subscribed to the adapter at this moment. A handler added
                // to Click later reaches only holders created after it, and when none is
                // subscribed nothing is attached.
                viewHolder.Click += Click;
                viewHolder.LongClick += LongClick;

            }
            _viewHolder = viewHolder;
            return viewHolder;
        }

        /// <summary>
        /// Subclasses return false to keep a holder from getting the click handlers.
        /// </summary>
        protected virtual bool IsInteractionEnabledForViewHolder(MvxRecyclerViewHolder viewHolder)
        
        {
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public bool OnItemMove(int fromPosition, int toPosition)
        {
            NotifyItemMoved(fromPosition, toPosition);
            return true;
        }

        public void OnItemDismiss(int position)
        {
            NotifyItemRemoved(position);
        }

        public bool OnItemMoved(int fromPosition, int toPosition)
        {
            // Refreshes every position between the two ends, both included: a move from 2 to 5, or
            // from 5 to 2, starts at 2 and covers 4 items.
            NotifyItemRangeChanged(Math.Min(fromPosition, toPosition), Math.Abs(toPosition - fromPosition) + 1);

            _mDragStartListener.OnItemMoved(fromPosition, toPosition);

            return true;
        }
    }
}
