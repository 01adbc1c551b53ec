/*
 * Shows the maintenance overview as a bound list with separate loading, empty, failure and reload
 * views, and dispatches view-model commands from toolbar menu taps. UpdateViewReferences creates
 * the adapter and looks up the views, and CreateBindings then uses them, so it must run after
 * UpdateViewReferences. CreateBindings attaches the adapter and its template selector and binds
 * each view's visibility to the view model's state flags. It then inflates one of two toolbar
 * menus, whose item ids the click handler matches to commands.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Templates.Selectors;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Views.Selectors;
using Torvitec.BlueControl.Android.Presenters.Attributes;
using Torvitec.BlueControl.Android.Views.ViewHolders;
using Torvitec.BlueControl.Android.Views.ViewHolders.ServiceAndMaintenance;
using Torvitec.BlueControl.Android.Views.ViewHolders.ServiceAndMaintenance.EventFeed;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using Torvitec.Core.Input;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Fragments
{
	[TranslatedTabLayoutPresentation(
		"service_and_maintenance_overview_title",
		2131165359,
		2131296824,
		2131296757,
		typeof(ServiceAndMaintenanceViewModel))]
	[Register("eu.obratix.customers.torvitec.bluecontrol.MaintenanceOverviewFragment")]

	public class MaintenanceOverviewFragment : BaseMaintenanceFragment<MaintenanceOverviewViewModel>
	{
		public MaintenanceOverviewFragment()
		{
		}

		public MaintenanceOverviewFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		protected override int ContentLayout => 2131493034;
		protected HeaderFooterAdapter Adapter { get; private set; }

		private ProgressBar ToolbarActivityIndicator { get; set; }

		// View refs
		View EmptyView { get; set; }
		View LoadingView { get; set; }
		View FailureView { get; set; }
		Button RetryButton { get; set; }
		TextView FailureLabel { get; set; }
		protected MvxRecyclerView RecyclerView { get; set; }

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			SetupMenuClickListener();
		}

		void SetupMenuClickListener()
		{
			// The handler is attached on every OnViewCreated call and maps a tapped item id to one
			// view-model command; ids not matched below are ignored.
			Toolbar.MenuItemClick += (sender, e) =>
			{
				int itemId = e.Item.ItemId;
				if (itemId == 2131296439) {
					ViewModel.ShowDopNumberCommand.Dispatch();
				}
				else if (itemId == 2131296708 || itemId == 2131296399) {
					if (itemId == 2131296399) {
						ViewModel.ShowControlInformationCommand.Dispatch();
					}
					else if (itemId == 2131296708) {
						ViewModel.ShareControlReportCommand.Dispatch();
					}
				}
			};
		}

		protected override void UpdateViewReferences()
		{
			base.UpdateViewReferences();

			// A new adapter is made on every call, so the binding to ItemsSource and the
			// RecyclerView hookup in CreateBindings must come after this to use the current
			// instance.
			Adapter = new HeaderFooterAdapter(BindingContext);

			// View refs
			EmptyView = FindViewById<View>(2131296453);
			LoadingView = FindViewById<View>(2131296556);
			FailureView = FindViewById<View>(2131296471);
			RetryButton = FindViewById<Button>(2131296368);
			FailureLabel = FindViewById<TextView>(2131296473);
			RecyclerView = FindViewById<MvxRecyclerView>(2131296660);
			ToolbarActivityIndicator = FindViewById<ProgressBar>(2131296793);
		}

		protected override void CreateBindings()
		{
			base.CreateBindings();

			// Attaching the adapter and template selector before Apply means they are already in
			// place when the binding first pushes Content into ItemsSource.
			SetupRecyclerView();

			var set = this.CreateBindingSet<MaintenanceOverviewFragment, MaintenanceOverviewViewModel>(ViewModel);
			set.Bind(ToolbarActivityIndicator)
				.For(v => v.BindVisible())
				.To(vm => vm.State.IsReloading)
				.OneWay();

			set.Bind(EmptyView)
				.For(v => v.BindVisible())
				.To(vm => vm.State.IsEmpty)
				.OneWay();

			set.Bind(FailureView)
				.For(v => v.BindVisible())
				.To(vm => vm.State.IsFailure)
				.OneWay();

			set.Bind(LoadingView)
				.For(v => v.BindVisible())
				.To(vm => vm.State.IsInitiallyLoading)
				.OneWay();

			// The retry button dispatches the same load command that fills Content, so a failed
			// load can be retried from the failure view.
			set.Bind(RetryButton)
				.To(vm => vm.LoadContentCommand)
				.OneWay();

			set.Bind(FailureLabel)
				.To(vm => vm.State.FailureMessage)
				.OneWay();

			set.Bind(Adapter)
				.For(a => a.ItemsSource)
				.To(vm => vm.Content);

			// Both flags must be true for the list to show. For example, HasContentOrReloading
			// true with IsNotFailure false hides the list while the failure view is shown.
			set.Bind(RecyclerView)
				.For(v => v.BindVisible())
				.ByCombining(ValueCombiners.And,
					vm => vm.State.HasContentOrReloading,
					vm => vm.State.IsNotFailure)
				.OneWay();

			set.Apply();

			// The menu is inflated once, after bindings, from the value of IsService at that
			// moment.
			InflateMenus();
		}

		protected virtual void SetupRecyclerView()
		{
			RecyclerView.Adapter = Adapter;
			// The selector picks a layout and view holder for each item from its view-model type,
			// using the mappings built below.
			var itemTemplateSelector = new DefaultViewModelItemTemplateSelector(NewViewMappingCollection());
			RecyclerView.Adapter.ItemTemplateSelector = itemTemplateSelector;
		}

		/// <summary>
		/// Protected so that subclasses overriding SetupRecyclerView can reuse or extend the same
		/// type-to-view-holder mappings.
		/// </summary>
		protected ViewMappingCollection<ViewHolderMapping> NewViewMappingCollection()
		{
			return new ViewMappingCollection<ViewHolderMapping>()
			{
				new ViewHolderMapping<ValueInfoViewModel, ValueInfoViewHolder>(2131492896),
				new ViewHolderMapping<ResetMaintenanceIntervalsViewModel, ResetMaintenanceIntervalsViewHolder>(2131492894),
				new ViewHolderMapping<DoorCyclesViewModel, DoorCyclesViewHolder>(2131492895),
				new ViewHolderMapping<WarningEventViewModel, WarningEventViewHolder>(2131492904),
				new ViewHolderMapping<MenuHistoryEventViewModel, MenuHistoryEventViewHolder>(2131492902),
				new ViewHolderMapping<PrimaryTitleViewModel, PrimaryTitleViewHolder>(2131492912),

				new ViewHolderMapping<EventSectionViewModel, EventSectionViewHolder>(2131492903),
				new ViewHolderMapping<SecondaryTitleViewModel, SecondaryTitleViewHolder>(2131492913)
			};
		}

		void InflateMenus()
		{
			// Service users get one menu and all others get the other, and the click handler only
			// reacts to ids present in the inflated menu.
			if (ViewModel.IsService)
			{
				Toolbar.InflateMenu(2131558402);
			}
			else
			{
				Toolbar.InflateMenu(2131558401);
			}
		}
	}
}
