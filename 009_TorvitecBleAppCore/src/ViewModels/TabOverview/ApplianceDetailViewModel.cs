/*
 * Shows one appliance's detail page: its title, the authentication keys stored for it, and
 * commands to add admin, user or one-time keys, remove keys, open settings, get support and delete
 * the appliance. Prepare must run first, because it stores the appliance, creates its connectivity
 * object and builds the key list, and nearly every other member reads the fields it sets. LoadKeys
 * rebuilds the key list from the key chain and key storage services when the view appears, when a
 * key is shared or removed, and when a key creation page reports a result. Messenger subscriptions
 * made in the constructor keep the title and a loading overlay in step with the rest of the app,
 * and Dispose releases them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Torvitec.App.Core.Extensions.System.Collections.ObjectModel;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Models.ViewModelResults;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using PhoneNumbers;
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.ViewModels.TabOverview
{
    /// <summary>
    /// Its navigation parameter is an ApplianceParameter. It acts as the parent of each
    /// KeyItemViewModel, which is handed this instance and can call back through SharedKey and
    /// UpdateKey.
    /// </summary>
    public class ApplianceDetailViewModel : PageViewModel<ApplianceParameter>, IViewModelVisibility, IHasCloseCommand
    {
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IMvxIoCProvider _iocProvider;
        private readonly IDeviceScannerService _deviceScannerService;
        private readonly IApplianceConnectivityFactory _applianceConnectivityFactory;
        private readonly IKeyChainService _keyChainService;
        private readonly IKeyStorageService _keyStorageService;
        private readonly IMvxLanguageBinder _languageBinder;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Backing store behind Keys. LoadKeys replaces its whole contents on each reload, so
        /// bindings keep seeing the same collection instance.
        /// </summary>
        private readonly MvxObservableCollection<KeyItemViewModel> _keys = new MvxObservableCollection<KeyItemViewModel>();
        /// <summary>
        /// TriggerDeleteDevice raises this with the appliance name. The deletion itself runs only
        /// through DeleteDeviceCommand.
        /// </summary>
        private readonly MvxInteraction<string> _deleteDeviceInteraction = new MvxInteraction<string>();
        private readonly MvxInteraction _adviseFactoryResetInteraction = new MvxInteraction();
        
        /// <summary>
        /// These hold the tokens returned by the messenger. An MvvmCross subscription lasts only
        /// while its token is referenced, so they stay in fields until Dispose.
        /// </summary>
        private IDisposable? _appliancePersistedSubscription;
        private IDisposable? _keySharedSubscription;
        private IDisposable? _deviceInteractionSubscription;
        
        private IAppliance? _appliance;
        private IKeyInfoCollection? _keyCollection;
        private IApplianceConnectivity? _connectivity;
        private UserAccessLevelHeaderViewModel _userAccessLevelInformation;
        private IDisposable? _scanListener;
        private ICommand? _triggerDeleteDeviceCommand;
        private IMvxAsyncCommand? _triggerAddNewAdminKeyCommand;
        private IMvxAsyncCommand? _triggerAddNewUserKeyCommand;
        private IMvxAsyncCommand? _triggerAddNewOneTimeKeyCommand;
        private IMvxAsyncCommand? _deleteDeviceCommand;
        private IMvxAsyncCommand<AuthenticationKey>? _removeKeyCommand;
        private ICommand? _triggerShowDeviceSettingsCommand;
        private ICommand? _showSupportCommand;
        private ICommand? _closeCommand;
        /// <summary>
        /// Holds at most one pending key-creation parameter whose result event is hooked. It is
        /// cleared when that event fires or when a newer navigation replaces it.
        /// </summary>
        private KeyCreationResultParameter? _keyCreationResultParameter;
        bool _viewModelIsVisible;
        
        public ApplianceDetailViewModel(
            IMvxExtendedNavigationService navigationService,
            IMvxIoCProvider iocProvider,
            IDeviceScannerService deviceScannerService,
            IApplianceConnectivityFactory applianceConnectivityFactory,
            IMvxMessenger messageBus,
            IKeyChainService keyChainService,
            IKeyStorageService keyStorageService,
            IMvxLanguageBinder languageBinder,
            IUserDialogs userDialogs)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(deviceScannerService, nameof(deviceScannerService));
            Guard.NotNull(applianceConnectivityFactory, nameof(applianceConnectivityFactory));
            Guard.NotNull(messageBus, nameof(messageBus));
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(keyStorageService, nameof(keyStorageService));
            Guard.NotNull(languageBinder, nameof(languageBinder));
            Guard.NotNull(userDialogs, nameof(userDialogs));

            _navigationService = navigationService;
            _iocProvider = iocProvider;
            _deviceScannerService = deviceScannerService;
            _applianceConnectivityFactory = applianceConnectivityFactory;
            _keyChainService = keyChainService;
            _keyStorageService = keyStorageService;
            _languageBinder = languageBinder;
            _userDialogs = userDialogs;

            // These subscriptions start in the constructor, before Prepare has stored an
            // appliance.
            _appliancePersistedSubscription = messageBus.Subscribe<AppliancePersistedMessage>(OnAppliancePersistedMessage);
            _keySharedSubscription = messageBus.Subscribe<KeySharedMessage>(OnKeyShared);
            _deviceInteractionSubscription = messageBus.Subscribe<DeviceInteractionMessage>(OnDeviceInteractionMessage);
            _viewModelIsVisible = false;
        }

        public override void Prepare(ApplianceParameter parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));

            // Unwraps the appliance and hands it to the private overload, which does the real
            // setup.
            Prepare(parameter.Appliance);
        }

        private void Prepare(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));

            _appliance = appliance;

            Title = _appliance.Name.ToString();
            _connectivity = _applianceConnectivityFactory.CreateConnectivityForAppliance(_appliance);
            // Routes the connectivity object's property changes to OnIsConnectedChanged, so
            // CanEditAdminSettings is re-evaluated when the connection state flips.
            _connectivity.WeakSubscribe(OnIsConnectedChanged);

            LoadKeys();
        }
    
        private void LoadKeys()
        {
            // Keys come from the key chain, and their stored details are looked up by the
            // appliance's DeviceId. Both are merged into one KeyInfoCollection, which later checks
            // such as HasRootAccess and CanAddAdmin read.
            var keys = _keyChainService.KeysForDevice(_appliance);
            var keyInfos = _keyStorageService.LoadInfosForKeys(_appliance.DeviceId, keys);
            _keyCollection = new KeyInfoCollection(keys, keyInfos);

            // Share information is loaded once per reload and applied to every freshly built item
            // view model, not queried per key.
            var shareTokenInfos = _keyStorageService.LoadSharedKeyInformationForKeys(_appliance.DeviceId, keys);
            _keys.ReplaceWith(_keyCollection.Select(key =>
            {
                var viewModel = NewKeyItemViewModel(key, _keyCollection);
                viewModel.UpdateShareState(shareTokenInfos);
                
                return viewModel;
            }));

            // The header is rebuilt each time around the new collection. The setter raises a
            // property change, so the bound header follows the reload.
            UserAccessLevelInformation = new UserAccessLevelHeaderViewModel(_keyCollection, this, _languageBinder);
        }

        public override void ViewAppearing()
        {
            // Throws InvalidOperationException if the view appears before Prepare has stored an
            // appliance.
            Guard.That<InvalidOperationException>(_appliance != null, "ViewModel has not been prepared by passing an appliance");

            base.ViewAppearing();
            // Reloading on every appearance picks up keys added or changed on pages pushed on top
            // of this one.
            LoadKeys();
        }

        /// <summary>
        /// True only when the appliance is connected and the loaded keys grant root access. A
        /// change is announced only when IsConnected changes, not after LoadKeys.
        /// </summary>
        public bool CanEditAdminSettings => _connectivity.IsConnected && _keyCollection.HasRootAccess;
        
        /// <summary>
        /// Each command is created on first read and cached through ??=, so every binding receives
        /// the same instance.
        /// </summary>
        public ICommand CloseCommand => _closeCommand ??= new MvxAsyncCommand(TriggerClose);

        public bool HasRootAccess => _keyCollection.HasRootAccess;

        /// <summary>
        /// False unless there is exactly one root-access key and no alarm key, and then true only
        /// when that key's RootID is 1. For example, two root-access keys give false, and one with
        /// RootID 2 gives false.
        /// </summary>
        public bool CanAddAdmin
        {
            get
            {
                // Reads the collection built by the last LoadKeys call. TriggerAddNewAdminKey
                // re-raises this property once its navigation returns.
                var regules = _keyCollection.Where(key => key.Type == KeyType.ROOT_ACCESS_KEY).ToList();
                var hasAlarmKey = _keyCollection.Any(key => key.Type == KeyType.ALARM_KEY);
                if (regules.Count != 1 || hasAlarmKey)
                    return false;

                return regules[0].RootID == 1;
            }
        }

        public UserAccessLevelHeaderViewModel UserAccessLevelInformation
        {
            get => _userAccessLevelInformation;
            private set => SetProperty(ref _userAccessLevelInformation, value, nameof(UserAccessLevelInformation));
        }

        public ObservableCollection<KeyItemViewModel> Keys => _keys;

        public ICommand TriggerShowDeviceSettingsCommand => _triggerShowDeviceSettingsCommand ??= new MvxAsyncCommand(TriggerShowDeviceSettings);

        public ICommand TriggerDeleteDeviceCommand => _triggerDeleteDeviceCommand ??= new MvxCommand(TriggerDeleteDevice);

        public IMvxInteraction<string> DeleteDeviceInteraction => _deleteDeviceInteraction;
        
        public IMvxInteraction AdviseFactoryResetInteraction => _adviseFactoryResetInteraction;

        public IMvxAsyncCommand DeleteDeviceCommand => _deleteDeviceCommand ??= new MvxAsyncCommand(DoDeleteDeviceAsync);
        
        public ICommand NavigateToSupportCommand => _showSupportCommand ??= new MvxCommand(TriggerShowSupport);
        
        public IMvxAsyncCommand<AuthenticationKey> RemoveKeyCommand => _removeKeyCommand ??= new MvxAsyncCommand<AuthenticationKey>(DoRemoveKeyAsync);

        public IMvxAsyncCommand TriggerAddNewAdminKeyCommand => _triggerAddNewAdminKeyCommand ??= new MvxAsyncCommand(TriggerAddNewAdminKey);

        public IMvxAsyncCommand TriggerAddNewUserKeyCommand => _triggerAddNewUserKeyCommand ??= new MvxAsyncCommand(TriggerAddNewUserKey);

        public IMvxAsyncCommand TriggerAddNewOneTimeKeyCommand => _triggerAddNewOneTimeKeyCommand ??= new MvxAsyncCommand(TriggerAddNewOneTimeKey);

        private void OnAppliancePersistedMessage(AppliancePersistedMessage message)
        {
            // Only a message about this appliance matters. The stored instance is swapped for the
            // persisted one, so later reads such as the delete prompt use the new name.
            if (message.Appliance.Equals(_appliance))
            {
                _appliance = message.Appliance;
                Title = _appliance.Name.ToString();
            }
        }

        /// <summary>
        /// Each message either shows the shared loading overlay with the common loading text or
        /// hides it. The overlay's state therefore follows the most recent message.
        /// </summary>
        private void OnDeviceInteractionMessage(DeviceInteractionMessage message)
        {
            if (message.DeviceInteractionRunning)
            {
                _userDialogs.ShowLoading(Strings.CommonLoading);
                return;
            }
            
            _userDialogs.HideLoading();
        }

        private void OnIsConnectedChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes on the connectivity object are ignored.
            if (e.PropertyName == nameof(IApplianceConnectivity.IsConnected))
            {
                RaisePropertyChanged(() => CanEditAdminSettings);
            }
        }

        private KeyItemViewModel NewKeyItemViewModel(AuthenticationKey key, IKeyInfoCollection collection)
        {
            // Every item gets the same appliance, collection, parent and services, so all items
            // share one view of the current key set.
            return KeyItemViewModel.ForKey(_iocProvider, _appliance, key, collection, this, _navigationService, _languageBinder);
        }


        /// <summary>
        /// Re-reads share information for the whole key collection but updates only the given item,
        /// leaving the rest of the list untouched.
        /// </summary>
        internal void SharedKey(KeyItemViewModel keyViewModel)
        {
            Guard.NotNull(keyViewModel, nameof(keyViewModel));

            var shareTokenInfos = _keyStorageService.LoadSharedKeyInformationForKeys(_appliance.DeviceId, _keyCollection);
            keyViewModel.UpdateShareState(shareTokenInfos);
        }
        
        /// <summary>
        /// Unlike SharedKey and LoadKeys, this reads no storage. It only passes the item to the
        /// Keys collection's Refresh extension.
        /// </summary>
        internal void UpdateKey(KeyItemViewModel keyViewModel)
        {
            Guard.NotNull(keyViewModel, nameof(keyViewModel));

            Keys.Refresh(keyViewModel);
        }

        private void TriggerShowSupport()
        {
            _navigationService.Navigate<SupportRequestViewModel>();
        }
        
        private void TriggerDeleteDevice()
        {
            _deleteDeviceInteraction.Raise(_appliance!.Name.ToString());
        }

        /// <summary>
        /// Admin key creation is passed a plain ApplianceParameter, while the user and one-time
        /// paths pass a KeyCreationParameter that carries the key type. A TaskCanceledException
        /// from navigation is swallowed, so a cancelled page leaves no error.
        /// </summary>
        private async Task TriggerAddNewAdminKey()
        {
            try
            {
                var parameter = new ApplianceParameter(_appliance!);
                SubscribeKeyCreationResultParameterResultEvent(new KeyCreationResultParameter(parameter));
                await _navigationService.Navigate<CreateAdminKeyViewModel, KeyCreationResultParameter>(_keyCreationResultParameter).ConfigureAwait(false);
                // Runs only after the navigation task completes, so the add-admin button reflects
                // keys created on that page.
                await RaisePropertyChanged(() => CanAddAdmin).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            { }
        }
        private async Task TriggerAddNewUserKey()
        {
            try
            {
                var parameter = new KeyCreationParameter(_appliance!, KeyType.USER_KEY);
                SubscribeKeyCreationResultParameterResultEvent(new KeyCreationResultParameter(parameter));
                // Opens the same page as TriggerAddNewOneTimeKey. The two differ only in the
                // KeyType placed in the parameter.
                await _navigationService.Navigate<CreateUserKeyViewModel, KeyCreationResultParameter>(_keyCreationResultParameter).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            { }
        }
        private async Task TriggerAddNewOneTimeKey()
        {
            try
            {
                var parameter = new KeyCreationParameter(_appliance!, KeyType.ONE_TIME_KEY);
                SubscribeKeyCreationResultParameterResultEvent(new KeyCreationResultParameter(parameter));
                await _navigationService.Navigate<CreateUserKeyViewModel, KeyCreationResultParameter>(_keyCreationResultParameter).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            { }
        }

        /// <summary>
        /// Unhooks any earlier pending parameter before hooking the new one. At most one result
        /// handler is attached, and only the latest navigation's result triggers a reload.
        /// </summary>
        private void SubscribeKeyCreationResultParameterResultEvent(KeyCreationResultParameter parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));

            if (_keyCreationResultParameter != null)
            {
                _keyCreationResultParameter.ViewModelResultEvent -= KeyCreationResultParameter_ViewModelResultEvent;
                _keyCreationResultParameter = null;
            }
            _keyCreationResultParameter = parameter;
            _keyCreationResultParameter.ViewModelResultEvent += KeyCreationResultParameter_ViewModelResultEvent;
        }

        private void KeyCreationResultParameter_ViewModelResultEvent(object sender, bool e)
        {
            // The handler detaches itself on the first result, so each navigation reloads keys at
            // most once. The reload happens whatever the boolean result is.
            _keyCreationResultParameter.ViewModelResultEvent -= KeyCreationResultParameter_ViewModelResultEvent;
            _keyCreationResultParameter = null;

            LoadKeys();
        }

        /// <summary>
        /// The page stays open if deletion did not succeed. On success, a holder of the primary
        /// root key is first shown a reset alert, and the page closes only after that alert is
        /// dismissed.
        /// </summary>
        private async Task DoDeleteDeviceAsync()
        {
            var command = CommandFactory.Default.Create<DeleteApplianceAsyncCommand>();
            await command.ExecuteAsync(_appliance!).ConfigureAwait(false);

            if (command.SuccessfullyDeleted)
            {
                if (_keyCollection!.HasPrimaryRootKey)
                {
                    // The alert text depends on the runtime type of the appliance's user
                    // configuration. Any type not listed falls back to the residential
                    // description.
                    if (_appliance!.UserConfiguration is HetsbtApplianceUserConfiguration)
                        await _userDialogs.AlertAsync(Strings.DeviceResetDescriptionWeltario, Strings.DeviceResetTitle, Strings.CommonConfirm).ConfigureAwait(false);
                    else if (_appliance.UserConfiguration is RollMatic2ApplianceUserConfiguration)
                        await _userDialogs.AlertAsync(Strings.DeviceResetDescriptionRollmaticTorvitec, Strings.DeviceResetTitle, Strings.CommonConfirm).ConfigureAwait(false);
                    else if (_appliance.UserConfiguration is SilentDrive2ApplianceUserConfiguration)
                        await _userDialogs.AlertAsync(Strings.DeviceResetDescriptionSilentdrive2Torvitec, Strings.DeviceResetTitle, Strings.CommonConfirm).ConfigureAwait(false);
                    else
                        await _userDialogs.AlertAsync(Strings.DeviceResetDescriptionResidential, Strings.DeviceResetTitle, Strings.CommonConfirm).ConfigureAwait(false);
                }

                await _navigationService.Close(this).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The key is deleted from the key chain first. The list is reloaded only if some item view
        /// model represented that key, otherwise the list is left as it was.
        /// </summary>
        private async Task DoRemoveKeyAsync(AuthenticationKey key)
        {
            lock (_appliance)
            {
                _keyChainService.DeleteKey(_appliance!, key);

                var keyViewModel = Keys.FirstOrDefault(vm => vm.Represents(key));
                if (keyViewModel != null)
                {
                    _keys.Remove(keyViewModel);
                    LoadKeys();
                }
            }
        }

        private Task TriggerShowDeviceSettings()
        {
            // Opening settings is delegated to a command from the default factory, which is given
            // this appliance.
            return CommandFactory.Default.Create<OpenApplianceSettingsAsyncCommand>().ExecuteAsync(_appliance!);
        }
        
        private void OnKeyShared(KeySharedMessage obj)
        {
            // Every KeySharedMessage triggers a full reload; the message's contents are not read.
            LoadKeys();
        }

        protected override void Dispose(bool disposing)
        {
            // The base cleanup runs first. Each field is then set to null after disposal, so a
            // second call disposes nothing again.
            base.Dispose(disposing);

            _appliancePersistedSubscription?.Dispose();
            _appliancePersistedSubscription = null;
            
            _keySharedSubscription?.Dispose();
            _keySharedSubscription = null;

            _deviceInteractionSubscription?.Dispose();
            _deviceInteractionSubscription = null;

            _scanListener?.Dispose();
            _scanListener = null;

            _connectivity?.Dispose();
            _connectivity = null;
        }

        private Task TriggerClose()
        {
            // Returns to the appliance list by popping the navigation stack, not just closing this
            // page, so any pages in between are removed too.
            return _navigationService.PopTo(typeof(ApplianceListViewModel));
        }

        public void OnViewVisibleChanged(bool isVisible)
        {
            // Records the visibility the view reports.
            _viewModelIsVisible = isVisible;
        }
    }
}
