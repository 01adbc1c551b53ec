/*
 * Keeps the home screen's list of known BLE appliances in step with the appliances service, builds
 * one item view model per appliance, and runs the startup sequence and the app-link shortcut that
 * triggers a channel. Startup comes from two places: Initialize and ViewAppearing on iOS, and
 * ShowStartup again on every ApplicationResumedMessage, with ApplicationPausedMessage cancelling
 * the running sequence. SubscribeToEvents wires the known-device, connected-count, authentication,
 * rating and lifecycle handlers. Those handlers rebuild or reorder the sorted collection and
 * recount connected devices that match no item. Dispose undoes the subscriptions and disposes
 * every item, the BLE availability view model and the scan listener.
 */
using Acr.UserDialogs;
using Torvitec.App.Core;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Messages;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Models.ViewModelParameters;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.ViewModels.ViewModelParameters;
using Torvitec.App.Core.VersionInfo;
using Torvitec.BleApp.Core.Collections;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Events;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.AppLinks;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Services.Common;
using Torvitec.BleApp.Core.Services.HelpDesk;
using Torvitec.BleApp.Core.Views;
using Torvitec.Core;
using Torvitec.Core.Collections.ObjectModel;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Input;
using Torvitec.Core.Linq;
using Torvitec.Core.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Plugin.InAppBilling;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// Page view model prepared with an AppLinkParameter, whose payload carries an optional
    /// channel-execution request.
    /// </summary>
    public class ApplianceListViewModel : PageViewModel<AppLinkParameter>
    {
        private readonly IDeviceScannerService _devicesService;
        private readonly IAppliancesService _appliancesService;
        private readonly IKeyChainService _keyChainService;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IMvxIoCProvider _iocProvider;
        private readonly IPermissionsService _permissionsService;
        private readonly IVersionInfoService _versionInfoService;
        private readonly IMvxMessenger _messageBus;
        private readonly IUserAuthenticationService _userAuthenticationService;
        /// <summary>
        /// Creates one connectivity object per appliance in NewViewModelForAppliance.
        /// </summary>
        private readonly IApplianceConnectivityFactory _applianceConnectivityFactory;
        private readonly IUserHelpService _userHelpService;
        private readonly IApplicationConfiguration _applicationConfiguration;

        private readonly IUserDialogs _userDialogs;
        private readonly IEssentialsDeviceInfoService _deviceInfo;
        private readonly IInAppMessageService _inAppMessageService;

        /// <summary>
        /// Backing sorted collection; Appliances is a read-only wrapper over it, so the view sees
        /// every add, remove and resort made here.
        /// </summary>
        private SortedApplianceViewModelCollection _appliances;
        /// <summary>
        /// Set before the first permission check in ScanForDevicesAsync, so the scan permissions
        /// are requested at most once per instance.
        /// </summary>
        private bool _requestedPermissions;
        private bool _canStartTeaching;
        /// <summary>
        /// Guard for ShowVersionInfo; it is set before the awaited check and is not cleared here,
        /// so the version alert is attempted at most once per instance.
        /// </summary>
        private bool _tryShowVersionActive;
        /// <summary>
        /// Raw count of connected devices with no matching item; the public getter hides it while
        /// BLE is not fully available.
        /// </summary>
        private int _currentlyConnectedDevices;

        /// <summary>
        /// Raised after login and after logout so the view can refresh its account-related UI.
        /// </summary>
        private readonly MvxInteraction _authenticationChangeInteraction = new MvxInteraction();

        private IDisposable _knownDevicesCollectionChangedSubscription;
        private IDisposable _knownDeviceUpdatedSubscription;
        private IDisposable _connectedDevicesChangedSubscription;
        /// <summary>
        /// Token of the running device scan; non-null means scanning has started, which
        /// ScanForDevicesAsync and the resume handler both check.
        /// </summary>
        private IDisposable _scanListener;
        private IDisposable _userAuthenticatedSubscription;
        private IDisposable _logoutFinishedSubscription;
        private IDisposable _bleAvailabilityChangedSubscription;
        private IDisposable _showRatingSubscription;
        private IDisposable _subscribeApplicationResumedMessage;
        private IDisposable _subscribeApplicationPausedMessage;

        private ICommand _showAccountCommand;
        private ICommand _showLoginCommand;
        private ICommand _showRegisterCommand;
        private ICommand _showKeyContingentCommand;
        private ICommand _showLegalInfoCommand;
        private ICommand _startTeachingNewHardwareCommand;
        private ICommand _showFaqCommand;
        private ICommand _showSupportCommand;
        private ICommand _showInAppMessagesCommand;
        private IMvxAsyncCommand _showOnboardingCommand;
        private IMvxAsyncCommand<(int, int)> _reorderAppliancesCommand;
        /// <summary>
        /// Raised only for rating messages that allow rating.
        /// </summary>
        private readonly MvxInteraction _showRatingInteraction = new MvxInteraction();

        /// <summary>
        /// True from Initialize until ViewDisappearing.
        /// </summary>
        private bool _visible;
        private bool _isUserAuthenticated;
        private int _newInAppMessageCounter;

        // Shared by the list's instances: a link navigates to the list while it is shown, so the
        // page on top (single top) keeps its own view model and runs the request.
        private static ExecuteChannel _parameter;
        private bool _shouldShowDisclosure;

        /// <summary>
        /// Replaced on each ShowStartup call and cancelled by OnApplicationPausedMessage, so only
        /// the latest startup sequence can be stopped.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSourceStartup;
        /// <summary>
        /// Makes the iOS path in ViewAppearing call LoadStartUp only on the first appearance.
        /// </summary>
        private bool _alreadyShown;
        /// <summary>
        /// How old an app-link execution request may be and still run; older requests are dropped.
        /// </summary>
        private readonly TimeSpan _widgetExecutionTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Every dependency except the connectivity factory is checked by Guard.NotNull before
        /// assignment.
        /// </summary>
        public ApplianceListViewModel(IDeviceScannerService devicesService,
            IAppliancesService appliancesService,
            IKeyChainService keyChainService,
            IApplianceConnectivityFactory applianceConnectivityFactory,
            IMvxExtendedNavigationService navigationService,
            IMvxIoCProvider iocProvider,
            IPermissionsService permissionsService,
            IMvxMessenger messageBus,
            IUserAuthenticationService userAuthenticationService,
            IUserHelpService userHelpService,
            IApplicationConfiguration applicationConfiguration,
            IVersionInfoService versionInfoService,
            IUserDialogs userDialogs,
            IEssentialsDeviceInfoService deviceInfo,
            IInAppMessageService inAppMessageService
        )
        {
            Guard.NotNull(devicesService, nameof(devicesService));
            Guard.NotNull(appliancesService, nameof(appliancesService));
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(permissionsService, nameof(permissionsService));
            Guard.NotNull(messageBus, nameof(messageBus));
            Guard.NotNull(userAuthenticationService, nameof(userAuthenticationService));
            Guard.NotNull(userHelpService, nameof(userHelpService));
            Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
            Guard.NotNull(versionInfoService, nameof(versionInfoService));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(deviceInfo, nameof(deviceInfo));
            Guard.NotNull(inAppMessageService, nameof(inAppMessageService));

            _devicesService = devicesService;
            _appliancesService = appliancesService;
            _keyChainService = keyChainService;
            _navigationService = navigationService;
            _iocProvider = iocProvider;
            _permissionsService = permissionsService;
            _messageBus = messageBus;
            _userAuthenticationService = userAuthenticationService;
            _userHelpService = userHelpService;
            _applicationConfiguration = applicationConfiguration;
            _versionInfoService = versionInfoService;

            _userDialogs = userDialogs;
            _deviceInfo = deviceInfo;
            _inAppMessageService = inAppMessageService;

            Title = Strings.ViewAppliancelist;
            _applianceConnectivityFactory = applianceConnectivityFactory;

            // BLE availability has its own view model, built through the container so its
            // dependencies are resolved there.
            BleAvailability = iocProvider.IoCConstruct<BleAvailabilityViewModel>();
            // A weak subscription to IsFullyAvailable; CanStartTeaching and
            // UnknownCurrentlyConnectedDevices both depend on it, so the handler re-raises them.
            _bleAvailabilityChangedSubscription =
                BleAvailability.WeakSubscribe(() => BleAvailability.IsFullyAvailable, OnBleAvailabilityChanged);
        }

        /// <summary>
        /// The order matters: known devices must be fetched before InitViewModels snapshots them,
        /// and the subscriptions come last so change events update a collection that already
        /// exists.
        /// </summary>
        public void LoadStartUp()
        {
            // Blocks the calling thread until the service has its known-device list.
            _appliancesService.FetchKnownDevicesBlocking();

            // Builds the items; SubscribeToEvents then routes later changes to the handlers below.
            InitViewModels();
            SubscribeToEvents();
        }

        public override void Prepare(AppLinkParameter parameter)
        {
            base.Prepare(parameter);
            // Holds the shortcut request of an "executechannel" app link, which
            // OnConnectedDevicesCountChanged executes once its device connects.
            _parameter = (ExecuteChannel)parameter.AppLink.Payload;
        }

        /// <summary>
        /// Both calls are started without being awaited, so base initialization does not wait for
        /// billing checks or the startup dialogs.
        /// </summary>
        public override async Task Initialize()
        {
            _visible = true;

            // Failures are intercepted so a billing error never faults initialization.
            RetryInAppPurchaseValidation().InterceptFailures();
            // On iOS the startup sequence starts here; on resume, OnApplicationResumedMessage
            // starts it again on all platforms.
            if (_deviceInfo.Platform == DevicePlatform.iOS)
            {
                ShowStartup().InterceptFailures();
            }

            await base.Initialize();
        }

        /// <summary>
        /// Builds item view models from the current known devices. An existing but empty collection
        /// is filled in place so the wrapper already bound to the view stays valid; otherwise a new
        /// collection and wrapper replace the old ones.
        /// </summary>
        private void InitViewModels()
        {
            try
            {
                // ToArray snapshots the devices, but Select is lazy, so NewViewModelForAppliance
                // actually runs inside AddRange or the constructor and its exceptions land in the
                // catch below.
                var newVms = _appliancesService.KnownDevices.ToArray().Select(NewViewModelForAppliance);

                // Example: after an earlier call produced 0 items, a later call with 3 devices
                // adds 3 items to the same collection instead of swapping it out.
                if (_appliances != null && _appliances.Count == 0)
                {
                    _appliances.AddRange(newVms);
                }
                else
                {
                    // The sorted collection orders the items on construction, so the initial list
                    // is already sorted.
                    _appliances = new SortedApplianceViewModelCollection(newVms);
                    Appliances = new ReadOnlyObservableList<ApplianceItemViewModel>(_appliances);
                }
            }
            catch (Exception ex)
            {
                // On any failure the error goes to App Center and the list falls back to empty
                // rather than leaving Appliances null.
                Crashes.TrackError(ex);
                _appliances = new SortedApplianceViewModelCollection();
                Appliances = new ReadOnlyObservableList<ApplianceItemViewModel>(_appliances);
            }

            // Raised in both branches because Appliances may be a new object and HasAppliances
            // reads its count.
            RaisePropertyChanged(() => Appliances);
            RaisePropertyChanged(() => HasAppliances);
        }

        /// <summary>
        /// ConfigureAwait(false) means IsUserAuthenticated may be set off the UI thread.
        /// </summary>
        private async Task CheckUserAuthentication() =>
            IsUserAuthenticated = await _userAuthenticationService.IsLoggedIn().ConfigureAwait(false);

        /// <summary>
        /// Builds the account onboarding parameter from the help service's pages plus fixed titles,
        /// button labels and the two brand colours.
        /// </summary>
        public async Task<OnboardingViewModelParameter> GetOnboardingInformationAsync()
        {
            Guard.NotNull(_userHelpService, nameof(_userHelpService));
            var onboardingInformation =
                await _userHelpService.CreateAccountHelpInformationAsync().ConfigureAwait(false);

            return new OnboardingViewModelParameter(
                Strings.OnboardingHelpdeskAccountInformationMainTitle,
                new ObservableCollection<OnboardingItemViewModel>(onboardingInformation),
                Strings.CommonNext,
                Strings.CommonPrevious,
                Strings.CommonCancel,
                Colors.TorvitecOrange,
                Colors.TorvitecBlue);
        }

        /// <summary>
        /// True only while BLE is fully available and at least one connected device has no item, as
        /// computed in UpdateUnknownConnectedDevicesCount.
        /// </summary>
        public bool CanStartTeaching
        {
            get => BleAvailability.IsFullyAvailable && _canStartTeaching;
            private set => SetProperty(ref _canStartTeaching, value);
        }

        /// <summary>
        /// Reads as 0 while BLE is not fully available, whatever the stored count is.
        /// </summary>
        public int UnknownCurrentlyConnectedDevices
        {
            get => BleAvailability.IsFullyAvailable ? _currentlyConnectedDevices : 0;
            private set => SetProperty(ref _currentlyConnectedDevices, value);
        }

        public ReadOnlyObservableList<ApplianceItemViewModel> Appliances { get; private set; }

        /// <summary>
        /// Reads Appliances, so it needs InitViewModels to have run first.
        /// </summary>
        public bool HasAppliances
        {
            get => Appliances.Count > 0;
        }

        /// <summary>
        /// Each command is created on first read and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand NavigateToAccountCommand => _showAccountCommand ??= new MvxCommand(TriggerShowAccount);

        public ICommand NavigateToLoginCommand => _showLoginCommand ??= new MvxCommand(TriggerShowLogin);

        public ICommand NavigateToRegisterCommand => _showRegisterCommand ??= new MvxCommand(TriggerShowRegister);

        public ICommand NavigateToKeyContingentCommand =>
            _showKeyContingentCommand ??= new MvxCommand(TriggerShowKeyContingent);

        public ICommand StartTeachingNewHardwareCommand =>
            _startTeachingNewHardwareCommand ??= new MvxCommand(TriggerStartTeachingNewHardware);

        public ICommand NavigateToFaqCommand => _showFaqCommand ??= new MvxCommand(TriggerShowFaq);

        public ICommand NavigateToInAppMessagesCommand =>
            _showInAppMessagesCommand ??= new MvxCommand(TriggerShowInAppMessages);

        public ICommand NavigateToSupportCommand => _showSupportCommand ??= new MvxCommand(TriggerShowSupport);

        public ICommand NavigateToLegalInfoCommand => _showLegalInfoCommand ??= new MvxCommand(TriggerShowLegalInfo);

        /// <summary>
        /// The tuple carries two Position values, not list indexes; TriggerReorderAppliancesAsync
        /// turns them into indexes.
        /// </summary>
        public IMvxAsyncCommand<(int startPosition, int destination)> ReorderAppliancesCommand =>
            _reorderAppliancesCommand ??= new MvxAsyncCommand<(int startPosition, int destination)>(TriggerReorderAppliancesAsync);

        public IMvxAsyncCommand ShowOnboardingCommand => _showOnboardingCommand ??= new MvxAsyncCommand(ShowRegisterOnboarding);

        /// <summary>
        /// The view listens here to react to login and logout.
        /// </summary>
        public IMvxInteraction AuthenticationChangeInteraction => _authenticationChangeInteraction;

        /// <summary>
        /// The view listens here to show the rating prompt.
        /// </summary>
        public IMvxInteraction ShowRatingInteraction => _showRatingInteraction;

        public BleAvailabilityViewModel BleAvailability { get; private set; }

        public bool IsUserAuthenticated
        {
            get => _isUserAuthenticated;
            set => SetProperty(ref _isUserAuthenticated, value);
        }

        public int NewInAppMessageCounter
        {
            get => _newInAppMessageCounter;
            set => SetProperty(ref _newInAppMessageCounter, value);
        }

        /// <summary>
        /// Each Subscribe call below drops its own earlier subscription first, so calling this
        /// twice leaves one handler per event, not two.
        /// </summary>
        private void SubscribeToEvents()
        {
            SubscribeKnownDevicesChanged();
            SubscribeConnectedDevicesCountChanged();
            SubscribeAuthenticationChanged();
            SubscribeShowRating();
            SubscribeApplicationMessages();
        }

        /// <summary>
        /// Mirror of SubscribeToEvents; each helper disposes its tokens and nulls the fields, so
        /// calling it again does nothing further.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            UnsubscribeKnownDevicesChanged();
            UnsubscribeConnectedDevicesCountChanged();
            UnsubscribeAuthenticationChanged();
            UnsubscribeShowRating();
            UnsubsubscribeApplicationMessages();
        }

        /// <summary>
        /// Subscribes both to list changes of KnownDevices and to the service's KnownDeviceUpdated
        /// event, which reports changes inside a single appliance.
        /// </summary>
        private void SubscribeKnownDevicesChanged()
        {
            if (_knownDevicesCollectionChangedSubscription != null)
            {
                UnsubscribeKnownDevicesChanged();
            }

            _knownDevicesCollectionChangedSubscription =
                _appliancesService.KnownDevices.WeakSubscribe(OnKnownDevicesCollectionChanged);

            // Weak subscription by event name, so the service does not keep this view model alive.
            _knownDeviceUpdatedSubscription = _appliancesService.WeakSubscribe<IAppliancesService, ApplianceUpdatedEventArgs>(
                nameof(_appliancesService.KnownDeviceUpdated),
                OnKnownDeviceUpdated);
        }

        /// <summary>
        /// The messenger token is kept in the field; disposing it ends the subscription.
        /// </summary>
        private void SubscribeShowRating()
        {
            if (_showRatingSubscription != null)
            {
                UnsubscribeShowRating();
            }

            _showRatingSubscription = _messageBus.Subscribe<RatingMessage>(OnShowRatingMessage);
        }

        /// <summary>
        /// Clears the old pair first, then subscribes to resume and pause so startup restarts on
        /// resume and is cancelled on pause.
        /// </summary>
        private void SubscribeApplicationMessages()
        {
            UnsubsubscribeApplicationMessages();
            _subscribeApplicationResumedMessage = _messageBus.Subscribe<ApplicationResumedMessage>(OnApplicationResumedMessage);
            _subscribeApplicationPausedMessage = _messageBus.Subscribe<ApplicationPausedMessage>(OnApplicationPausedMessage);
        }

        private void UnsubsubscribeApplicationMessages()
        {
            _subscribeApplicationResumedMessage?.Dispose();
            _subscribeApplicationResumedMessage = null;

            _subscribeApplicationPausedMessage?.Dispose();
            _subscribeApplicationPausedMessage = null;
        }

        private void UnsubscribeKnownDevicesChanged()
        {
            _knownDevicesCollectionChangedSubscription?.Dispose();
            _knownDevicesCollectionChangedSubscription = null;
            _knownDeviceUpdatedSubscription?.Dispose();
            _knownDeviceUpdatedSubscription = null;
        }

        /// <summary>
        /// Both authentication tokens are checked, so a leftover from either one is cleared before
        /// subscribing again.
        /// </summary>
        private void SubscribeAuthenticationChanged()
        {
            if (_userAuthenticatedSubscription != null || _logoutFinishedSubscription != null)
            {
                UnsubscribeAuthenticationChanged();
            }

            // Login changes arrive as AuthenticationStatusMessage and logout as
            // LogoutFinishedMessage; each has its own handler.
            _userAuthenticatedSubscription =
                _messageBus.Subscribe<AuthenticationStatusMessage>(OnUserAuthenticatedSubscription);
            _logoutFinishedSubscription = _messageBus.Subscribe<LogoutFinishedMessage>(OnLogoutFinished);
        }

        private void UnsubscribeAuthenticationChanged()
        {
            _userAuthenticatedSubscription?.Dispose();
            _userAuthenticatedSubscription = null;
            _logoutFinishedSubscription?.Dispose();
            _logoutFinishedSubscription = null;
        }

        /// <summary>
        /// Listens to PropertyChanged for the Count property of the scanner's connected-device
        /// collection, not to its collection events.
        /// </summary>
        private void SubscribeConnectedDevicesCountChanged()
        {
            if (_connectedDevicesChangedSubscription != null)
            {
                UnsubscribeConnectedDevicesCountChanged();
            }

            // Any change in the connected count runs OnConnectedDevicesCountChanged, which
            // recounts unknown devices and may run a pending app-link request.
            _connectedDevicesChangedSubscription =
                new MvxNamedNotifyPropertyChangedEventSubscription<int>(
                    _devicesService.ConnectedDevices,
                    nameof(_devicesService.ConnectedDevices.Count),
                    OnConnectedDevicesCountChanged);
        }

        private void UnsubscribeConnectedDevicesCountChanged()
        {
            _connectedDevicesChangedSubscription?.Dispose();
            _connectedDevicesChangedSubscription = null;
        }

        private void UnsubscribeShowRating()
        {
            _showRatingSubscription?.Dispose();
            _showRatingSubscription = null;
        }

        /// <summary>
        /// On iOS the first appearance loads devices and subscribes; every appearance refreshes the
        /// unread in-app message count.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            if (_deviceInfo.Platform == DevicePlatform.iOS && !_alreadyShown)
            {
                LoadStartUp();
                _alreadyShown = true;
            }

            UpdateNewInAppMessageCounter().InterceptFailures();
        }

        /// <summary>
        /// Runs the startup steps with a fresh cancellation token: authentication check, then on
        /// Android the permission disclosure, then version info, then the rest of initialization on
        /// the thread pool.
        /// </summary>
        private async Task ShowStartup()
        {
            // A new source on each call; a pause cancels only the sequence started last.
            _cancellationTokenSourceStartup = new CancellationTokenSource();

            var taskSequenceHandler = new TaskSequenceHandler();

            // The steps are added in this order, and the token from
            // _cancellationTokenSourceStartup is passed to the whole sequence.
            taskSequenceHandler.Add(CheckUserAuthentication);

            // The prominent permission disclosure is added only on Android.
            if (_deviceInfo.Platform == DevicePlatform.Android)
            {
                taskSequenceHandler.Add(StartPermissionRequest);
            }

            taskSequenceHandler.Add(ShowVersionInfo);

            // Task.Run moves scanning, analytics and view refresh off the calling thread.
            taskSequenceHandler.Add(() => Task.Run(ContinueInitialization));
            await taskSequenceHandler.ShowSequenceAsync(_cancellationTokenSourceStartup.Token).ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches in-app messages for the current login from the backend, then stores the unread
        /// count.
        /// </summary>
        private async Task UpdateNewInAppMessageCounter()
        {
            var loginName = await _userAuthenticationService.LoginName().ConfigureAwait(false);

            await _inAppMessageService.FetchAllInAppMessagesFromBackendAsync(Strings.Id, loginName)
                                      .ConfigureAwait(false);


            // Counted only after the fetch finishes, so the number includes the messages just
            // loaded.
            var count = await _inAppMessageService.CountOfUnreadMessagesAsync().ConfigureAwait(false);
            NewInAppMessageCounter = count;
            // SetProperty raises only when the value changes; this extra raise notifies the view
            // even when the count is the same.
            await RaisePropertyChanged(() => NewInAppMessageCounter);
        }

        /// <summary>
        /// Builds the list of Android permission screens from the OS major version and then
        /// navigates to the disclosure page. Example: Android 11 gets Bluetooth with location text,
        /// background location, camera and contacts (4). Android 12 gets Bluetooth with
        /// nearby-device text, camera and contacts (3). Android 13 adds notifications (4).
        /// </summary>
        private async Task StartPermissionRequest()
        {
            IList<ProminentAndroidPermissionDisclosureModel> permissionsList =
                new List<ProminentAndroidPermissionDisclosureModel>();

            var description = Strings.PermissionLocationDisclosure;
            var title = Strings.PermissionLocationTitle;
            // The same check that decides the version alert also decides whether the disclosure
            // shows its detail info.
            var showDetailInfoDisclosure = await _versionInfoService.ShouldShowVersionInfo().ConfigureAwait(false);

            // From major version 12 the Bluetooth entry uses the nearby-devices text instead of
            // the location text.
            if (_deviceInfo.Version.Major >= 12)
            {
                description = Strings.PermissionDeviceNearbyDisclosure;
                title = Strings.PermissionDeviceNearbyTitle;
            }

            // The Bluetooth entry is the only one that does not set Skippable.
            permissionsList.Add(new ProminentAndroidPermissionDisclosureModel
            {
                Title = title,
                Description = description,
                ImageName = "im_permission_location",
                BasePermission = (Permissions.BasePermission)_iocProvider.Resolve<IBluetoothPermission>()
            });

            // background location
            if (_deviceInfo.Version.Major < 12 && _deviceInfo.Version.Major > 9)
            {
                // Added only for major versions 10 and 11.
                permissionsList.Add(new ProminentAndroidPermissionDisclosureModel
                {
                    Title = Strings.PermissionBackgroundLocationTitle,
                    Description = Strings.PermissionBackgroundLocationDisclosure,
                    ImageName = "im_permission_background_location",
                    BasePermission = (Permissions.BasePermission)_iocProvider.Resolve<IBackgroundLocationPermission>(),
                    Skippable = true
                });
            }

            // camera
            permissionsList.Add(new ProminentAndroidPermissionDisclosureModel
            {
                Title = Strings.PermissionCameraTitle,
                Description = Strings.PermissionCameraDisclosure,
                ImageName = "im_permission_camera",
                BasePermission = new Permissions.Camera(),
                Skippable = true
            });

            // contacts
            permissionsList.Add(new ProminentAndroidPermissionDisclosureModel
            {
                Title = Strings.PermissionContactTitle,
                Description = Strings.PermissionContactDisclosure,
                ImageName = "im_permission_contact",
                BasePermission = new Permissions.ContactsRead(),
                Skippable = true
            });

            // notification
            if (_deviceInfo.Version.Major > 12)
            {
                // Added only above major version 12.
                permissionsList.Add(new ProminentAndroidPermissionDisclosureModel
                {
                    Title = Strings.PermissionPushNotificationTitle,
                    Description = Strings.PermissionPushNotificationDisclosure,
                    ImageName = "im_permission_notification",
                    BasePermission = (Permissions.BasePermission)_iocProvider.Resolve<IPushNotificationPermission>(),
                    Skippable = true
                });
            }

            // The list order set above is the order handed to the disclosure page.
            var modelsToRequest = new ProminentPermissionDisclosureParameter(permissionsList, showDetailInfoDisclosure);

            // Awaited, so the version info step runs only after the disclosure page returns its
            // result.
            await _navigationService
                  .Navigate<ProminentPermissionDisclosureViewModel, ProminentPermissionDisclosureParameter, bool>(
                      modelsToRequest)
                  .ConfigureAwait(false);
        }

        /// <summary>
        /// Last startup step: it starts scanning, collects analytics data and refreshes every
        /// item's view state.
        /// </summary>
        private void ContinueInitialization()
        {
            // Not awaited; TaskScheduler.Default keeps the scan's continuation off the UI
            // scheduler.
            ScanForDevicesAsync().InterceptFailures(TaskScheduler.Default);
            _iocProvider.Resolve<IDataAnalysisService>().CollectAllAnalyticsData();
            UpdateViewState().InterceptFailures();
        }

        /// <summary>
        /// Shows the release notes for this package version once, then records that they were
        /// shown.
        /// </summary>
        private async Task ShowVersionInfo()
        {
            // A call arriving while or after an earlier one ran returns at once.
            if (_tryShowVersionActive)
            {
                return;
            }

            _tryShowVersionActive = true;
            if (await _versionInfoService.ShouldShowVersionInfo().ConfigureAwait(false))
            {
                var versionInfo =
                    await _versionInfoService.GetVersionInfoForCurrentVersion(OemConfiguration.PackageName)
                                             .ConfigureAwait(false);

                // With no release notes for this version, it returns without marking anything
                // shown.
                if (versionInfo == VersionInfoModel.Empty)
                {
                    return;
                }

                // Awaits the alert result so the shown flag is stored only after the user closes
                // it.
                await _navigationService
                      .Navigate<CustomAlertViewModel, CustomAlertConfigParamter, bool>(
                          new CustomAlertConfigParamter(Strings.VersioninfoTitle, versionInfo.ReleaseNotes,
                                                        Strings.CommonConfirm), null)
                      .ConfigureAwait(false);

                await _versionInfoService.SetHasShownVersionInfoForThisVersion().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Only clears _visible; subscriptions remain until Dispose.
        /// </summary>
        public override void ViewDisappearing()
        {
            _visible = false;
            base.ViewDisappearing();
        }

        /// <summary>
        /// Makes every item refresh its gate parameters and view state. After returning to the
        /// foreground it waits 1000 ms first; otherwise it uses no delay. It does nothing while the
        /// list is empty.
        /// </summary>
        public async Task UpdateViewState(bool afterEnteringForeground = false)
        {
            if (Appliances.IsEmpty())
            {
                return;
            }

            var delay = 0;

            if (afterEnteringForeground)
            {
                delay = 1000;
            }

            // The refresh runs in a continuation of the delay, and awaiting the continuation means
            // callers wait for all items.
            await Task.Delay(delay).ContinueWith((_) =>
            {
                foreach (var appliance in Appliances)
                {
                    appliance.RaisePropertyChanged(() => appliance.GateParameters);
                    appliance.UpdateViewState();
                }
            });
        }

        /// <summary>
        /// Builds the onboarding pages first, then opens the onboarding page with them.
        /// </summary>
        private async Task ShowRegisterOnboarding()
        {
            var parameter = await GetOnboardingInformationAsync().ConfigureAwait(false);
            await _navigationService.Navigate<OnboardingViewModel, OnboardingViewModelParameter>(parameter)
                                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Requests scan permissions only on the first call, then starts a scan only if none is
        /// running.
        /// </summary>
        private async Task ScanForDevicesAsync()
        {
            if (!_requestedPermissions)
            {
                _requestedPermissions = true;
                await EnsureHasPermissions().ConfigureAwait(false);
            }

            // The scan token is kept, so later calls, including after resume, reuse the running
            // scan.
            if (_scanListener == null)
            {
                _scanListener = _devicesService.ScanForDevices();
            }
        }

        /// <summary>
        /// Asks the permissions service for the Bluetooth scan permission set.
        /// </summary>
        private Task<bool> EnsureHasPermissions()
        {
            return _permissionsService.EnsureHasPermissionsAsync(PermissionSetTelnoTra.BluetoothScan);
        }

        /// <summary>
        /// Each trigger below is a plain navigation to its page with no parameter unless noted.
        /// </summary>
        private void TriggerShowAccount() =>
            _navigationService.Navigate<AccountViewModel>();

        private void TriggerShowLogin() =>
            _navigationService.Navigate<LoginViewModel>();

        private void TriggerShowRegister() =>
            _navigationService.Navigate<RegistrationViewModel>();

        private void TriggerShowKeyContingent() =>
            _navigationService.Navigate<KeyContingentViewModel>();

        private void TriggerShowSupport() =>
            _navigationService.Navigate<SupportRequestViewModel>();

        /// <summary>
        /// Opens the in-app message list with this app's assembly, title, package name, the
        /// configured API endpoint and two resource strings.
        /// </summary>
        private void TriggerShowInAppMessages()
        {
            var parameters = new InAppMessageListParameter(CoreProject.Assembly,
                                                           Strings.InappmessagesTitle,
                                                           OemConfiguration.PackageName,
                                                           new Uri(_applicationConfiguration.InAppMessageApiEndpoint),
                                                           Strings.Id,
                                                           Strings.PurchaseErrorDevelopererror);

            _navigationService
                .Navigate<Torvitec.App.Core.ViewModels.InAppMessage.InAppMessageListViewModel, InAppMessageListParameter>(
                    parameters);
        }

        /// <summary>
        /// Logs the link and its source, then hands the URI to a container-built
        /// HandleAppLinkCommand, which dispatches it.
        /// </summary>
        private void HandleOpenAppLink(Uri rawAppLink, string source)
        {
            Console.WriteLine($"FCM, Handling url {rawAppLink} opened from {source}");
            Mvx.IoCProvider.IoCConstruct<HandleAppLinkCommand>().Dispatch(rawAppLink);
        }

        private void OpenInAppMassages(string notificationContent, string notificationKind)
        {
            Uri fakedUri = new Uri($"app://open/inappmessage?{notificationKind}={notificationContent}");
            HandleOpenAppLink(fakedUri, string.Empty);
        }

        /// <summary>
        /// Opens the FAQ list with this app's assembly and the help title.
        /// </summary>
        private void TriggerShowFaq()
        {
            var parameters = new FaqListParameter(CoreProject.Assembly, Strings.Help);
            _navigationService.Navigate<FaqListViewModel, FaqListParameter>(parameters);
        }
        
        private void TriggerShowLegalInfo() =>
            _navigationService.Navigate<LegalInfoViewModel>();

        private void TriggerStartTeachingNewHardware() =>
            _navigationService.Navigate<QRCodeScannerViewModel>();

        /// <summary>
        /// Only logged-in messages are handled here; logout has its own handler.
        /// </summary>
        private void OnUserAuthenticatedSubscription(AuthenticationStatusMessage message)
        {
            if (message.IsLoggedIn)
            {
                // Waits synchronously for the service, so the flag comes from the service and not
                // from the message.
                IsUserAuthenticated = _userAuthenticationService.IsLoggedIn().Result;
                _authenticationChangeInteraction.Raise();
            }
        }

        private void OnShowRatingMessage(RatingMessage message)
        {
            if (message.IsAllowedToRate)
            {
                _showRatingInteraction.Raise();
            }
        }

        /// <summary>
        /// When a scan is running, briefly takes and releases the scanner's command lock on the
        /// thread pool, then restarts the startup sequence.
        /// </summary>
        private void OnApplicationResumedMessage(ApplicationResumedMessage message)
        {
            if (_scanListener != null)
            {
                Task.Run(async () =>
                {
                    // The lock is held for about 10 ms and released when the using block ends.
                    using (await _devicesService.LockForCommand().ConfigureAwait(false))
                    {
                        await Task.Delay(10);
                    }
                }).InterceptFailures();
            }

            // Runs on every resume, so the permission, version and initialization steps are
            // offered again.
            ShowStartup().InterceptFailures();
        }

        /// <summary>
        /// Stops a startup sequence still running when the app pauses.
        /// </summary>
        private void OnApplicationPausedMessage(ApplicationPausedMessage message)
        {
            _cancellationTokenSourceStartup?.Cancel();
        }

        /// <summary>
        /// Logout always sets the flag to false without asking the service.
        /// </summary>
        private void OnLogoutFinished(LogoutFinishedMessage obj)
        {
            IsUserAuthenticated = false;
            _authenticationChangeInteraction.Raise();
        }

        /// <summary>
        /// Both property getters read BleAvailability.IsFullyAvailable, so either may change when
        /// it changes.
        /// </summary>
        private void OnBleAvailabilityChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => CanStartTeaching);
            RaisePropertyChanged(() => UnknownCurrentlyConnectedDevices);
        }

        /// <summary>
        /// Adapts the PropertyChanged callback to the parameterless handler.
        /// </summary>
        private void OnConnectedDevicesCountChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnConnectedDevicesCountChanged();
        }

        /// <summary>
        /// Recounts unknown devices, then tries to run a pending app-link request. A request is run
        /// only if its ExecutionTime is at most 10 seconds ago when this runs; otherwise it is
        /// cleared.
        /// </summary>
        private void OnConnectedDevicesCountChanged()
        {
            // The count is updated before any request handling, so it does not wait for the delays
            // below.
            UpdateUnknownConnectedDevicesCount();

            // Example: a request stamped 4 s ago is scheduled; one stamped 12 s ago goes to the
            // else branch and is cleared.
            if (_parameter != null && DateTime.Now - _parameter.ExecutionTime <= _widgetExecutionTimeout)
            {
                // After 50 ms the request is checked again, because it may have been taken or
                // cleared by then.
                Task.Delay(50)
                    .ContinueWith(async _ =>
                    {
                        // Reads the shared static field once so the checks and the claim below all
                        // use the same request.
                        var parameter = _parameter;
                        if (parameter == null || !_devicesService.ConnectedDevices.ToList().Exists(arg =>
                            {
                                return arg.DeviceId == parameter.ApplianceDeviceId;
                            }))
                        {
                            return;
                        }

                        // The list that takes the request runs it, so one request opens a channel
                        // at most once; any other list finds none.
                        if (Interlocked.CompareExchange(ref _parameter, null, parameter) != parameter)
                        {
                            return;
                        }

                        // Finds this list's item for the requested device, then the item's channel
                        // whose action matches the request.
                        var appliance = _appliances
                            .Where(arg =>
                            {
                                return arg.Appliance.DeviceId == parameter.ApplianceDeviceId;
                            }).FirstOrDefault();

                        var executeChannel = appliance.DeviceChannels.FirstOrDefault(channel =>
                        {
                            return channel.Channel.Action == parameter.ChannelAction;
                        });

                        // Marks the channel as triggering before its relay command runs.
                        await Task.Delay(50).ContinueWith(async _ =>
                        {
                            executeChannel.TriggeringRelay = true;

                            await Task.Delay(100).ConfigureAwait(false);
                        }).ConfigureAwait(false);

                        // Runs the relay command with the source recorded in the request.
                        await executeChannel.TriggerRelayCommand.ExecuteAsync(parameter.ChannelExecutionSource)
                                            .ConfigureAwait(false);
                    })
                    .InterceptFailures();
            }
            else
            {
                // The count changed without a request that is still valid, so any expired request
                // is cleared.
                _parameter = null;
            }
        }

        /// <summary>
        /// Tells the matching item to refresh its channels, but only when the update reports
        /// channel changes.
        /// </summary>
        private void OnKnownDeviceUpdated(object sender, ApplianceUpdatedEventArgs e)
        {
            var model = e.Appliance;
            var appliance = _appliances.FirstOrDefault(vm => vm.Represents(model));
            if (appliance != null && e.ChannelsChanged)
            {
                appliance.NotifyChannelsChanged();
            }
        }

        /// <summary>
        /// Forwards each known-device collection change to UpdateAppliancesProjection.
        /// </summary>
        private void OnKnownDevicesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateAppliancesProjection(e);
        }

        /// <summary>
        /// Applies one change of the service's known-device list to the sorted item collection by
        /// action. Afterwards it always re-raises HasAppliances and recounts connected devices with
        /// no item, since adding or removing an item changes which devices count as unknown.
        /// </summary>
        private void UpdateAppliancesProjection(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Each new appliance gets a fresh item; the sorted collection places it.
                case NotifyCollectionChangedAction.Add:
                    foreach (var newVm in e.NewItems.Cast<IAppliance>()
                                           .Select(NewViewModelForAppliance))
                    {
                        _appliances.Add(newVm);
                    }

                    break;

                case NotifyCollectionChangedAction.Move:
                    // just resort the moved items
                    e.NewItems.Cast<IAppliance>()
                     .Select(FindViewModelForAppliance).WhereNotNull();
                    // Move re-derives the whole order with the item comparer instead of applying
                    // the event's indexes.
                    _appliances.Resort(new ApplianceItemViewModel.ApplianceItemViewModelComparer());
                    break;

                // Only old appliances that still have an item are removed.
                case NotifyCollectionChangedAction.Remove:
                    var removedVms = e.OldItems.Cast<IAppliance>()
                                      .Select(FindViewModelForAppliance).WhereNotNull();
                    _appliances.RemoveItems(removedVms);
                    // After a removal the positions are renumbered to match the list and saved.
                    SynchronizeIndexAndPosition();
                    break;

                // A replace must swap the same number of items at the same starting index;
                // otherwise an InvalidOperationException is thrown before anything changes.
                case NotifyCollectionChangedAction.Replace:
                    Guard.That<InvalidOperationException>(e.OldItems.Count == e.NewItems.Count,
                                                          $"Can't replace {e.OldItems.Count} old items with {e.NewItems.Count} new items");
                    Guard.That<InvalidOperationException>(e.OldStartingIndex == e.NewStartingIndex,
                                                          $"Can't move items from index {e.OldStartingIndex} to {e.NewStartingIndex} during a replace operation");

                    // Items are paired by index: old item i is replaced by a new item for new
                    // appliance i, and the collection is resorted after each one.
                    for (var i = 0; i < e.OldItems.Count; i++)
                    {
                        var oldAppliance = (IAppliance)e.OldItems[i];
                        var newAppliance = (IAppliance)e.NewItems[i];
                        var oldVm = FindViewModelForAppliance(oldAppliance);

                        if (oldVm == null)
                        {
                            throw new InvalidOperationException("Unable to find a view model for the old item");
                        }

                        // A new item is built rather than reused, so the new appliance gets its
                        // own connectivity and key collection.
                        var newVm = NewViewModelForAppliance(newAppliance);
                        _appliances.ReplaceItem(oldVm, newVm);
                        _appliances.Resort(new ApplianceItemViewModel.ApplianceItemViewModelComparer());
                    }

                    break;

                // Rebuilds all items, from the event's new items when given, or else from the
                // service's full known-device list.
                case NotifyCollectionChangedAction.Reset:
                    var appliances = e.NewItems?.Cast<IAppliance>() ?? _appliancesService.KnownDevices;
                    var viewModels = appliances.Select(NewViewModelForAppliance);

                    _appliances.ReplaceWith(viewModels);
                    _appliances.Resort(new ApplianceItemViewModel.ApplianceItemViewModelComparer());
                    break;

                default:
                    break;
            }

            RaisePropertyChanged(() => HasAppliances);
            UpdateUnknownConnectedDevicesCount();
        }

        /// <summary>
        /// Renumbers every appliance's Position to its list index, then saves the list without
        /// awaiting. Example: positions 0, 2, 3 left after a removal become 0, 1, 2.
        /// </summary>
        private void SynchronizeIndexAndPosition()
        {
            for (var i = 0; i < _appliances.Count; i++)
            {
                _appliances[i].Appliance.Position = i;
            }

            // The save is started with false as its second argument; the reorder path passes true.
            _appliancesService.PersistKnownDevicesAsync(_appliances.Select(a => a.Appliance).ToList(), false)
                              .InterceptFailures();
        }

        /// <summary>
        /// Renumbers positions for a drag from one position to another, resorts the collection,
        /// then awaits saving the new order.
        /// </summary>
        private async Task TriggerReorderAppliancesAsync((int startPosition, int destination) arg)
        {
            var (startPosition, destination) = arg;

            // Only Position values change here; the collection order catches up in the Resort that
            // follows.
            ReOrderAppliancesByPosition(startPosition, destination);

            _appliances.Resort(new ApplianceItemViewModel.ApplianceItemViewModelComparer());

            // Saved from the collection order after the resort, with true as the second argument.
            await _appliancesService
                  .PersistKnownDevicesAsync(_appliances.Select(a => a.Appliance).ToList(), true)
                  .ConfigureAwait(false);
        }

        /// <summary>
        /// Shifts the Position values of the items between the two positions so the moved item
        /// takes newPosition. The loops walk the indexes of the items holding the two positions, so
        /// they rely on list order following Position. If either position is missing, an
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        private void ReOrderAppliancesByPosition(int oldPosition, int newPosition)
        {
            int oldIndex;
            int newIndex;

            // Moving up. Example: positions 0,1,2,3 and a move from 3 to 1 give 0,2,3,1; each item
            // in the range takes the next item's position and the last one takes 1.
            if (newPosition < oldPosition)
            {
                oldIndex = _appliances.IndexOf(c => c.Appliance.Position == newPosition);
                newIndex = _appliances.IndexOf(c => c.Appliance.Position == oldPosition);

                if (newIndex < 0 || oldIndex < 0)
                {
                    throw new IndexOutOfRangeException("Could not find appliance for given Position");
                }

                // The range runs from the item at newPosition to the item at oldPosition,
                // inclusive.
                for (var i = oldIndex; i <= newIndex; i++)
                {
                    if (i != newIndex)
                    {
                        _appliances[i].Appliance.Position = _appliances[i + 1].Appliance.Position;
                    }
                    else
                    {
                        _appliances[i].Appliance.Position = newPosition;
                    }
                }
            }
            else
            {
                // Moving down or staying. Example: positions 0,1,2,3 and a move from 1 to 3 give
                // 0,3,1,2; the moved item takes 3 and each later item takes the previous item's
                // old position.
                newIndex = _appliances.IndexOf(c => c.Appliance.Position == newPosition);
                oldIndex = _appliances.IndexOf(c => c.Appliance.Position == oldPosition);

                if (newIndex < 0 || oldIndex < 0)
                {
                    throw new IndexOutOfRangeException("Could not find appliance for given Position");
                }

                // tmpPosition carries the position freed by the previous item along the range.
                var tmpPosition = _appliances[oldIndex].Appliance.Position;
                for (var i = oldIndex; i <= newIndex; i++)
                {
                    if (i != oldIndex)
                    {
                        var currPosition = _appliances[i].Appliance.Position;
                        _appliances[i].Appliance.Position = tmpPosition;
                        tmpPosition = currPosition;
                    }
                    else
                    {
                        tmpPosition = _appliances[i].Appliance.Position;
                        _appliances[i].Appliance.Position = newPosition;
                    }
                }
            }
        }

        /// <summary>
        /// Counts connected devices that no item represents and stores the count. Teaching can
        /// start when at least one such device exists. Example: 3 connected devices, 2 of them in
        /// the list, give a count of 1 and CanStartTeaching true.
        /// </summary>
        private void UpdateUnknownConnectedDevicesCount()
        {
            var appliances = _appliances.ToList();
            // Both sources are copied with ToList before counting.
            var count =
                _devicesService.ConnectedDevices.ToList().Count(device =>
                                                                    !appliances.Any(appliance => appliance.Represents(device)));

            UnknownCurrentlyConnectedDevices = count;
            CanStartTeaching = count > 0;
        }

        /// <summary>
        /// Returns null when no item represents the appliance; callers filter or check for that.
        /// </summary>
        private ApplianceItemViewModel FindViewModelForAppliance(IAppliance appliance) =>
            _appliances.FirstOrDefault(vm => vm.Represents(appliance));

        /// <summary>
        /// Builds an item through a child container that holds this appliance, a new connectivity
        /// object and the appliance's key collection as singletons. IoCConstruct then fills the
        /// item's constructor from them, so each item gets its own set.
        /// </summary>
        private ApplianceItemViewModel NewViewModelForAppliance(IAppliance appliance)
        {
            var keyCollection = KeyCollectionForAppliance(appliance);

            var connectivity = _applianceConnectivityFactory.CreateConnectivityForAppliance(appliance);
            var itemProvider = _iocProvider.CreateChildContainer();
            itemProvider.RegisterSingleton<IAppliance>(appliance);
            itemProvider.RegisterSingleton<IApplianceConnectivity>(connectivity);
            itemProvider.RegisterSingleton<IKeyCollection>(keyCollection);
            return itemProvider.IoCConstruct<ApplianceItemViewModel>();
        }

        /// <summary>
        /// Key collections come from the key chain service for each device.
        /// </summary>
        private IKeyCollection KeyCollectionForAppliance(IAppliance appliance)
        {
            return _keyChainService.KeysForDevice(appliance);
        }

        private void DetectLeaks()
        {
            var leakDetection = LeakDetection.Default;
            leakDetection.CollectGarbage();
            leakDetection.AssumeNoLivingInstances();
        }

        /// <summary>
        /// Reconnects to the billing store, hands it the purchase verifier for out-of-band
        /// purchases, waits until every verification task finishes, and disconnects. It returns
        /// early when the billing API or the verifier resolves to null, or when the connection
        /// fails.
        /// </summary>
        private async Task RetryInAppPurchaseValidation()
        {
            var inAppBillingApi = Mvx.IoCProvider.Resolve<IInAppBilling>();
            if (inAppBillingApi == null)
            {
                return;
            }

            if (!await inAppBillingApi.ConnectAsync(true))
            {
                return;
            }

            var inAppValidationService =
                Mvx.IoCProvider.Resolve<IInAppBillingVerifyPurchase>();

            if (inAppValidationService == null)
            {
                return;
            }

            // Out-of-band purchases are added before verification so they are part of the verified
            // set.
            await inAppBillingApi.AddOutOfBandPurchasesAsync(inAppValidationService).ConfigureAwait(false);

            // The verifier returns a collection of tasks; all of them are awaited together.
            var tasks = await inAppValidationService.VerifyPurchasesAsync().ConfigureAwait(false);
            await Task.WhenAll(tasks).ConfigureAwait(false);
            await inAppBillingApi.DisconnectAsync();
        }

        /// <summary>
        /// Tears down in order: event subscriptions, then each item, then the BLE availability
        /// subscription and view model, then the scan.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Subscriptions go first, before the items they update are disposed.
            UnsubscribeFromEvents();

            if (_appliances != null)
            {
                // The collection owns its items, so each one is disposed here and the collection
                // is dropped.
                foreach (var disposable in _appliances)
                {
                    disposable.Dispose();
                }

                _appliances = null;
            }

            // The availability subscription is disposed before the view model it watches.
            _bleAvailabilityChangedSubscription?.Dispose();
            _bleAvailabilityChangedSubscription = null;
            BleAvailability?.Dispose();
            BleAvailability = null;

            // Disposing the scan token stops the scan this view model started.
            _scanListener?.Dispose();
            _scanListener = null;
        }
    }
}
