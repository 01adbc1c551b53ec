/*
 * Shows a list of control information rows, with a loading view, a failure view with a retry
 * button and an empty view, all driven by the list view model's state. View references are looked
 * up first, and the binding step then sets up the recycler view before binding the title, items
 * and state flags. Each row view model type is mapped to its own view holder and cell layout, and
 * the activity registers with leak detection while it lives.
 */
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using System;
using MvvmCross.DroidX.RecyclerView;

using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Widget;
using Android.OS;
using Android.Views;

using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Views.Selectors;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Templates.Selectors;
using Torvitec.BlueControl.Android.Views.ViewHolders;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using Torvitec.BlueControl.Android.Views.ViewHolders.ServiceAndMaintenance;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Binding;
using Torvitec.Core.Diagnostics;

namespace Torvitec.BlueControl.Android.Activities
{
    /// <summary>
    /// Screen size and orientation changes are handled in place, so rotating the device keeps this
    /// activity instance and its bindings rather than recreating them.
    /// </summary>
    [Activity(
				Theme = "@style/AppTheme",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    [Register("eu.example.customers.torvitec.bluecontrol.ControlInformationActivity")]
		[MvxActivityPresentation]
    public class ControlInformationActivity : ListBaseActivity<ControlInformationListViewModel>
    {
        private MvxRecyclerView ControlInformationRecyclerView { get; set; }
        private View LoadingView { get; set; }
        private View FailureView { get; set; }
        private View EmptyView { get; set; }
        private Button RetryButton { get; set; }

        protected override int ContentLayout => Resource.Layout.activity_control_information;
        protected override MvxRecyclerView RecyclerView => ControlInformationRecyclerView;

        public ControlInformationActivity()
        {
            // Paired with StopTracking in Dispose so leak detection can tell whether this instance
            // is released after it is disposed.
            LeakDetection.Default.Track(this);
        }

        public ControlInformationActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership)
            : base(ptr, ownership)
        {
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // The layout is inflated only once the view model is set, because the bindings need
            // both the views and the view model.
            SetContentView(ContentLayout);
        }

        protected override void UpdateViewReferences()
        {

            // SafeFindViewById is used for every view here, and the bindings in CreateBindings
            // rely on these properties.
            ControlInformationRecyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.ControlInformationRecyclerView);
            LoadingView = SafeFindViewById<View>(Resource.Id.LoadingView);
            FailureView = SafeFindViewById<View>(Resource.Id.FailureView);
            EmptyView = SafeFindViewById<View>(Resource.Id.EmptyView);
            RetryButton = SafeFindViewById<Button>(Resource.Id.RetryButton);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            // The adapter's ItemsSource is bound below, so the recycler view is set up before the
            // binding set is built.
            SetupRecyclerView();

            var set = this.CreateBindingSet<ControlInformationActivity, ControlInformationListViewModel>(ViewModel);

            set.Bind(SupportActionBar).For(v => v.Title).To(vm => vm.Title).OneWay();
            set.Bind(Adapter).For(a => a.ItemsSource).To(vm => vm.Content).OneWay();
            // The list stays visible while reloading, so existing rows are not hidden; LoadingView
            // is shown only on the first load.
            set.Bind(ControlInformationRecyclerView).For(v => v.BindVisible()).To(vm => vm.State.HasContentOrReloading).OneWay();
            set.Bind(FailureView).For(v => v.BindVisible()).To(vm => vm.State.IsFailure).OneWay();
            // With no For target, the retry button is bound to the command through its default
            // binding.
            set.Bind(RetryButton).To(vm => vm.LoadContentCommand);
            set.Bind(LoadingView).For(v => v.BindVisible()).To(vm => vm.State.IsInitiallyLoading).OneWay();
            set.Bind(EmptyView).For(v => v.BindVisible()).To(vm => vm.State.IsEmpty).OneWay();

            set.Apply();
        }

        protected override ViewMappingCollection<ViewHolderMapping> NewViewMappingCollection()
        {
            // Each mapping links a row view model type to a view holder and its cell layout; a row
            // whose type has no mapping here has no view holder.
            return new ViewMappingCollection<ViewHolderMapping>
            {
                new ViewHolderMapping<PrimaryTitleViewModel, PrimaryTitleViewHolder>(Resource.Layout.cell_primarytitle),
                new ViewHolderMapping<ValueInfoViewModel, ValueInfoViewHolder>(Resource.Layout.cell_valueinfo),
                new ViewHolderMapping<ValueInfoMaintenanceViewModel, ValueInfoWithMaintenanceViewHolder>(Resource.Layout.cell_valueinfowithmaintenance)
            };
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Tracking stops after the base disposal has run.
            LeakDetection.Default.StopTracking(this);
        }
    }
}
