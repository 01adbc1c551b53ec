/*
 * Base recycler adapter that gives each new row its own MvvmCross binding context.
 * OnCreateViewHolder builds that context from the parent's Context and the adapter's shared layout
 * inflater holder, inflates the row view with it, and hands the view and context to the subclass's
 * NewViewHolder.
 */
using System;
using Android.Runtime;
using Android.Views;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidX.RecyclerView.Widget;

namespace Torvitec.App.Android.Adapters
{
    public abstract class BaseAdapter : MvxRecyclerAdapter
    {
        protected abstract MvxRecyclerViewHolder NewViewHolder(int viewType, View view, MvxAndroidBindingContext bindingContext);

        protected BaseAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var bindingContext = NewItemBindingContext(parent);
            View view = InflateViewForHolder(parent, viewType, bindingContext);
            return NewViewHolder(viewType, view, bindingContext);
        }

        protected MvxAndroidBindingContext NewItemBindingContext(ViewGroup parent)
        {
            // If the adapter has no BindingContext, the row context gets a null inflater holder.
            return new MvxAndroidBindingContext(parent.Context, BindingContext?.LayoutInflaterHolder);
        }
    }
}
