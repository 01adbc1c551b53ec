/*
 * Shows the maintenance or service settings menus as a list and wires them to
 * `MaintenanceSettingsViewModel` through MvvmCross bindings. `UpdateViewReferences` looks up the
 * views and creates the adapter, and `CreateBindings` then uses them. It attaches the adapter to
 * the recycler view, binds the menu items, footer, buttons, search box and load-state views, and
 * finally adds the toolbar menu that fits the view model's mode. `OnViewCreated` routes toolbar
 * item clicks to the view model's commands. The header with the send and revert buttons shows only
 * while the view model reports unsaved changes.
 */
using System;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.AppBar;
using Google.Android.Material.Card;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Templates.Selectors;
using Torvitec.Core.Input;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.App.Core.Views.Selectors;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Android.Presenters.Attributes;
using Torvitec.BlueControl.Android.Views.ViewHolders;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding;

namespace Torvitec.BlueControl.Android.Fragments
{
    [TranslatedTabLayoutPresentation(
        "service_and_maintenance_settings_title",
        Resource.Drawable.md_navigation_search,
        2131296824,
        2131296757,
        typeof(ServiceAndMaintenanceViewModel))]
    [global::Android.Runtime.Register("eu.example_agency.customers.torvitec.bluecontrol.MaintenanceSettingsFragment")]
    public class MaintenanceSettingsFragment : BaseMaintenanceFragment<MaintenanceSettingsViewModel>
    {
        protected override int ContentLayout => Resource.Layout.Fragment_ServiceAndMaintenance_Settings;

        /// <summary>
        /// Most menu kinds share this plain item layout; only functional list menus use the second
        /// layout below.
        /// </summary>
        private const int MenuItemLayout = Resource.Layout.ListItem_Menu;
        private const int MenuItemLayoutWithDivider = Resource.Layout.ListItem_FunctionalMenu;

        protected HeaderFooterAdapter Adapter { get; private set; }

        private global::Android.Widget.ProgressBar ToolbarActivityIndicator { get; set; }

        private CoordinatorLayout ListOfMenusContainer { get; set; }
        protected MvxRecyclerView RecyclerView { get; set; }
        private global::Android.Views.View LoadingView { get; set; }
        private global::Android.Views.View FailureView { get; set; }
        private global::Android.Views.View EmptyView { get; set; }
        private AppBarLayout HeaderContainer { get; set; }
        private ConstraintLayout SettingsHeaderView { get; set; }
        private global::Android.Widget.Button RetryButton { get; set; }
        private global::Android.Widget.Button SendSettingsButton { get; set; }
        private global::Android.Widget.Button RevertChangesButton { get; set; }
        private global::Android.Widget.TextView FailureLabel { get; set; }
        private SearchView MenuSearch { get; set; }

        /// <summary>
        /// Acts as a binding target that reacts only to true: when the view model becomes modified,
        /// the app bar expands so the header with the send and revert buttons comes into view.
        /// Setting false changes nothing, so the bar stays where the user scrolled it.
        /// </summary>
        public bool IsMenuModified
        {
            get
            {
                return ViewModel.IsModified;
            }

            set
            {
                if (value)
                {
                    HeaderContainer.SetExpanded(true);
                }
            }
        }

        /// <summary>
        /// Android re-creates fragments through the parameterless constructor, so it must stay
        /// public.
        /// </summary>
        public MaintenanceSettingsFragment()
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java object for this fragment.
        /// </summary>
        public MaintenanceSettingsFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            SetupMenuClickListener();
        }

        private void SetupMenuClickListener()
        {
            // Item ids matched by neither case are ignored here.
            Toolbar.MenuItemClick += (sender, e) =>
            {
                switch (e.Item.ItemId)
                {
                    case Resource.Id.action_save_template:
                        ViewModel.SaveTemplateCommand.Dispatch();
                        break;
                    case Resource.Id.action_reset:
                        ViewModel.NavigateToResetMenuCommand.Dispatch();
                        break;
                }
            };
        }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            // The adapter gets the fragment's binding context, so the item view holders bind
            // inside the same context as the fragment.
            Adapter = new HeaderFooterAdapter(BindingContext);

