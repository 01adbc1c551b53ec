/*
 * Creates and binds MvvmCross recycler view holders. A template selector that implements
 * IConstructingTemplateSelector builds the holder; otherwise a plain MvxRecyclerViewHolder is
 * used. On bind, the item at the position becomes the holder's data context. Click handlers are
 * attached only when IsInteractionEnabledForViewHolder allows it, and subclasses override that
 * method to make rows non-interactive.
 */
using System;
using Android.Runtime;
using Android.Views;
using Torvitec.App.Android.Templates.Selectors;
using MvvmCross.DroidX.RecyclerView;
using AndroidX.RecyclerView.Widget;

using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView.Model;

namespace Torvitec.App.Android.Adapters
{
    public class RecyclerAdapter : BaseAdapter
    {
        public RecyclerAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        public RecyclerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override MvxRecyclerViewHolder NewViewHolder(int viewType, View view, MvxAndroidBindingContext bindingContext)
        {
            MvxRecyclerViewHolder holder;
            
            var constructingTemplateSelector = ItemTemplateSelector as IConstructingTemplateSelector;
            if (constructingTemplateSelector != null)
            {
                holder = constructingTemplateSelector.ConstructViewHolder(viewType, view, bindingContext);
            }
            else
            {
                holder = new MvxRecyclerViewHolder(view, bindingContext);
            }

            if (IsInteractionEnabledForViewHolder(holder))
            {
                // This adds the handlers subscribed to Click and LongClick at this moment.
                // Subscribers added after the holder exists are not reached through it.
                holder.Click += Click;
                holder.LongClick += LongClick;
            }
            
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // GetItem is virtual, so an adapter that offsets positions, such as
            // HeaderFooterAdapter, supplies the right item here.
            var item = GetItem(position);
            
            var mvxHolder = (IMvxRecyclerViewHolder) holder;
            mvxHolder.DataContext = item;

            // Holders are recycled across positions. Removing the handlers first, which does
            // nothing if they were not attached, stops a reused holder from firing once per bind.
            mvxHolder.Click -= OnItemViewClick;
            mvxHolder.LongClick -= OnItemViewLongClick;

            // Checked on every bind, so a recycled holder follows the rule for its current item.
            if (IsInteractionEnabledForViewHolder(mvxHolder))
            {
                mvxHolder.Click += OnItemViewClick;
                mvxHolder.LongClick += OnItemViewLongClick;
            }

            // Raised only after the data context and the handlers are in place.
            OnMvxViewHolderBound(new MvxViewHolderBoundEventArgs(position, item, holder));
        }

        protected virtual bool IsInteractionEnabledForViewHolder(IMvxRecyclerViewHolder viewHolder)
        {
            return true;
        }
            
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public event EventHandler<EventArgs> Click;
        public event EventHandler<EventArgs> LongClick;

    }
}
