/*
 * Shows a list of menu configurations for review. The list base class supplies the RecyclerView
 * adapter, and this class binds the adapter's items, header and footer to the view model. It also
 * maps each item view model type to a view holder layout. RecyclerView returns null until
 * UpdateViewReferences has filled _recyclerView. Back presses go to the view model's cancel
 * command and skip the default back handling.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.Widget;

using AndroidX.RecyclerView.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Templates.Selectors;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.Views.Selectors;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Android.Views.ViewHolders;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Input;
using MvvmCross.Binding.Combiners;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
    [MvxActivityPresentation]
    [Register("eu.obratix.customers.torvitec.bluecontrol.ReviewMenuConfigurationsActivity")]
    [Activity(Theme = "@style/AppTheme")]
    public class ReviewMenuConfigurationsActivity : ListBaseActivity<ReviewMenuConfigurationViewModel>
    {
        private MvvmCross.DroidX.RecyclerView.MvxRecyclerView _recyclerView;

        /// <summary>
        /// Registers each instance created through this constructor with leak detection, which
        /// Dispose undoes.
        /// </summary>
        public ReviewMenuConfigurationsActivity()
        {
            LeakDetection.Default.Track(this);
        }

        /// <summary>
        /// Used by the Android runtime to wrap an existing Java object; it does not call Track.
        /// </summary>
        public ReviewMenuConfigurationsActivity(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        protected override MvvmCross.DroidX.RecyclerView.MvxRecyclerView RecyclerView => _recyclerView;

        protected override int ContentLayout => Resource.Layout.activity_review_menu_configurations;

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            // Looked up by the list base activity's id, so the layout named by ContentLayout must
            // contain a view with that id.
            _recyclerView = SafeFindViewById<MvvmCross.DroidX.RecyclerView.MvxRecyclerView>(Resource.Id.list_base_activity_recycler_view);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            // One converter instance is shared by the header and footer bindings, which each bind
            // a single view model to a Sources property.
            var defaultValueConverter = new SingleItemListValueConverter();

            SupportActionBar.SetUpAsCloseIndicator();

            var set = this.CreateBindingSet<ReviewMenuConfigurationsActivity, ReviewMenuConfigurationViewModel>(ViewModel);
            set.Bind(SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            // Bindings declared on the set do nothing until Apply is called at the end of this
            // method.
            set.Bind(Adapter).For(a => a.ItemsSource).To(vm => vm.Menus);

            set.Bind(Adapter).For(a => a.HeadersSource).To(vm => vm.HeaderViewModel).WithConversion(defaultValueConverter);
            set.Bind(Adapter).For(a => a.FootersSource).To(vm => vm.FooterViewModel).WithConversion(defaultValueConverter);

            set.Apply();
        }

        protected override ViewMappingCollection<ViewHolderMapping> NewViewMappingCollection()
        {
            // All five menu view model types share the MenuItemViewHolder layout, so menus of
            // different kinds look alike in the list.
            var itemLayoutResource = MenuItemViewHolder.DefaultLayout;

            var mappings = new ViewMappingCollection<ViewHolderMapping>();
            // The adapter picks a holder by the view model's type, so an item whose type has no
            // mapping here has no holder to display it.
            mappings.Add(new ViewHolderMapping<HeaderViewModel, HeaderViewHolder>(HeaderViewHolder.DefaultLayout));
            mappings.Add(new ViewHolderMapping<ClockMenuViewModel, MenuItemViewHolder>(itemLayoutResource));
            mappings.Add(new ViewHolderMapping<YearMenuViewModel, MenuItemViewHolder>(itemLayoutResource));
            mappings.Add(new ViewHolderMapping<ListMenuViewModel, MenuItemViewHolder>(itemLayoutResource));
            mappings.Add(new ViewHolderMapping<DayMonthMenuViewModel, MenuItemViewHolder>(itemLayoutResource));
            mappings.Add(new ViewHolderMapping<NumericMenuViewModel, MenuItemViewHolder>(itemLayoutResource));
            mappings.Add(new ViewHolderMapping<SingleButtonViewModel, SingleButtonViewHolder>(SingleButtonViewHolder.DefaultLayout));
            return mappings;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Runs after the base dispose, so tracking covers the whole teardown.
            LeakDetection.Default.StopTracking(this);
        }

        public override void OnBackPressed()
        {
            // Base is not called, so the activity is not closed here; the cancel command,
            // dispatched without a parameter, decides what happens.
            ViewModel.CancelCommand.Dispatch(null);
        }

        protected override void SetupRecyclerView()
        {
            base.SetupRecyclerView();

            // Runs after the base setup so the divider is added to the list the base class has
            // already configured.
            _recyclerView.SetSimpleDivider(Resource.Color.Middlegray40, 1);
        }
    }
}
