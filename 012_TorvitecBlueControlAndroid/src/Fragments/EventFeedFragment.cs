/*
 * Shows an event feed as a list inside a tabbed maintenance screen, with loading, failure, empty
 * and partial-data states driven by EventFeedViewModel. After the base view is created,
 * OnCreateView builds the header/footer adapter, and UpdateViewReferences looks up each child
 * view. CreateBindings then attaches the adapter to the recycler view and installs a template
 * selector built from the item mappings. It also binds each view's visibility, text, enabled state
 * or command to the view model. The adapter and view references are fragment state that
 * CreateBindings and SetupRecyclerView read, so Init and UpdateViewReferences must have run before
 * them.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Presenters.Attributes;
using Torvitec.BlueControl.Android.Views;
using Torvitec.BlueControl.Android.Views.ViewHolders.ServiceAndMaintenance.EventFeed;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using AndroidView = Android.Views;

namespace Torvitec.BlueControl.Android.Fragments
{
    [TranslatedTabLayoutPresentation("service_and_maintenance_eventfeed_title", 2131165356, 2131296824, 2131296757, typeof(ServiceAndMaintenanceViewModel), false, null, false)]
    [Register("eu.obratix.customers.torvitec.bluecontrol.EventFeedFragment")]
    public class EventFeedFragment : BaseMaintenanceFragment<EventFeedViewModel>
    {
        private MvvmCross.DroidX.RecyclerView.MvxRecyclerView RecyclerView { get; set; }
        private ProgressBar ToolbarActivityIndicator { get; set; }
        private View LoadingView { get; set; }
        private View FailureView { get; set; }
        private View EmptyView { get; set; }
        private Button RetryButton { get; set; }
        private TextView FailureLabel { get; set; }

        private Button PartialDataButton { get; set; }
        private TextView ReloadOrPartialLabel { get; set; }
        private EventFeedFilter FilterView { get; set; }

        private View WarningOnlyPartialDataLoaded { get; set; }
        private TextView WarningPartialDataRetryTextButton { get; set; }
        private TextView WarningPartialDataLabel { get; set; }

        protected Torvitec.App.Android.Adapters.HeaderFooterAdapter Adapter { get; private set; }

        protected override int ContentLayout => 2131493033;

        public EventFeedFragment()
        {
        }

        /// <summary>
        /// Constructor that .NET for Android calls when it wraps an existing Java instance of this
        /// fragment; it only forwards the handle and its ownership to the base class.
        /// </summary>
        public EventFeedFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private void Init()
        {
            // Passing the fragment's BindingContext lets the adapter create item bindings in the
            // same context as the fragment's own bindings.
            Adapter = new Torvitec.App.Android.Adapters.HeaderFooterAdapter(BindingContext);
        }

        public override AndroidView.View OnCreateView(AndroidView.LayoutInflater inflater, AndroidView.ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Init runs only after base.OnCreateView has returned, so Adapter is null until then;
            // code that dereferences Adapter, such as SetupRecyclerView and the ItemsSource
            // binding, depends on this call having happened.
            Init();

            return view;
        }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            RecyclerView = FindViewById<MvvmCross.DroidX.RecyclerView.MvxRecyclerView>(2131296660);
            ToolbarActivityIndicator = FindViewById<ProgressBar>(2131296793);
            LoadingView = FindViewById<View>(2131296556);
            FailureView = FindViewById<View>(2131296471);
            EmptyView = FindViewById<View>(2131296454);
            RetryButton = FindViewById<Button>(2131296368);
            FailureLabel = FindViewById<TextView>(2131296473);
            PartialDataButton = FindViewById<Button>(2131296367);
            ReloadOrPartialLabel = FindViewById<TextView>(2131296661);
            FilterView = FindViewById<EventFeedFilter>(2131296462);

            WarningOnlyPartialDataLoaded = FindViewById<View>(2131296531);
            WarningPartialDataRetryTextButton = FindViewById<TextView>(2131296663);
            WarningPartialDataLabel = FindViewById<TextView>(2131296830);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            // SetupRecyclerView runs before the binding set is applied, so the ItemsSource binding
            // below fills an adapter that is already attached to the list and already has its
            // template selector.
            SetupRecyclerView();

            var set = this.CreateBindingSet<EventFeedFragment, EventFeedViewModel>(ViewModel);

            set.Bind(Toolbar)
               .For(t => t.Title)
               .To(vm => vm.Title)
               .OneWay();

            set.Bind(Adapter)
               .For(a => a.ItemsSource)
               .To(vm => vm.Content)
               .OneWay();

            set.Bind(LoadingView)
               .For(v => v.BindVisible())
               .To(vm => vm.State.IsInitiallyLoading)
               .OneWay();

            set.Bind(ToolbarActivityIndicator)
               .For(v => v.BindVisible())
               .To(vm => vm.State.IsReloading)
               .OneWay();

            // FailureView is visible both after a failed load and while partial content has not
            // yet been confirmed. The partial-data button and label inside it appear only when
            // HasPartialContent is true, so the user can either retry or accept the partial
            // result.
            set.Bind(FailureView)
               .For(v => v.BindVisible())
               .To(vm => vm.IsLoadFailureOrUnconfirmedPartialContent)
               .OneWay();

            set.Bind(RetryButton)
               .To(vm => vm.LoadContentCommand)
               .OneWay();

            // Not inverts IsLoading: IsLoading true gives Enabled false, so this button cannot
            // start a second load while one is running.
            set.Bind(RetryButton)
               .For(v => v.Enabled)
               .ByCombining(Torvitec.App.Core.Binding.ValueCombiners.Not, vm => vm.State.IsLoading)
               .OneWay();

            set.Bind(PartialDataButton)
               .For(v => v.BindVisible())
               .To(vm => vm.State.HasPartialContent)
               .OneWay();

            set.Bind(PartialDataButton)
               .To(vm => vm.ConfirmPartialContentCommand)
               .OneWay();

            set.Bind(ReloadOrPartialLabel)
               .For(v => v.BindVisible())
               .To(vm => vm.State.HasPartialContent)
               .OneWay();

            set.Bind(ReloadOrPartialLabel)
               .For(v => v.BindText())
               .To(vm => vm.RetryOrShowPartialLabel)
               .OneWay();

            set.Bind(FailureLabel)
               .For(v => v.BindText())
               .To(vm => vm.LoadingErrorLabel)
               .OneWay();

            // Once the partial content has been confirmed, this warning strip is shown. It offers
            // its own retry through the text button, which is bound below to the same
            // LoadContentCommand and the same inverted IsLoading rule as RetryButton.
            set.Bind(WarningOnlyPartialDataLoaded)
               .For(v => v.BindVisible())
               .To(vm => vm.HasConfirmedPartialContent)
               .OneWay();

            set.Bind(WarningPartialDataLabel)
               .For(v => v.BindText())
               .To(vm => vm.WarningPartialDataLoadedLabel)
               .OneWay();

            set.Bind(WarningPartialDataRetryTextButton)
               .For(v => v.Enabled)
               .ByCombining(Torvitec.App.Core.Binding.ValueCombiners.Not, vm => vm.State.IsLoading)
               .OneWay();

            set.Bind(WarningPartialDataRetryTextButton)
               .For(v => v.BindClick())
               .To(vm => vm.LoadContentCommand)
               .OneWay();

            set.Bind(EmptyView)
               .For(v => v.BindVisible())
               .To(vm => vm.IsEmpty)
               .OneWay();

            // The list and the filter are bound to the same property, so they are always shown or
            // hidden together.
            set.Bind(RecyclerView)
               .For(v => v.BindVisible())
               .To(vm => vm.HasLoadedAllOrPartialContentOrNone)
               .OneWay();

            set.Bind(FilterView)
               .For(v => v.BindVisible())
               .To(vm => vm.HasLoadedAllOrPartialContentOrNone)
               .OneWay();

            // The filter receives the header view model directly rather than through the binding
            // set; this happens before Apply, which activates the bindings declared above.
            FilterView.InitializeViewModel(ViewModel.HeaderViewModel);

            set.Apply();
        }

        protected Torvitec.App.Core.Views.Selectors.ViewMappingCollection<Torvitec.App.Android.Templates.Selectors.ViewHolderMapping> NewViewMappingCollection()
        {
            // Each mapping pairs an item view-model type with the view-holder type and the layout
            // used to display it. The five entries cover warning, menu history, daily rides,
            // maintenance and section items.
            var mappingCollection = new Torvitec.App.Core.Views.Selectors.ViewMappingCollection<Torvitec.App.Android.Templates.Selectors.ViewHolderMapping>
            {
                new Torvitec.App.Android.Templates.Selectors.ViewHolderMapping<WarningEventViewModel, WarningEventViewHolder>(2131492904),
                new Torvitec.App.Android.Templates.Selectors.ViewHolderMapping<MenuHistoryEventViewModel, MenuHistoryEventViewHolder>(2131492902),
                new Torvitec.App.Android.Templates.Selectors.ViewHolderMapping<DailyRidesEventViewModel, DailyRidesEventViewHolder>(2131492900),
                new Torvitec.App.Android.Templates.Selectors.ViewHolderMapping<MaintenanceEventViewModel, MaintenanceEventViewHolder>(2131492901),
                new Torvitec.App.Android.Templates.Selectors.ViewHolderMapping<EventSectionViewModel, EventSectionViewHolder>(2131492903),
            };

            return mappingCollection;
        }

        protected void SetupRecyclerView()
        {
            // The adapter is attached first and then given its selector; every call builds the
            // selector from a new mapping collection.
            RecyclerView.Adapter = Adapter;

            var templateSelector = new Torvitec.App.Android.Templates.Selectors.DefaultViewModelItemTemplateSelector(NewViewMappingCollection());

            Adapter.ItemTemplateSelector = templateSelector;
        }
    }
}
