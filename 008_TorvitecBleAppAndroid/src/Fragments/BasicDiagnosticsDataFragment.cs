/*
 * Shows a device's basic diagnostics as a tab: last data request state, operating hours,
 * incomplete door cycles, recent errors and service indicators, plus busy, error and no-data
 * overlays. UpdateViewReferences looks up the controls in the layout named by ContentLayout.
 * CreateBindings then ties each control to a BasicDiagnosticsDataViewModel property or command in
 * one binding set. The toolbar menu follows the view model's HasDiagnosticsData flag: InflateMenus
 * adds items when bindings are made, and a PropertyChanged handler, attached in OnCreate and
 * removed in OnDestroy, adds or removes the extended-information item later. A listener attached
 * in OnViewCreated turns menu clicks into view model commands.
 */
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Google.Android.Material.FloatingActionButton;
using Android.Widget;
using Torvitec.App.Core.Binding;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using Torvitec.App.Android.Adapters;
using AndroidX.AppCompat.Widget;
using Torvitec.BleApp.Android.Presenters.Attributes;
using Torvitec.Core.Input;
using Torvitec.App.Core.Binding.BindingContext;

namespace Torvitec.BleApp.Android.Fragments
{
    /// <summary>
    /// Presents the fragment as a tab of TabOverviewViewModel, using the diagnostics title key and
    /// tab-bar icon.
    /// </summary>
    [TranslatedTabLayoutPresentation("diagnostics_title", Resource.Drawable.tabbar_icon_diagnostics, 2131297267, 2131297149,
                                        typeof(Torvitec.BleApp.Core.ViewModels.TabOverview.TabOverviewViewModel), false, null, false)]
    [Register("eu.torvitec.ast.telnotra.BasicDiagnosticsDataFragment")]
    public class BasicDiagnosticsDataFragment : 
        ApplianceBaseFragment<BasicDiagnosticsDataViewModel>
    {
        #region Controls

        /* Container */
        protected ViewGroup ContentView { get; set; }

        /* Body */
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

        /* Busy overlay control */
        protected ProgressBar BusyIndicator { get; set; }

        protected View BusyMask { get; set; }
        protected TextView BusyLabel { get; set; }

        /* No data view */
        protected ViewGroup NoDataView { get; set; }
        protected ImageView NoDataImageView { get; set; }
        protected FloatingActionButton RefreshDiagnosticsDataButton { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// Layout inflated for this fragment; every id looked up in UpdateViewReferences is
        /// expected to be in it.
        /// </summary>
        protected override int ContentLayout { get { return Resource.Layout.layout_basic_diagnostics_data; } }

        #endregion

        #region Constructors

        public BasicDiagnosticsDataFragment() { }
        /// <summary>
        /// Used by the Android runtime when it wraps an existing Java object instead of building a
        /// new fragment.
        /// </summary>
        public BasicDiagnosticsDataFragment(nint ptr, JniHandleOwnership ownership) : base(ptr, ownership) { }

        #endregion

        #region Lifecycle

        public override void OnCreate(Bundle bundle)
        {
            // The handler stays attached from creation until OnDestroy, so the menu keeps
            // following HasDiagnosticsData even while the view is rebuilt.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            base.OnCreate(bundle);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Removing the handler stops the view model from holding a reference to the destroyed
            // fragment and from touching its toolbar.
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
            SetupMenuClickListener();
		}

		/// <summary>
		/// Only HasDiagnosticsData changes matter; any other property name passes through with no
		/// effect.
		/// </summary>
		private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName.Equals(nameof(ViewModel.HasDiagnosticsData)))
            {
                // The FindItem checks make adding and removing idempotent. If InflateMenus already
                // added the item, a repeated true notification adds no duplicate, and a false
                // notification with no item present does nothing.
                if(ViewModel.HasDiagnosticsData && Toolbar.Menu.FindItem(Resource.Id.showExtendedInformations) == null)
                {
                    Toolbar.Menu.Add(0, Resource.Id.showExtendedInformations, 1, 2131886425);
                }
                else if (!ViewModel.HasDiagnosticsData && Toolbar.Menu.FindItem(Resource.Id.showExtendedInformations) != null)
                {
                    Toolbar.Menu.RemoveItem(Resource.Id.showExtendedInformations);
                }
            }
        }

        #endregion

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            NoDataView = FindViewById<ViewGroup>(Resource.Id.NoDataView);
            NoDataImageView = FindViewById<ImageView>(Resource.Id.no_data_view_image);

            BusyIndicator = FindViewById<ProgressBar>(global::Android.Resource.Id.Progress);
            BusyMask = FindViewById<View>(global::Android.Resource.Id.Mask);
            BusyLabel = FindViewById<TextView>(Resource.Id.busy_text);

            ErrorBox = FindViewById<RelativeLayout>(Resource.Id.error_label_box);
            // The label and shadow are searched inside ErrorBox, so they must be its descendants;
            // a null ErrorBox would throw here.
            ErrorLabel = ErrorBox.FindViewById<TextView>(Resource.Id.error_label);
            ErrorShadow = ErrorBox.FindViewById<ImageView>(Resource.Id.error_label_shadow);

