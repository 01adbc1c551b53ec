/*
 * Shows a portrait screen of extended diagnostics read through ExtendedDiagnosticsDataViewModel.
 * It displays text values for the last data request, incomplete door cycles and factory resets,
 * plus two lists of recent errors and learning trips. A busy overlay, an empty-state view, an
 * error banner and a refresh button complete the screen. UpdateViewReferences stores the looked-up
 * views in protected properties, and CreateBindings, which needs those properties set, ties them
 * to view-model members in a single binding set.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.FloatingActionButton;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// The activity is not exported and is registered under a fixed Java class name, so only this
    /// app can start it.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme", Exported = false)]
    [Register("eu.torvitec.ast.telnotra.ExtendedDiagnosticsDataActivity")]
    [MvxActivityPresentation]
    public class ExtendedDiagnosticsDataActivity : BindingActivity<ExtendedDiagnosticsDataViewModel>
    {
        #region Controls

        /// <summary>
        /// Wraps all diagnostics content so that the whole block can be hidden when there is no
        /// data.
        /// </summary>
        protected ViewGroup ContentView { get; set; }

        protected TextView DiagnosticsStateValue { get; set; }
        protected RelativeLayout ErrorBox { get; set; }
        protected TextView ErrorLabel { get; set; }
        protected ImageView ErrorShadow { get; set; }

        protected RelativeLayout DoorCyclesCell { get; set; }
        protected TextView DoorCyclesValue { get; set; }
        protected RelativeLayout LastFactoryResetCell { get; set; }
        protected TextView LastFactoryResetValue { get; set; }
        protected RelativeLayout FactoryResetCounterCell { get; set; }
        protected TextView FactoryResetCounterValue { get; set; }

        protected TextView LearningTripsTitle { get; set; }
        protected MvxRecyclerView LearningTripsRecyclerView { get; set; }
        protected TextView LastErrorTitle { get; set; }
        protected MvxRecyclerView LastErrorRecyclerView { get; set; }

        protected ProgressBar BusyIndicator { get; set; }
        /// <summary>
        /// Overlay shown together with the progress bar while the view model reports Busy.
        /// </summary>
        protected global::Android.Views.View BusyMask { get; set; }
        protected TextView BusyLabel { get; set; }
        protected ViewGroup NoDataView { get; set; }
        protected ImageView NoDataImageView { get; set; }
        protected FloatingActionButton RefreshDiagnosticsDataButton { get; set; }
        #endregion

        protected override int ContentLayout
        {
            get { return Resource.Layout.activity_extended_diagnostics_data; }
        }

        public ExtendedDiagnosticsDataActivity()
        {
        }

        /// <summary>
        /// Constructor the Xamarin runtime calls when it wraps an existing Java peer.
        /// </summary>
        public ExtendedDiagnosticsDataActivity(nint ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            NoDataView = SafeFindViewById<ViewGroup>(Resource.Id.no_data_view);
            NoDataImageView = SafeFindViewById<ImageView>(Resource.Id.no_data_no_data_imageview);
            // The progress bar and mask use Android framework ids rather than app resource ids, so
            // the layout must declare them with the android: id prefix.
            BusyIndicator = SafeFindViewById<ProgressBar>(global::Android.Resource.Id.Progress);
            BusyMask = SafeFindViewById<global::Android.Views.View>(global::Android.Resource.Id.Mask);
            BusyLabel = SafeFindViewById<TextView>(Resource.Id.busy_label);

            ErrorBox = SafeFindViewById<RelativeLayout>(Resource.Id.error_box);
            // The error label and shadow are searched only within ErrorBox, so their ids just need
            // to be unique inside that box.
            ErrorLabel = ErrorBox.FindViewById<TextView>(Resource.Id.not_paired_error_message);
            ErrorShadow = ErrorBox.FindViewById<ImageView>(Resource.Id.error_box_shadow);

            ContentView = SafeFindViewById<ViewGroup>(Resource.Id.container_wrapper);
            DiagnosticsStateValue = SafeFindViewById<TextView>(Resource.Id.diagnostics_data_value);

            // Each value cell and its value TextView are looked up separately, but only the value
            // views are bound below.
            DoorCyclesCell = SafeFindViewById<RelativeLayout>(Resource.Id.extended_diagnostics_door_cycles_cell);
            DoorCyclesValue = SafeFindViewById<TextView>(Resource.Id.extended_diagnostics_door_cycles_value);
            LastFactoryResetCell = SafeFindViewById<RelativeLayout>(Resource.Id.extended_diagnostics_last_factory_reset_cell);
            LastFactoryResetValue = SafeFindViewById<TextView>(Resource.Id.extended_diagnostics_last_factory_reset_value);
            FactoryResetCounterCell = SafeFindViewById<RelativeLayout>(Resource.Id.extended_diagnostics_factory_reset_counter_cell);
            FactoryResetCounterValue = SafeFindViewById<TextView>(Resource.Id.extended_diagnostics_factory_reset_counter_value);

            LearningTripsTitle = SafeFindViewById<TextView>(Resource.Id.diagnostics_learning_trips_title);
            LearningTripsRecyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.learning_trips_recycler_view);
            LastErrorTitle = SafeFindViewById<TextView>(Resource.Id.diagnostics_last_errors_title);
            LastErrorRecyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.last_errors_recycler_view);
            RefreshDiagnosticsDataButton = SafeFindViewById<FloatingActionButton>(Resource.Id.refresh_diagnostics_data_fab);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<ExtendedDiagnosticsDataActivity, ExtendedDiagnosticsDataViewModel>();
            // The progress bar and mask both follow Busy, so the mask is shown exactly while the
            // indicator spins.
            set.Bind(BusyIndicator).For(v => v.BindVisible()).To(vm => vm.Busy);
            set.Bind(BusyMask).For(v => v.BindVisible()).To(vm => vm.Busy);
            set.Bind(BusyLabel).To(vm => vm.BusyLabel);

            set.Bind(NoDataView).For(v => v.BindVisible()).To(vm => vm.NoData);
            set.Bind(NoDataImageView).For(i => i.BindDrawableName()).To(vm => vm.ImageName);

            // Not inverts NoData, so either the content wrapper or the empty-state view is shown,
            // never both.
            set.Bind(ContentView).For(v => v.BindVisible()).ByCombining(ValueCombiners.Not, vm => vm.NoData);

            set.Bind(ErrorLabel).To(vm => vm.ErrorMessage);

            // The error box and its shadow are tied to the same flag and therefore toggle
            // together.
            set.Bind(ErrorBox).For(v => v.BindVisible()).To(vm => vm.HasErrorMessage);
            set.Bind(ErrorShadow).For(v => v.BindVisible()).To(vm => vm.HasErrorMessage);

            set.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);

            // These TextViews bind to their default text target, so each shows the string form of
            // its view-model property.
            set.Bind(DiagnosticsStateValue).To(vm => vm.LastDataRequest); 
            set.Bind(DoorCyclesValue).To(vm => vm.IncompleteDoorCycles); 
            set.Bind(LastFactoryResetValue).To(vm => vm.LastFactoryReset); 
            set.Bind(FactoryResetCounterValue).To(vm => vm.FactoryResetCounter);

            // Each list gets its own adapter built on the activity's BindingContext, assigned
            // before the ItemsSource binding so that the bound items reach that adapter.
            LastErrorRecyclerView.Adapter = new RecyclerAdapter(BindingContext);
            set.Bind(LastErrorRecyclerView).For(a => a.ItemsSource).To(vm => vm.LastErrors);

            LearningTripsRecyclerView.Adapter = new RecyclerAdapter(BindingContext);
            set.Bind(LearningTripsRecyclerView).For(a => a.ItemsSource).To(vm => vm.LastLearningTrips);
             
            // Tapping the floating button runs TriggerRefreshDiagnosticsDataCommand on the view
            // model.
            set.Bind(RefreshDiagnosticsDataButton).For(v => v.BindClick()).To(vm => vm.TriggerRefreshDiagnosticsDataCommand);

            // The bindings become active only when Apply runs.
            set.Apply();
        }
    }
}
