/*
 * Shows a selectable list of engine and control items below a header, with a progress bar while
 * the view model initialises. UpdateViewReferences finds the recycler view and progress bar.
 * CreateBindings then lets the base class attach the adapter and template selector before binding
 * the adapter's items, header and click command, the toolbar title and the bar's visibility. The
 * default constructor registers the activity with leak tracking, and Dispose stops tracking it.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.DroidX.RecyclerView;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Templates.Selectors;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.App.Core.Views.Selectors;
using Torvitec.BlueControl.Android.Views.ViewHolders;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.BlueControl.Core.Templating.ViewModels;
using Torvitec.Core.Diagnostics;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using Torvitec.App.Android.Adapters;
using Android.Graphics;

namespace Torvitec.BlueControl.Android.Activities
{
    [Activity(Theme = "@style/AppTheme")]
    [Register("eu.obratix.customers.torvitec.bluecontrol.MenuConceptSelectionActivity")]
    [MvxActivityPresentation]
    public class MenuConceptSelectionActivity : ListBaseActivity<IItemSelectionViewModel>
    {
        private MvxRecyclerView _menuConceptRecyclerView;
        private ProgressBar _progressBar;

        protected override int ContentLayout => Resource.Layout.menu_concept_selection_view;

        private int CellLayout => Resource.Layout.menu_concept_item_view;

        protected override MvxRecyclerView RecyclerView => _menuConceptRecyclerView;

        public MenuConceptSelectionActivity()
        {
            LeakDetection.Default.Track(this);
        }

        /// <summary>
        /// The runtime uses this constructor to wrap an existing Java instance; unlike the default
        /// constructor, it does not register with leak tracking.
        /// </summary>
        public MenuConceptSelectionActivity(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {

        }


        protected override void UpdateViewReferences()
        {
            // Call base first!
            base.UpdateViewReferences();

            // The RecyclerView property returns this field, so it stays null until this lookup has
            // run.
            _menuConceptRecyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.menu_concept_selection_recycler_view);
            _progressBar = SafeFindViewById<ProgressBar>(Resource.Id.menu_concept_selection_progress_bar);
        }

        protected override void CreateBindings()
        {
            // Call base
            base.CreateBindings();

            // Binding context
            var bindingSet = this.CreateBindingSet<MenuConceptSelectionActivity, IItemSelectionViewModel>();

            // Bind UI and using ValueConverters
            bindingSet.Bind(SupportActionBar).For(sab => sab.Title).To(v => v.Title);
            bindingSet.Bind(Adapter).For(r => r.ItemsSource).To(vm => vm.Items);
            // HeaderViewModel is a single object while HeadersSource takes a collection, so the
            // converter turns the one header into a list.
            bindingSet.Bind(Adapter).For(r => r.HeadersSource).To(vm => vm.HeaderViewModel).WithConversion(new SingleItemListValueConverter());
            bindingSet.Bind(Adapter).For(m => m.ItemClick).To(vm => vm.ItemClickResultCommand);

            // The bar is visible only while the view model's InitializeTask has not completed.
            bindingSet.Bind(_progressBar).For(r => r.BindVisible()).To(vm => vm.InitializeTask.IsNotCompleted);

            // None of the bindings declared above take effect until Apply runs.
            bindingSet.Apply();
        }

        protected override Torvitec.App.Core.Views.Selectors.ViewMappingCollection<Torvitec.App.Android.Templates.Selectors.ViewHolderMapping> NewViewMappingCollection()
        {
            // Engine and control items share LabelItemViewHolder and the same cell layout, so they
            // look alike. Only the header gets its own holder and layout.
            var viewHolderCollection = new ViewMappingCollection<ViewHolderMapping>
            {
                new ViewHolderMapping<EngineItemViewModel, LabelItemViewHolder>(CellLayout),
                new ViewHolderMapping<ControlItemViewModel, LabelItemViewHolder>(CellLayout),
                new ViewHolderMapping<HeaderViewModel, HeaderViewHolder>(HeaderViewHolder.DefaultLayout)
            };

            return viewHolderCollection;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // This is paired with Track in the default constructor and runs after the base class
            // has disposed.
            LeakDetection.Default.StopTracking(this);
        }
    }
}