            ListOfMenusContainer = FindViewById<CoordinatorLayout>(Resource.Id.activity_listofmenu_container);
            RecyclerView = FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
            ToolbarActivityIndicator = FindViewById<global::Android.Widget.ProgressBar>(2131296793);
            LoadingView = FindViewById<global::Android.Views.View>(Resource.Id.loading_view);
            FailureView = FindViewById<global::Android.Views.View>(Resource.Id.failure_view);
            EmptyView = FindViewById<global::Android.Views.View>(Resource.Id.emptyView);
            HeaderContainer = FindViewById<AppBarLayout>(Resource.Id.settingsAppBarLayout);
            SettingsHeaderView = FindViewById<ConstraintLayout>(Resource.Id.settingsHeaderView);
            // The search view is looked up inside the app bar rather than the whole fragment, so
            // it must sit in that layout.
            MenuSearch = HeaderContainer.FindViewById<SearchView>(Resource.Id.menusSearch);
            RetryButton = FindViewById<global::Android.Widget.Button>(Resource.Id.retryButton);
            SendSettingsButton = FindViewById<global::Android.Widget.Button>(Resource.Id.sendSettingsButton);
            RevertChangesButton = FindViewById<global::Android.Widget.Button>(Resource.Id.revertChangesButton);
            FailureLabel = FindViewById<global::Android.Widget.TextView>(Resource.Id.failureLabel);
        }

        /// <summary>
        /// Maps each menu view model type to the view holder and layout that shows it. Six value
        /// menu types share `MenuItemViewHolder` with the plain layout, and single-button and
        /// functional menus get their own holders.
        /// </summary>
        protected ViewMappingCollection<ViewHolderMapping> NewViewMappingCollection()
        {
            return new ViewMappingCollection<ViewHolderMapping>
            {
                new ViewHolderMapping<ClockMenuViewModel, MenuItemViewHolder>(MenuItemLayout),
                new ViewHolderMapping<YearMenuViewModel, MenuItemViewHolder>(MenuItemLayout),
                new ViewHolderMapping<ListMenuViewModel, MenuItemViewHolder>(MenuItemLayout),
                new ViewHolderMapping<DayMonthMenuViewModel, MenuItemViewHolder>(MenuItemLayout),
                new ViewHolderMapping<NumericMenuViewModel, MenuItemViewHolder>(MenuItemLayout),
                new ViewHolderMapping<ManualControlViewModel, MenuItemViewHolder>(MenuItemLayout),
                new ViewHolderMapping<SingleButtonViewModel, SingleButtonViewHolder>(Resource.Layout.ListItem_SingleButton),
                new ViewHolderMapping<FunctionalListMenuViewModel, FunctionalMenuItemViewHolder>(MenuItemLayoutWithDivider),
            };
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            // The adapter must be attached with its template selector before the items binding
            // below fills it. It also relies on `Adapter` and `RecyclerView` already being set by
            // `UpdateViewReferences`.
            SetupRecyclerView();

            var set = this.CreateBindingSet<MaintenanceSettingsFragment, MaintenanceSettingsViewModel>(ViewModel);

            set.Bind(Adapter).For(a => a.ItemsSource).To(vm => vm.Menus);
            // The footer is a single view model, while `FootersSource` takes a list, so the
            // converter wraps it as a one-item list.
            set.Bind(Adapter).For(a => a.FootersSource).To(vm => vm.FooterViewModel).WithConversion(new SingleItemListValueConverter());
            set.Bind(SendSettingsButton).To(vm => vm.SendSettingsCommand).OneWay();
            set.Bind(RevertChangesButton).To(vm => vm.RevertChangesCommand).OneWay();
            set.Bind(SettingsHeaderView).For(v => v.BindVisible()).To(vm => vm.IsModified).OneWay();
            // The search box uses an event handler rather than a binding, so each keystroke is
            // pushed into the view model's query one way.
            MenuSearch.QueryTextChange += OnSearchQueryChanged;

            // These bindings map the load state to views: the full-screen loader for the first
            // load, the toolbar spinner for reloads, and the failure, empty or list view for the
            // outcome.
            set.Bind(LoadingView).For(v => v.BindVisible()).To(vm => vm.State.IsInitiallyLoading);
            set.Bind(ToolbarActivityIndicator).For(v => v.BindVisible()).To(vm => vm.State.IsReloading);
            set.Bind(FailureView).For(v => v.BindVisible()).To(vm => vm.State.IsFailure);
            set.Bind(RetryButton).To(vm => vm.LoadContentCommand);
            set.Bind(FailureLabel).To(vm => vm.State.FailureMessage);
            set.Bind(EmptyView).For(v => v.BindVisible()).To(vm => vm.State.IsEmpty);
            // The list stays visible during a reload, so existing content is not hidden behind the
            // toolbar spinner.
            set.Bind(ListOfMenusContainer).For(v => v.BindVisible()).To(vm => vm.State.HasContentOrReloading);

            set.Bind(this).For(v => v.IsMenuModified).To(vm => vm.IsModified).OneWay();

            set.Apply();

            // The menu is inflated after the bindings are applied and reads `IsService` from the
            // view model, so the view model must already be set at this point.
            InflateMenus();
        }

        protected virtual void SetupRecyclerView()
        {
            // The divider call below uses a transparent colour, so items are spaced rather than
            // separated by a visible line.
            RecyclerView.Adapter = Adapter;
            var selector = new DefaultViewModelItemTemplateSelector(NewViewMappingCollection());
            RecyclerView.Adapter.ItemTemplateSelector = selector;
            RecyclerViewExtensions.SetSimpleDivider(RecyclerView, Resource.Color.background_transparent, 1, true, true);
        }

        private void OnSearchQueryChanged(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            // Clearing the search box sends an empty string rather than null.
            ViewModel.SearchQuery = e.NewText;
        }

        private void InflateMenus()
        {
            // Service mode shows the malfunction settings menu and maintenance mode shows the
            // maintenance menu. The click handler above acts only on the save-template and reset
            // ids.
            if (ViewModel.IsService)
            {
                Toolbar.InflateMenu(Resource.Menu.service_malfunction_settings_menu);
            }
            else
            {
                Toolbar.InflateMenu(Resource.Menu.maintenance_settings_menu);
            }
        }
    }
}
