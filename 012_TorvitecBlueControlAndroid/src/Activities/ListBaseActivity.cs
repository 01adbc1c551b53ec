/*
 * Gives list screens a header-and-footer adapter, created in both constructors from the binding
 * context. Once bindings are created, it attaches that adapter to the subclass's recycler view and
 * gives it a template selector built from the subclass's view mappings. Subclasses must supply
 * RecyclerView before CreateBindings runs.
 */
using System;
using Android.Runtime;
using MvvmCross.DroidX.RecyclerView;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Templates.Selectors;
using Torvitec.App.Core.Views.Selectors;
using Torvitec.BlueControl.Android.Extensions;
using MvvmCross.Binding;
using MvvmCross.Views;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Android.Activities
{
    public abstract class ListBaseActivity<TViewModel> : BindingActivity<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        protected ListBaseActivity()
        {
            Init();
        }

        protected ListBaseActivity(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {
            Init();
        }

        protected HeaderFooterAdapter Adapter { get; private set; }

        private void Init()
        {
            // Both constructors call this, so Adapter is non-null before any subclass binding code
            // runs.
            Adapter = new HeaderFooterAdapter(BindingContext);
        }

        protected abstract MvxRecyclerView RecyclerView { get; }
        protected abstract ViewMappingCollection<ViewHolderMapping> NewViewMappingCollection();

        protected override void CreateBindings()
        {
            base.CreateBindings();
            SetupRecyclerView();
        }

        protected virtual void SetupRecyclerView()
        {
            RecyclerView.Adapter = Adapter;

            var viewMappingCollection = NewViewMappingCollection();

            var templateSelector = new DefaultViewModelItemTemplateSelector(viewMappingCollection);

            // This is reached through RecyclerView.Adapter, so it only works after the adapter has
            // been attached above.
            RecyclerView.Adapter.ItemTemplateSelector = templateSelector;
        }
    }
}