            ContentView = FindViewById<ViewGroup>(Resource.Id.content_container);
            DiagnosticsStateValue = FindViewById<TextView>(Resource.Id.diagnostics_state_value);
            OperatingHoursCell = FindViewById<RelativeLayout>(Resource.Id.operating_hours_cell);
            OperatingHoursValue = FindViewById<TextView>(Resource.Id.operating_hours_value);
            DoorCyclesCell = FindViewById<RelativeLayout>(Resource.Id.door_cycles_cell);
            DoorCyclesValue = FindViewById<TextView>(Resource.Id.door_cycles_value);
            LastErrorTitle = FindViewById<TextView>(Resource.Id.last_errors_title);
            LastErrorRecyclerView = FindViewById<MvxRecyclerView>(Resource.Id.last_errors_recycler_view);
            HintTitle = FindViewById<TextView>(Resource.Id.service_indicators_title);
            HintsRecyclerView = FindViewById<MvxRecyclerView>(Resource.Id.service_indicators_recycler_view);
            RefreshDiagnosticsDataButton = FindViewById<FloatingActionButton>(Resource.Id.refresh_diagnistics_button);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            // Sets the title at once; the binding below keeps it current afterwards.
            Toolbar.Title = ViewModel.Title;

            // Create bindings and hook them to the ViewModel.
            var bindingSet = this.CreateBindingSet<BasicDiagnosticsDataFragment, BasicDiagnosticsDataViewModel>(ViewModel);
            {
                bindingSet.Bind(Toolbar)
                    .For(bar => bar.Title)
                    .To(vm => vm.Title);
                bindingSet.Bind(BusyIndicator)
                    .For(v => v.BindVisible())
                    .To(vm => vm.Busy);
                bindingSet.Bind(BusyMask)
                    .For(v => v.BindVisible())
                    .To(vm => vm.Busy);
                bindingSet.Bind(BusyLabel)
                    .To(vm => vm.BusyLabel);
                bindingSet.Bind(NoDataView)
                    .For(v => v.BindVisible())
                    .To(vm => vm.NoData);
                bindingSet.Bind(NoDataImageView)
                    .For(i => i.BindDrawableName())
                    .To(vm => vm.ImageName);
                // Binds to the negated NoData value, so the content and the no-data view are never
                // shown together. NoData true shows NoDataView and hides ContentView; false does
                // the opposite.
                bindingSet.Bind(ContentView)
                    .For(v => v.BindVisible())
                    .ByCombining(ValueCombiners.Not, vm => vm.NoData);
                bindingSet.Bind(ErrorLabel)
                    .To(vm => vm.ErrorMessage);
                // The box and its shadow share HasErrorMessage, so they appear and disappear
                // together.
                bindingSet.Bind(ErrorBox)
                    .For(v => v.BindVisible())
                    .To(vm => vm.HasErrorMessage);
                bindingSet.Bind(ErrorShadow)
                    .For(v => v.BindVisible())
                    .To(vm => vm.HasErrorMessage);
                bindingSet.Bind(DiagnosticsStateValue)
                    .To(vm => vm.LastDataRequest);
                bindingSet.Bind(OperatingHoursValue)
                    .To(vm => vm.OperatingHours);
                bindingSet.Bind(DoorCyclesValue)
                    .To(vm => vm.IncompleteDoorCycles);
                // Each list gets its own adapter, created with this fragment's BindingContext
                // before ItemsSource is bound, so its item views can be bound to their row items.
                LastErrorRecyclerView.Adapter = new RecyclerAdapter(BindingContext);
                bindingSet.Bind(LastErrorRecyclerView)
                    .For(a => a.ItemsSource)
                    .To(vm => vm.LastErrors);
                HintsRecyclerView.Adapter = new RecyclerAdapter(BindingContext);
                bindingSet.Bind(HintsRecyclerView)
                    .For(a => a.ItemsSource)
                    .To(vm => vm.ServiceIndicators);
                bindingSet.Bind(RefreshDiagnosticsDataButton)
                    .For(v => v.BindClick())
                    .To(vm => vm.TriggerRefreshDiagnosticsDataCommand);
                // A long click on the door cycles cell, not a normal click, runs the device log
                // list command.
                bindingSet.Bind(DoorCyclesCell)
                    .For(v => v.BindLongClick())
                    .To(vm => vm.TriggerShowDeviceLogListCommand);
            }
            // No binding in the set takes effect until Apply is called.
            bindingSet.Apply();

            // Menu items are added after binding, so the current HasDiagnosticsData value decides
            // whether the extended-information entry appears.
            InflateMenus();
        }

        private void InflateMenus()
        {
            // Covers only the state at binding time; ViewModel_PropertyChanged handles later
            // changes with the same id and order value, so both paths produce the same item.
            if(ViewModel.HasDiagnosticsData)
            {
                Toolbar.Menu.Add(0, Resource.Id.showExtendedInformations, 1, 2131886425);
            }

            // The support entry is always added, with order 2 so it sits after the
            // extended-information entry at order 1.
            Toolbar.Menu.Add(0, Resource.Id.show_support, 2, 2131886917);
        }

        private void SetupMenuClickListener()
		{
			Toolbar.MenuItemClick += (sender, e) =>
			{
				// Item ids other than the two below are ignored; both commands are dispatched with
				// a null parameter.
				switch (e.Item.ItemId)
				{
					case Resource.Id.showExtendedInformations:
						Commands.Dispatch(ViewModel.ShowExtendedDiagnosticsData, null);
						break;
                    case Resource.Id.show_support:
						Commands.Dispatch(ViewModel.NavigateToSupportCommand, null);
						break;
				}
			};
		}
    }
}
