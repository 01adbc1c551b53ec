/*
 * Runs the portrait screen that shows basic diagnostics data from BasicDiagnosticsDataViewModel:
 * door state, operating hours, incomplete door cycles, last errors and hints, plus busy, no-data
 * and error overlays. UpdateViewReferences looks up the views that CreateBindings later binds, so
 * the lookups must already have run when bindings are created. A PropertyChanged subscription held
 * between OnCreate and OnDestroy rebuilds the options menu whenever HasDiagnosticsData changes.
 * OnCreateOptionsMenu picks one of two menu resources from that flag, and OnOptionsItemSelected
 * maps menu items to view-model commands.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.FloatingActionButton;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.SensorPortrait)]
    [Register("com.example.customers.torvitec.bleapp.BasicDiagnosticsDataActivity")]
    [MvxActivityPresentation]
    public class BasicDiagnosticsDataActivity : BindingActivity<BasicDiagnosticsDataViewModel>
    {
        #region Properties

        protected ViewGroup ContentView { get; set; }

        protected TextView DiagnosticsStateValue { get; set; }

        protected RelativeLayout ErrorBox { get; set; }

        protected TextView ErrorLabel { get; set; }

        protected ImageView ErrorShadow { get; set; }

        protected RelativeLayout OperatingHoursCell { get; set; }

        protected TextView OperatingHoursValue { get; set; }

        protected RelativeLayout DoorCyclesCell { get; set; }

        protected TextView DoorCyclesValue { get; set; }

        protected TextView LastErrorTitle { get; set; }

        protected MvxRecyclerView LastErrorRecyclerView { get; set; }

        protected TextView HintTitle { get; set; }

        protected MvxRecyclerView HintsRecyclerView { get; set; }

        protected ProgressBar BusyIndicator { get; set; }

        protected View BusyMask { get; set; }

        protected TextView BusyLabel { get; set; }

        protected ViewGroup NoDataView { get; set; }

        protected ImageView NoDataImageView { get; set; }

        protected FloatingActionButton RefreshDiagnosticsDataButton { get; set; }

        protected override int ContentLayout => Resource.Layout.Page_BasicDiagnosticsData;

        #endregion

        #region Constructors

        public BasicDiagnosticsDataActivity()
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java instance through a JNI
        /// handle.
        /// </summary>
        public BasicDiagnosticsDataActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        #endregion

        #region Callbacks

        #region Activities

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Paired with the removal in OnDestroy, so the handler is attached only for the
            // activity's lifetime.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Without this the view model's event would keep a reference to the destroyed activity
            // and keep calling into it.
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        #endregion

        #region ViewModel

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // InvalidateOptionsMenu makes Android call OnCreateOptionsMenu again, which is
                // where this flag picks the menu; every other property change is ignored here.
                case nameof(ViewModel.HasDiagnosticsData):

                    // This need to be recalculated
                    InvalidateOptionsMenu();

                    break;
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Views

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            NoDataView = SafeFindViewById<ViewGroup>(Resource.Id.no_data_view);
            NoDataImageView = SafeFindViewById<ImageView>(Resource.Id.no_data_image_view);
            // The busy indicator and mask use framework ids from Android.Resource, not the app's
            // own resource ids.
            BusyIndicator = SafeFindViewById<ProgressBar>(global::Android.Resource.Id.Progress);
            BusyMask = SafeFindViewById<View>(global::Android.Resource.Id.Mask);
            BusyLabel = SafeFindViewById<TextView>(Resource.Id.busy_label);

            ErrorBox = SafeFindViewById<RelativeLayout>(Resource.Id.error_box);
            {
                var errorBoxView = ErrorBox;

                // The label and shadow are searched only inside the error box's subtree, so the
                // error box must be found first.
                ErrorLabel = errorBoxView.FindViewById<TextView>(Resource.Id.error_label);
                ErrorShadow = errorBoxView.FindViewById<ImageView>(Resource.Id.error_shadow);
            }
            ContentView = SafeFindViewById<ViewGroup>(Resource.Id.content_view);

            DiagnosticsStateValue = SafeFindViewById<TextView>(Resource.Id.diagnostics_state_value);

            OperatingHoursCell = SafeFindViewById<RelativeLayout>(Resource.Id.operating_hours_cell);
            OperatingHoursValue = SafeFindViewById<TextView>(Resource.Id.operating_hours_value);

            DoorCyclesCell = SafeFindViewById<RelativeLayout>(Resource.Id.door_cycles_creation_cell);
            DoorCyclesValue = SafeFindViewById<TextView>(Resource.Id.door_cycles_value);

            LastErrorTitle = SafeFindViewById<TextView>(Resource.Id.last_error_text_view);
            LastErrorRecyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.last_error_recycler_view);

            HintTitle = SafeFindViewById<TextView>(Resource.Id.hint_text_view);
            HintsRecyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.hints_recycler_view);

            RefreshDiagnosticsDataButton = SafeFindViewById<FloatingActionButton>(Resource.Id.refresh_diagnostics_data_floating_action_button);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet(ViewModel);

            set
                .Bind(SupportActionBar)
                    .For(bar => bar.Title)
                    .To(vm => vm.Title);


            set
                .Bind(BusyIndicator)
                    .For(v => v.BindVisible())
                    .To(vm => vm.Busy);

            set
                .Bind(BusyMask)
                    .For(v => v.BindVisible())
                    .To(vm => vm.Busy);

            set
                .Bind(BusyLabel)
                    .To(vm => vm.BusyLabel);


            set
                .Bind(NoDataView)
                    .For(v => v.BindVisible())
                    .To(vm => vm.NoData);

            set
                .Bind(NoDataImageView)
                   .For(i => i.BindDrawableName())
                   .To(vm => vm.ImageName);


            // ContentView's visibility is the negation of NoData, so ContentView and NoDataView
            // are never shown together: NoData true shows NoDataView and hides ContentView, and
            // false does the reverse.
            set
                .Bind(ContentView)
                    .For(v => v.BindVisible())
                    .ByCombining(ValueCombiners.Not, vm => vm.NoData);


            set
                .Bind(ErrorLabel)
                    .To(vm => vm.ErrorMessage);

            // The error box and its shadow both follow HasErrorMessage, so they appear and
            // disappear together.
            set
                .Bind(ErrorBox)
                    .For(v => v.BindVisible())
                    .To(vm => vm.HasErrorMessage);

            set
                .Bind(ErrorShadow)
                    .For(v => v.BindVisible())
                    .To(vm => vm.HasErrorMessage);


            set
                .Bind(DiagnosticsStateValue)
                    .To(vm => vm.LastDataRequest);

            set
                .Bind(OperatingHoursValue)
                    .To(vm => vm.OperatingHours);

            set
                .Bind(DoorCyclesValue)
                    .To(vm => vm.IncompleteDoorCycles);

            // Each list gets its own adapter built on the activity's binding context before the
            // ItemsSource binding is applied, so the bound items are rendered through
            // RecyclerAdapter.
            LastErrorRecyclerView.Adapter = new RecyclerAdapter(BindingContext);
            set
                .Bind(LastErrorRecyclerView)
                    .For(a => a.ItemsSource)
                    .To(vm => vm.LastErrors);

            HintsRecyclerView.Adapter = new RecyclerAdapter(BindingContext);
            set
                .Bind(HintsRecyclerView)
                    .For(a => a.ItemsSource)
                    .To(vm => vm.DiagnosticsDataHints);

            // A tap on the floating button runs TriggerRefreshDiagnosticsDataCommand through the
            // click binding.
            set
                .Bind(RefreshDiagnosticsDataButton)
                    .For(v => v.BindClick())
                    .To(vm => vm.TriggerRefreshDiagnosticsDataCommand);

            // None of the bindings declared on the set take effect until Apply is called.
            set.Apply();
        }

        #endregion

        #region TopBar

        /// <summary>
        /// Both branches return true, so a menu is always shown; only its resource changes. With
        /// HasDiagnosticsData true the with-detail menu is inflated, otherwise the plain one.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (ViewModel.HasDiagnosticsData)
            {
                MenuInflater.Inflate(Resource.Menu.basic_diagnostics_data_with_detail_menu, menu);
                return true;
            }
            else
            {
                MenuInflater.Inflate(Resource.Menu.basic_diagnostics_data_menu, menu);
                return true;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Stays null for any item id not listed below, including the action bar's home button.
            ICommand commandToExecute = null;

            switch (item.ItemId)
            {
                case Resource.Id.extended_diagnostics_data_menu:
                    commandToExecute = ViewModel.ShowExtendedDiagnosticsData;
                    break;

                case Resource.Id.help_menu:
                    commandToExecute = ViewModel.NavigateToSupportCommand;
                    break;
            }


            // A null command or one whose CanExecute is false gives false, so the item is reported
            // as not handled. For example, tapping help_menu while NavigateToSupportCommand can
            // execute runs it and returns true.
            if (commandToExecute?.CanExecute(null) ?? false)
            {
                commandToExecute.Execute(null);
                return true;
            }

            return false;
        }

        #endregion

        #endregion
    }
}
