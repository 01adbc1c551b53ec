/*
 * Shows a menu's available parameters in a recycler view, with a single header row above them and
 * the menu title in the action bar. The view model's header is wrapped into a one-item list for
 * the adapter's header source. Items are turned into rows by their view model type through
 * NewViewMappingCollection. An info menu entry is added only when the view model reports that info
 * exists. The parameterless constructor registers the activity with leak detection, and Dispose
 * stops tracking it.
 */
using System;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Bindings;
using Torvitec.App.Android.Templates.Selectors;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Converters;
using Torvitec.App.Core.Views.Selectors;
using Torvitec.BlueControl.Android.Views.ViewHolders;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.Core.Diagnostics;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
	[global::Android.App.ActivityAttribute(Theme = "@style/AppTheme", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
	[global::Android.Runtime.Register("com.example.bluecontrol.FunctionalListMenuActivity")]
	[MvxActivityPresentation]
	public class FunctionalListMenuActivity : ListBaseActivity<FunctionalListMenuViewModel>
	{
		MvvmCross.DroidX.RecyclerView.MvxRecyclerView ListMenuRecyclerView { get; set; }

		protected override int ContentLayout => Resource.Layout.view_functional_list_menu;

		int HeaderLayout => Resource.Layout.cell_simple_header;

		int CellLayout => Resource.Layout.cell_list_item;

		protected override MvvmCross.DroidX.RecyclerView.MvxRecyclerView RecyclerView => ListMenuRecyclerView;

		public FunctionalListMenuActivity()
		{
			LeakDetection.Default.Track(this);
		}

		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();

			// Inflates the content layout only once the view model has been assigned.
			SetContentView(ContentLayout);
		}

		public FunctionalListMenuActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
		{
		}

		protected override void UpdateViewReferences()
		{
			ListMenuRecyclerView = SafeFindViewById<MvvmCross.DroidX.RecyclerView.MvxRecyclerView>(Resource.Id.list);
		}

		protected override void CreateBindings()
		{
			base.CreateBindings();

			// The info menu is inflated and bound to ShowInfoCommand only when HasInfo is true, so
			// screens without info show no info action.
			if (ViewModel.HasInfo)
			{
				var menuItemSet = CreateMenuItemBindingSet(Resource.Menu.menu_list_menu);
				menuItemSet.Bind(Resource.Id.Info, ViewModel.ShowInfoCommand);
			}

			var set = this.CreateBindingSet<FunctionalListMenuActivity, FunctionalListMenuViewModel>(ViewModel);

			set.Bind(SupportActionBar)
				.For(sab => sab.Title)
				.To(v => v.Title)
				.OneWay();
				
			// The adapter expects a list of headers, so the converter wraps the single
			// HeaderViewModel into a one-element list.
			set.Bind(Adapter)
				.For(a => a.HeadersSource)
				.To(vm => vm.HeaderViewModel)
				.WithConversion(new SingleItemListValueConverter())
				.OneWay();

			set.Bind(Adapter)
				.For(a => a.ItemsSource)
				.To(vm => vm.AvailableParameters)
				.OneWay();

			set.Apply();
		}

		protected override ViewMappingCollection<ViewHolderMapping> NewViewMappingCollection()
		{
			// Rows are matched to a holder and a layout by view model type: MenuHeaderViewModel
			// renders with the simple header cell, and ParameterViewModel renders with the list
			// item cell.
			var collection = new ViewMappingCollection<ViewHolderMapping>();
			collection.Add(new ViewHolderMapping<MenuHeaderViewModel, MenuHeaderViewHolder>(HeaderLayout));
			collection.Add(new ViewHolderMapping<ParameterViewModel, ListMenuSequenceViewHolder>(CellLayout));

			return collection;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Stops the tracking started in the parameterless constructor, after the base disposal
			// has run.
			LeakDetection.Default.StopTracking(this);
		}

		/// <summary>
		/// Builds a header from the menu's title, the reset-data caption and its menu number,
		/// passing default(MenuNumber) as the last argument.
		/// </summary>
		protected virtual MenuHeaderViewModel CreateHeaderViewModel()
		{
			return new MenuHeaderViewModel(
				ViewModel.Title,
				Torvitec.BlueControl.Core.Localization.Strings.ResetDataCaption,
				ViewModel.MenuNumber,
				default(MenuNumber)
			);
		}
	}
}
