/*
 * Shows a list menu in a recycler view. Once the view model is attached it sets the layout, finds
 * the list view, and binds the action bar title, a single header and the view model's available
 * parameters to the base class's adapter. Header and parameter view models are mapped to their own
 * view holders and layouts. A leak tracker registers the instance when it is constructed and
 * releases it when it is disposed.
 */
namespace Torvitec.BlueControl.Android.Activities
{
	using System;
	using global::Android.App;
	using global::Android.Content.PM;
	using global::Android.Runtime;
	using Torvitec.App.Android.Activities;
	using Torvitec.App.Android.Bindings;
	using Torvitec.App.Android.Templates.Selectors;
	using Torvitec.App.Core.Binding.BindingContext;
	using Torvitec.App.Core.Converters;
	using Torvitec.App.Core.Views.Selectors;
	using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
	using Torvitec.BlueControl.Core.ViewModels.Headers;
	using MvvmCross.DroidX.RecyclerView;
	using MvvmCross.Platforms.Android.Presenters.Attributes;
	
	
	[Activity(Theme="@style/AppTheme", ConfigurationChanges=ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	[global::Android.Runtime.Register("eu.obratix.customers.torvitec.bluecontrol.ListMenuActivity")]
	[MvxActivityPresentationAttribute()]
	public class ListMenuActivity : ListBaseActivity<ListMenuViewModel>
	{
		/// <summary>
		/// Set by UpdateViewReferences and handed to the base class through the RecyclerView
		/// override, so it is null until that lookup has run.
		/// </summary>
		private MvxRecyclerView ListMenuRecyclerView { get; set; }
		
		protected override int ContentLayout
		{
			get { return 2131493030; }
		}
		
		private int CellLayout
		{
			get { return 2131492908; }
		}
		
		private int HeaderLayout
		{
			get { return 2131492944; }
		}
		
		protected override MvxRecyclerView RecyclerView
		{
			get { return ListMenuRecyclerView; }
		}
		
		public ListMenuActivity() : 
				base()
		{
			global::Torvitec.Core.Diagnostics.LeakDetection.Default.Track(this);
		}
		
		/// <summary>
		/// The content layout is applied only after the view model exists and the base handling has
		/// run.
		/// </summary>
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			this.SetContentView(ContentLayout);
		}

		/// <summary>
		/// The Android runtime uses this constructor to wrap an existing Java object; unlike the
		/// parameterless one, it does not register with the leak tracker.
		/// </summary>
		public ListMenuActivity(global::System.IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : 
				base(ptr, ownership)
		{
		}
		
		protected override void UpdateViewReferences()
		{
			this.ListMenuRecyclerView = this.SafeFindViewById<MvxRecyclerView>(2131296552);
		}
		
		protected override void CreateBindings()
		{
			base.CreateBindings();
			global::MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<ListMenuActivity, ListMenuViewModel> set;
			// The info menu item and its command binding are added only when the view model
			// reports that it has info.
			if ((base.ViewModel.HasInfo))
			{
				MenuItemBindingSet menuItemBindingSet;
				menuItemBindingSet = this.CreateMenuItemBindingSet(2131558400);
				menuItemBindingSet.Bind(2131296530, base.ViewModel.ShowInfoCommand);
			}

			set = this.CreateBindingSet<ListMenuActivity, ListMenuViewModel>(base.ViewModel);

			set.Bind(this.SupportActionBar).For(sab => sab.Title)
				.To(v => v.Title)
				.OneWay();

			// The single header view model goes through a converter so it can serve as the
			// adapter's headers source.
			set.Bind(Adapter).For(a => a.HeadersSource)
				.To(vm => vm.HeaderViewModel).WithConversion(new SingleItemListValueConverter(), null)
				.OneWay();

			set.Bind(Adapter).For(a => a.ItemsSource)
				.To(vm => vm.AvailableParameters)
				.OneWay();
			set.Apply();
		}
		
		/// <summary>
		/// Picks the view holder and layout by item view model type: headers use HeaderLayout and
		/// parameters use CellLayout.
		/// </summary>
		protected override ViewMappingCollection<ViewHolderMapping> NewViewMappingCollection()
		{
			var newMappings = new ViewMappingCollection<ViewHolderMapping>()
			{
				new ViewHolderMapping<MenuHeaderViewModel, Views.ViewHolders.MenuHeaderViewHolder>(HeaderLayout),
				new ViewHolderMapping<ParameterViewModel, Views.ViewHolders.ListMenuParameterViewHolder>(CellLayout)
			};
			return newMappings;
		}
		
		/// <summary>
		/// Base disposal runs first, and then the instance is removed from the leak tracker that
		/// the parameterless constructor registered it with.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			global::Torvitec.Core.Diagnostics.LeakDetection.Default.StopTracking(this);
		}
	}
}
