/*
 * Acts as the service-and-maintenance page: it holds one device context and shows three child
 * pages for it (overview, event feed and settings). Prepare must run before Initialize, because
 * Initialize loads the context and builds the children from it, and each child shares the
 * disconnect command that Prepare creates. After loading, a system time sync runs in the
 * background. A BLE availability watcher and a reconnect message subscription can navigate away
 * from this page. Dispose releases the context and both subscriptions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection.Messages;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Bluetooth;
using Torvitec.BlueControl.Core.Commands;
using Torvitec.BlueControl.Core.Commissioning;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Commands;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.BlueControl.Core.Configurations;
using Torvitec.BlueControl.Core.Connection;
using Torvitec.BlueControl.Core.Connection.Dialogs;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Extensions.MvvmCross;
using Torvitec.BlueControl.Core.Extensions.MvvmCross.ViewModels;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Storage.Restoration;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class ServiceAndMaintenanceViewModel
        : PageViewModel<ServiceAndMaintenanceViewModel.Request>,
            IContextAwareViewModel<IConnectionAwareContext>,
            IDisconnectCommandable,
            IModificationIndication
    {
        /// <summary>
        /// Used to show the child pages, to pop back to the scan page and to open the
        /// BLE-unavailable page.
        /// </summary>
        private readonly IMvxNavigationService _navigationService;
        private readonly IMvxViewModelLocator _locator;
        private readonly Acr.UserDialogs.IUserDialogs _userDialogs;
        private readonly IMvxIoCProvider _iocProvider;
        /// <summary>
        /// Set in the constructor and disposed in Dispose, which clears it to null.
        /// </summary>
        private MvxSubscriptionToken _reconnectSubscription;

        /// <summary>
        /// Filled only by CreateChildren, one entry per category. Until Initialize runs it is
        /// empty, so the typed child properties return null.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<ServiceAndMaintenanceCategory, ContentLoadingViewModel<IConnectionAwareContext>>
            _children =
                new System.Collections.Generic.Dictionary<ServiceAndMaintenanceCategory, ContentLoadingViewModel<IConnectionAwareContext>>();
        private ServiceAndMaintenanceCategory _focusedCategory;
        /// <summary>
        /// Weak subscription to changes of BleAvailability.IsFullyAvailable. Disposed and cleared
        /// in Dispose.
        /// </summary>
        private IDisposable _bleAvailabilityChangedSubscription;
        /// <summary>
        /// True between ViewAppeared and ViewDestroy. Only while it is true does a BLE loss lead to
        /// the BLE-unavailable page.
        /// </summary>
        private bool _isVisible;

        public ServiceAndMaintenanceViewModel(
            IMvxNavigationService navigationService, IMvxViewModelLocatorCollection locatorCollection,
            Acr.UserDialogs.IUserDialogs userDialogs, IMvxIoCProvider iocProvider,
            IMvxMessenger messenger)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(locatorCollection, nameof(locatorCollection));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(messenger, nameof(messenger));

            _navigationService = navigationService;
            _locator = locatorCollection.FindViewModelLocator();
            _userDialogs = userDialogs;
            _iocProvider = iocProvider;

            Title = Strings.ServiceAndMaintenanceOverviewTitle;

            // BleAvailability is built through the IoC provider so that its own dependencies get
            // resolved, and it is subscribed to at once so that later changes reach
            // OnBleAvailabilityChanged.
            BleAvailability = iocProvider.IoCConstruct<BleAvailabilityViewModel>();
            _bleAvailabilityChangedSubscription = BleAvailability.WeakSubscribe(
                () => BleAvailability.IsFullyAvailable, OnBleAvailabilityChanged);

            // The handler is called on the main thread.
            _reconnectSubscription = messenger.SubscribeOnMainThread<ReconnectedToDeviceMessage>(OnReconnect);
        }

        public IConnectionAwareContext Context { get; private set; }

        /// <summary>
        /// Returns null when no child exists for the category or the child is not of the requested
        /// type, because GetChildTyped uses an as cast.
        /// </summary>
        public MaintenanceOverviewViewModel OverviewViewModel =>
            GetChildTyped<MaintenanceOverviewViewModel>(ServiceAndMaintenanceCategory.Overview);

        public EventFeedViewModel WarningsViewModel =>
            GetChildTyped<EventFeedViewModel>(ServiceAndMaintenanceCategory.EventFeed);

        public MaintenanceSettingsViewModel SettingsViewModel =>
            GetChildTyped<MaintenanceSettingsViewModel>(ServiceAndMaintenanceCategory.Settings);

        public BleAvailabilityViewModel BleAvailability { get; set; }

        /// <summary>
        /// A value that fails Guard.ValueExists is rejected. A real change also raises a change
        /// event for FocusedChildViewModelIndex, so bindings to either property stay in step.
        /// </summary>
        public ServiceAndMaintenanceCategory FocusedCategory
        {
            get { return _focusedCategory; }
            set
            {
                Guard.ValueExists(value);
                if (SetProperty(ref _focusedCategory, value))
                {
                    RaisePropertyChanged(() => FocusedChildViewModelIndex);
                }
            }
        }

        /// <summary>
        /// Maps the category to and from its numeric enum value. For example, setting 1 sets the
        /// category whose value is 1, which then goes through the FocusedCategory guard.
        /// </summary>
        public int FocusedChildViewModelIndex
        {
            get => (int)FocusedCategory;
            set => FocusedCategory = (ServiceAndMaintenanceCategory)value;
        }

        public IMvxAsyncCommand DisconnectCommand { get; private set; }

        /// <summary>
        /// Reads the settings child, so it can only be used after Initialize has created the
        /// children.
        /// </summary>
        public bool IsModified => SettingsViewModel.IsModified;

        public override void Prepare(Request parameter)
        {
            base.Prepare(parameter);

            Guard.NotNull(parameter, nameof(parameter));

            Context = parameter.Context;
            FocusedCategory = parameter.InitialCategory;

            // The command is bound to the connection of the context supplied here. Its
            // confirmation dialog gets this page as the IModificationIndication, so it can see
            // IsModified.
            var disconnectCommand = CommandFactory.Default
                .Create<DisconnectFromDeviceAsyncCommand>(new TypedArgument<IDeviceConnection>(Context.Connection));
            disconnectCommand.ConfirmDialog = new ModificationAwareDisconnectConfirmDialog(this, _userDialogs);
            DisconnectCommand = disconnectCommand;
        }

        public override async Task Initialize()
        {
            // Throws if Prepare has not supplied a Context. The context is loaded before any child
            // is built, because each child receives it.
            await InitializeContext().ConfigureAwait(false);

            CreateChildren();

            // The children are created before base.Initialize runs.
            await base.Initialize().ConfigureAwait(false);

            // note: This is not awaited, to prevent blocking the display of the view.
            SynchronizeTimeAsync().InterceptFailures();
        }

        /// <summary>
        /// Returns the context's load task. If Prepare never ran, it throws before any loading
        /// starts.
        /// </summary>
        private Task InitializeContext()
        {
            if (Context == null)
                throw new InvalidOperationException(
                    $"{GetType().Name} has not been prepared with a {nameof(Context)} instance " +
                    $"before initializing it");

            return Context.LoadAsync();
        }

        /// <summary>
        /// Assigning by key means that a repeated call replaces the existing children instead of
        /// adding duplicates.
        /// </summary>
        private void CreateChildren()
        {
            _children[ServiceAndMaintenanceCategory.Overview] =
                CreateChild<MaintenanceOverviewViewModel>();

            _children[ServiceAndMaintenanceCategory.EventFeed] =
                CreateChild<EventFeedViewModel>();

            _children[ServiceAndMaintenanceCategory.Settings] =
                CreateChild<MaintenanceSettingsViewModel>();
        }

        private T CreateChild<T>()
            where T : ContentLoadingViewModel<IConnectionAwareContext>
        {
            // The locator builds and loads the child view model with the shared context. The
            // page's disconnect command is then given to the child, so each child disconnects in
            // the same way.
            var viewModel = _locator.Load<T, IConnectionAwareContext>(Context);
            viewModel.DisconnectCommand = DisconnectCommand;
            return viewModel;
        }

        private T GetChildTyped<T>(ServiceAndMaintenanceCategory category)
            where T : ContentLoadingViewModel<IConnectionAwareContext>
        {
            return GetChild(category) as T;
        }

        private ContentLoadingViewModel<IConnectionAwareContext> GetChild(ServiceAndMaintenanceCategory category)
        {
            _children.TryGetValue(category, out ContentLoadingViewModel<IConnectionAwareContext> viewModel);
            return viewModel;
        }

        /// <summary>
        /// Navigates to every created child at once and completes when all navigations are done.
        /// Children are ordered by their position in the build configuration order. A category
        /// missing from that list gets IndexOf -1, so it sorts first.
        /// </summary>
        public Task ShowChildViewModelsAsync()
        {
            var order = BuildConfigurations.ServiceAndMaintenanceCategoriesOrder.ToList();

            return Task.WhenAll(
                from category in _children.Keys.OrderBy(category => order.IndexOf(category))
                select _navigationService.Navigate(GetChild(category))
            );
        }

        /// <summary>
        /// Reacts only when BLE becomes not fully available while the page is visible. It then
        /// opens the BLE-unavailable page and passes it the current connection.
        /// </summary>
        private void OnBleAvailabilityChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!BleAvailability.IsFullyAvailable && _isVisible)
            {
                _navigationService.Navigate<IDeviceConnection>(
                    _iocProvider.IoCConstruct<BleUnavailableViewModel>(),
                    Context.Connection);
            }
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Refreshes availability each time the view appears. Failures are intercepted, so they
            // do not break view appearance.
            BleAvailability.UpdateAsync().InterceptFailures();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            _isVisible = true;
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            _isVisible = false;
        }

        /// <summary>
        /// Each resource is null-checked and then cleared, so a second call does nothing more.
        /// ReconnectAfterResetAsync relies on this when it calls Dispose itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            Context?.Dispose();
            Context = null;

            _bleAvailabilityChangedSubscription?.Dispose();
            _bleAvailabilityChangedSubscription = null;

            BleAvailability?.Dispose();
            BleAvailability = null;

            _reconnectSubscription?.Dispose();
            _reconnectSubscription = null;
        }

        /// <summary>
        /// A reconnect message whose IsTeached flag is set is ignored. Otherwise the reset handling
        /// runs in the background with failures intercepted.
        /// </summary>
        private void OnReconnect(ReconnectedToDeviceMessage message)
        {
            if (message.IsTeached)
            {
                return;
            }

            ReconnectAfterResetAsync(message.Connection).InterceptFailures();
        }

        private async Task ReconnectAfterResetAsync(IDeviceConnection connection)
        {
            // Only connections that are IConnectable are handled. Any other connection leaves the
            // page as it is.
            if (!(connection is IConnectable connectable))
            {
                return;
            }

            // The page disposes itself, context included, while the connectable's disconnect lock
            // is held. The lock is released before any navigation begins.
            using (connectable.LockDisconnect())
            {
                Dispose(true);
            }

            // Navigation back to the scan page is finished before the short pause and the
            // commissioning command that reuses the same connection.
            await _navigationService.PopTo(typeof(ScanDataCodeAndConnectViewModel))
                .ConfigureAwait(continueOnCapturedContext: false);

            await Task.Delay(250)
                .ConfigureAwait(continueOnCapturedContext: false);

            await CommandFactory.Default
                .Create<NavigateToSelectKindOfCommissioningCommand>()
                .ExecuteForResultAsync(connection)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// A child container registers the current Context as a singleton, so that the constructed
        /// sync command is given this page's context.
        /// </summary>
        private Task SynchronizeTimeAsync()
        {
            var nested = _iocProvider.CreateChildContainer();
            nested.RegisterSingleton(Context);
            return nested.IoCConstruct<SynchronizeSystemTimeCommand>().ExecuteAsync();
        }

        /// <summary>
        /// Carries the context and the first category to focus. Both are checked when the Request
        /// is constructed, and the category defaults to Overview.
        /// </summary>
        public class Request
        {
            public Request(
                IConnectionAwareContext context,
                ServiceAndMaintenanceCategory initialCategory = ServiceAndMaintenanceCategory.Overview)
            {
                Guard.NotNull(context, nameof(context));
                Guard.ValueExists(initialCategory);

                Context = context;
                InitialCategory = initialCategory;
            }

            public IConnectionAwareContext Context { get; }

            public ServiceAndMaintenanceCategory InitialCategory { get; }
        }
    }
}
