/*
 * Shows one appliance's keys, access-level header and device actions, and keeps them in step with
 * the key chain, key storage and the connection state. Prepare must run first: it stores the
 * appliance, creates its connectivity and calls LoadKeys. LoadKeys rebuilds the shared key
 * collection, the Keys list and the header together, and CanAddAdmin, HasRootAccess and
 * CanEditAdminSettings all read that collection. Adding, removing or sharing a key, or a
 * KeySharedMessage, leads back to LoadKeys. Initialize starts a device scan, and Dispose releases
 * the scan, the connectivity and both message subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Torvitec.App.Core.Extensions.System.Collections.ObjectModel;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Helpers;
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
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class ApplianceDetailViewModel : PageViewModel<ApplianceParameter>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IMvxIoCProvider _iocProvider;
        private readonly IDeviceScannerService _deviceScannerService;
        private readonly IApplianceConnectivityFactory _applianceConnectivityFactory;
        private readonly IKeyChainService _keyChainService;
        private readonly IKeyStorageService _keyStorageService;
        private readonly IMvxLanguageBinder _languageBinder;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Bound list of key items; LoadKeys replaces its contents in place instead of assigning a
        /// new collection, so views bound to Keys stay attached.
        /// </summary>
        [NotNull]
        private readonly MvxObservableCollection<KeyItemViewModel> _keys =
            new MvxObservableCollection<KeyItemViewModel>();

        /// <summary>
        /// Carries the appliance name to the view when device deletion is triggered.
        /// </summary>
        private readonly MvxInteraction<string> _deleteDeviceInteraction =
            new MvxInteraction<string>();

        private readonly MvxInteraction _adviseFactoryResetInteraction =
            new MvxInteraction();

        private IDisposable _appliancePersistedSubscription;
        private IDisposable _keySharedSubscription;
        private IAppliance _appliance;
        /// <summary>
        /// Keys and their stored infos for the current appliance; rebuilt by every LoadKeys call
        /// and read by the access properties, SharedKey and DoDeleteDeviceAsync.
        /// </summary>
        private IKeyInfoCollection _keyCollection;
        private IApplianceConnectivity _connectivity;
        private UserAccessLevelHeaderViewModel _userAccessLevelInformation;
        /// <summary>
        /// Handle returned by ScanForDevices in Initialize; disposing it in Dispose ends the scan.
        /// </summary>
        private IDisposable _scanListener;

        private ICommand _triggerDeleteDeviceCommand;
        private IMvxAsyncCommand _triggerAddNewAdminKeyCommand;
        private IMvxAsyncCommand _triggerAddNewUserKeyCommand;
        private IMvxAsyncCommand _triggerAddNewOneTimeKeyCommand;
        private IMvxAsyncCommand _deleteDeviceCommand;
        private IMvxCommand<AuthenticationKey> _removeKeyCommand;
        private ICommand _triggerShowDeviceSettingsCommand;
        private ICommand _showSupportCommand;

        public ApplianceDetailViewModel(
            IMvxNavigationService navigationService,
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

            // Subscriptions are made here, before Prepare, and are kept in fields so Dispose can
            // release them.
            _appliancePersistedSubscription =
                messageBus.Subscribe<AppliancePersistedMessage>(OnAppliancePersistedMessage);
            _keySharedSubscription = messageBus.Subscribe<KeySharedMessage>(OnKeyShared);
        }

        public override void Prepare(ApplianceParameter parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));

            Prepare(parameter.Appliance);
        }

        /// <summary>
        /// Connectivity is created before LoadKeys because CanEditAdminSettings reads both it and
        /// the key collection; reading that property before Prepare has run would hit null fields.
        /// </summary>
        private void Prepare(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));

            _appliance = appliance;
            Title = _appliance.Name;
            _connectivity = _applianceConnectivityFactory.CreateConnectivityForAppliance(_appliance);
            // Any property change on the connectivity goes to OnIsConnectedChanged through a weak
            // subscription, so that subscription does not keep this view model alive.
            _connectivity.WeakSubscribe(OnIsConnectedChanged);

            LoadKeys();
        }

        /// <summary>
        /// Loads the keys for the appliance from the key chain, pairs them with their stored infos,
        /// then builds one item per key and the access-level header from the same collection. Share
        /// information is loaded once and applied to every item.
        /// </summary>
        private void LoadKeys()
        {
            var keys = _keyChainService.KeysForDevice(_appliance);
            var keyInfos = _keyStorageService.LoadInfosForKeys(_appliance.DeviceId, keys);
            _keyCollection = new KeyInfoCollection(keys, keyInfos);

            var shareTokenInfos = _keyStorageService.LoadSharedKeyInformationForKeys(
                _appliance.DeviceId,
                keys);

            // Items are created in collection order, and each gets its share state before it is
            // added.
            _keys.ReplaceWith(_keyCollection.Select(key =>
            {
                var viewModel = NewKeyItemViewModel(key, _keyCollection);
                viewModel.UpdateShareState(shareTokenInfos);

                return viewModel;
            }));

            UserAccessLevelInformation = new UserAccessLevelHeaderViewModel(_keyCollection, this, _languageBinder);
        }

        /// <summary>
        /// Throws InvalidOperationException when Prepare has not supplied an appliance, so no scan
        /// starts for an unprepared page.
        /// </summary>
        public override Task Initialize()
        {
            Guard.That<InvalidOperationException>(
                _appliance != null,
                "ViewModel has not been prepared by passing an appliance");

            _scanListener = _deviceScannerService.ScanForDevices();
            return base.Initialize();
        }

        /// <summary>
        /// Re-raised by OnIsConnectedChanged when the connection changes and by DoRemoveKey after
        /// keys change.
        /// </summary>
        public bool CanEditAdminSettings => _connectivity.IsConnected & _keyCollection.HasRootAccess;

        public bool HasRootAccess => _keyCollection.HasRootAccess;

        /// <summary>
        /// True only with exactly one StandardAdmin key, no PrimaryAdmin key, and a RootID of 1 on
        /// that key. Example: two StandardAdmin keys give a count of 2, so the result is false; one
        /// StandardAdmin key with RootID 1 and no PrimaryAdmin gives true.
        /// </summary>
        public bool CanAddAdmin
        {
            get
            {
                var standardAdmins = _keyCollection
                    .Where(key => key.Type == KeyType.StandardAdmin)
                    .ToList();

                var hasOnlyOneStandardAdmin = standardAdmins.Count == 1;
                var hasPrimaryAccount = _keyCollection.Any(key => key.Type == KeyType.PrimaryAdmin);

                if (!hasOnlyOneStandardAdmin || hasPrimaryAccount)
                {
                    return false;
                }

                // Safe to index: the early return leaves only the case where the list holds
                // exactly one key.
                return standardAdmins[0].RootID == 1;
            }
        }

        [NotNull]
        public UserAccessLevelHeaderViewModel UserAccessLevelInformation
        {
            get => _userAccessLevelInformation;
            private set => SetProperty(ref _userAccessLevelInformation, value);
        }

        [NotNull]
        public ObservableCollection<KeyItemViewModel> Keys => _keys;

        [NotNull]
        public ICommand TriggerShowDeviceSettingsCommand
        {
            get
            {
                // Each command is created on first read and then cached, so every binding gets the
                // same instance.
                return _triggerShowDeviceSettingsCommand ??
                       (_triggerShowDeviceSettingsCommand = new MvxAsyncCommand(TriggerShowDeviceSettings));
            }
        }

        [NotNull]
        public ICommand TriggerDeleteDeviceCommand
        {
            get
            {
                return _triggerDeleteDeviceCommand ??
                       (_triggerDeleteDeviceCommand = new MvxCommand(TriggerDeleteDevice));
            }
        }

        [NotNull]
        public IMvxInteraction<string> DeleteDeviceInteraction => _deleteDeviceInteraction;

        [NotNull]
        public IMvxInteraction AdviseFactoryResetInteraction => _adviseFactoryResetInteraction;

        [NotNull]
        public IMvxAsyncCommand DeleteDeviceCommand
        {
            get
            {
                return _deleteDeviceCommand ??
                       (_deleteDeviceCommand = new MvxAsyncCommand(DoDeleteDeviceAsync));
            }
        }

        [NotNull]
        public ICommand NavigateToSupportCommand
        {
            get
            {
                return _showSupportCommand ?? (_showSupportCommand =
                           new MvxCommand(TriggerShowSupport));
            }
        }

        [NotNull]
        public IMvxCommand<AuthenticationKey> RemoveKeyCommand
        {
            get
            {
                return _removeKeyCommand ?? (_removeKeyCommand = new MvxCommand<AuthenticationKey>(DoRemoveKey));
            }
        }

        [NotNull]
        public IMvxAsyncCommand TriggerAddNewAdminKeyCommand
        {
            get
            {
                return _triggerAddNewAdminKeyCommand ??
                       (_triggerAddNewAdminKeyCommand = new MvxAsyncCommand(TriggerAddNewAdminKey));
            }
        }

        [NotNull]
        public IMvxAsyncCommand TriggerAddNewUserKeyCommand
        {
            get
            {
                return _triggerAddNewUserKeyCommand ??
                       (_triggerAddNewUserKeyCommand = new MvxAsyncCommand(TriggerAddNewUserKey));
            }
        }

        [NotNull]
        public IMvxAsyncCommand TriggerAddNewOneTimeKeyCommand
        {
            get
            {
                return _triggerAddNewOneTimeKeyCommand ??
                       (_triggerAddNewOneTimeKeyCommand = new MvxAsyncCommand(TriggerAddNewOneTimeKey));
            }
        }

        /// <summary>
        /// Ignores messages for other appliances. On a match the stored appliance is replaced by
        /// the message's instance, so the title picks up the persisted name.
        /// </summary>
        private void OnAppliancePersistedMessage(AppliancePersistedMessage message)
        {
            if (!message.Appliance.Equals(_appliance))
            {
                return;
            }

            _appliance = message.Appliance;
            Title = _appliance.Name;
        }

        /// <summary>
        /// Only IsConnected changes matter here, because that is the only connectivity value
        /// CanEditAdminSettings reads.
        /// </summary>
        private void OnIsConnectedChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IApplianceConnectivity.IsConnected))
            {
                return;
            }

            RaisePropertyChanged(() => CanEditAdminSettings);
        }

        private KeyItemViewModel NewKeyItemViewModel(AuthenticationKey key, IKeyInfoCollection collection)
        {
            return KeyItemViewModel.ForKey(
                _iocProvider,
                _appliance,
                key,
                collection,
                this,
                _navigationService);
        }

        /// <summary>
        /// Reloads share information for every key of the appliance from storage but updates only
        /// the given item.
        /// </summary>
        internal void SharedKey(KeyItemViewModel keyViewModel)
        {
            Guard.NotNull(keyViewModel, nameof(keyViewModel));

            var sharedKeyInformation = _keyStorageService.LoadSharedKeyInformationForKeys(
                _appliance.DeviceId,
                _keyCollection);

            keyViewModel.UpdateShareState(sharedKeyInformation);
        }

        /// <summary>
        /// Hands the given item to the collection's Refresh extension, so only that item is
        /// refreshed and the list is not rebuilt.
        /// </summary>
        internal void UpdateKey(KeyItemViewModel keyViewModel)
        {
            Guard.NotNull(keyViewModel, nameof(keyViewModel));

            Keys.Refresh(keyViewModel);
        }

        private void TriggerShowSupport()
        {
            _ = _navigationService.Navigate<SupportRequestViewModel>();
        }

        /// <summary>
        /// Deletes nothing itself; the interaction passes the appliance name to the view, and
        /// deletion runs only through DeleteDeviceCommand.
        /// </summary>
        private void TriggerDeleteDevice()
        {
            _deleteDeviceInteraction.Raise(_appliance.Name);
        }

        [SuppressMessage("Usage", "VSTHRD100:Methodensignatur verwenden, die in einem try-Block ausgeführt werden")]
        private async Task TriggerAddNewAdminKey()
        {
            try
            {
                var parameter = new ApplianceParameter(_appliance);
                await _navigationService
                    .Navigate<CreateAdminKeyViewModel, ApplianceParameter, CreateKeyResult>(parameter)
                    .ConfigureAwait(false);

                LoadKeys();

                // CanAddAdmin is computed from the _keyCollection that LoadKeys just rebuilt.
                await RaisePropertyChanged(() => CanAddAdmin).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
            }
        }

        [SuppressMessage("Usage", "VSTHRD100:Methodensignatur verwenden, die in einem try-Block ausgeführt werden")]
        private async Task TriggerAddNewUserKey()
        {
            try
            {
                var parameter = new KeyCreationParameter(_appliance, KeyType.User);
                await _navigationService
                    .Navigate<CreateUserKeyViewModel, KeyCreationParameter, CreateKeyResult>(parameter)
                    .ConfigureAwait(false);

                LoadKeys();
            }
            catch (TaskCanceledException)
            {
            }
        }

        [SuppressMessage("Usage", "VSTHRD100:Methodensignatur verwenden, die in einem try-Block ausgeführt werden")]
        private async Task TriggerAddNewOneTimeKey()
        {
            try
            {
                var parameter = new KeyCreationParameter(_appliance, KeyType.OneTime);
                await _navigationService
                    .Navigate<CreateUserKeyViewModel, KeyCreationParameter, CreateKeyResult>(parameter)
                    .ConfigureAwait(false);

                LoadKeys();
            }
            catch (TaskCanceledException)
            {
            }
        }

        /// <summary>
        /// Closes the page only when the delete command reports success; on failure the page stays
        /// open.
        /// </summary>
        private async Task DoDeleteDeviceAsync()
        {
            var command = CommandFactory.Default.Create<DeleteApplianceAsyncCommand>();
            await command.ExecuteAsync(_appliance).ConfigureAwait(false);

            if (command.SuccessfullyDeleted)
            {
                // The key collection still holds the keys loaded before deletion, so it decides
                // whether the reset notice is shown before the page closes.
                if (_keyCollection.HasPrimaryRootKey)
                {
                    await _userDialogs.AlertAsync(
                            Strings.DeviceResetDescription,
                            Strings.DeviceResetTitle,
                            Strings.CommonConfirm)
                        .ConfigureAwait(false);
                }

                await _navigationService.Close(this).ConfigureAwait(false);
            }
        }

        private void DoRemoveKey(AuthenticationKey key)
        {
            // Deletes from the key chain first; the list item is removed only if one represents
            // the key, and the list and header are then rebuilt from storage.
            _keyChainService.DeleteKey(_appliance, key);
            var listItem = Keys.FirstOrDefault(vm => vm.Represents(key));

            if (listItem != null)
                Keys.Remove(listItem);

            // Raised together with the reload because all three values depend on the key
            // collection it rebuilds.
            LoadKeys();
            _ = RaisePropertyChanged(() => CanAddAdmin);
            _ = RaisePropertyChanged(() => HasRootAccess);
            _ = RaisePropertyChanged(() => CanEditAdminSettings);
        }

        /// <summary>
        /// Opening the settings is left to OpenApplianceSettingsAsyncCommand; the command's task is
        /// returned so the async command can await it.
        /// </summary>
        private Task TriggerShowDeviceSettings()
        {
            var command = CommandFactory.Default.Create<OpenApplianceSettingsAsyncCommand>();

            return command.ExecuteAsync(_appliance);
        }

        private void OnKeyShared(KeySharedMessage obj)
        {
            LoadKeys();
        }

        /// <summary>
        /// Each handle is nulled after disposal, so a repeated call does nothing further for them.
        /// The null checks also cover disposal before Prepare or Initialize has run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            _appliancePersistedSubscription?.Dispose();
            _appliancePersistedSubscription = null;
            _keySharedSubscription?.Dispose();
            _keySharedSubscription = null;
            _scanListener?.Dispose();
            _scanListener = null;
            _connectivity?.Dispose();
            _connectivity = null;
        }
    }
}
