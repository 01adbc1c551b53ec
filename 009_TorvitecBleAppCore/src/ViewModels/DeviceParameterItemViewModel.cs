/*
 * Shows one device setting (a menu group on an appliance) as a list item with its label, current
 * value label and description, and lets a user with admin keys change it from an action sheet
 * while the appliance is connected. A chosen value goes through DoSetValue into
 * PersistSettingsToDeviceAsync, which holds the persisting lock and the scanner command lock while
 * it writes the value, waits, reads the group back and refreshes the labels through
 * OnDeviceSettingsLoaded. Connectivity changes, subscribed in Prepare, update the error message
 * and CanChangeDeviceSettings, and start the first read once the device connects. The ViewState
 * kept in State drives Busy, BusyLabel and a loading dialog. Failures become user-facing error
 * strings, and the admin check is then run again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Torvitec.App.Core;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Extensions;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Menuconcept;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Collections.ObjectModel;
using Torvitec.Core.Threading;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Plugin.InAppBilling;
using IAppliance = Torvitec.App.Core.Interfaces.IAppliance;
using Microsoft.Extensions.Logging;

namespace Torvitec.BleApp.Core.ViewModels 
{
    public class DeviceParameterItemViewModel : BaseItemViewModel 
    {
        protected IMvxAsyncCommand _triggerShowDeviceParameterHintCommand;
        protected readonly IUserDialogs _userDialogs;
        protected readonly IAppliancesService _appliancesService;
        protected readonly IApplianceConnectivityFactory _applianceConnectivityFactory;
        protected readonly IPermissionsService _permissionsService;
        protected readonly IApplianceSettingsService _settingsService;
        protected readonly IDeviceScannerService _deviceScannerService;
        protected readonly IKeyChainService _keyChainService;
        protected readonly ILogger _logger;

        /// <summary>
        /// Serialises persist operations: LockPersisting awaits it, so a second write on the same
        /// item waits until the first write-and-reload scope is disposed.
        /// </summary>
        protected readonly AsyncLock _persistanceLock = new AsyncLock();
        /// <summary>
        /// Replaced with a new source each time LockPersisting starts, and completed by
        /// CompletePersisting.Dispose when that persisting scope ends.
        /// </summary>
        protected Torvitec.Core.Threading.Tasks.TaskCompletionSource _persistanceCompletionSource = new Torvitec.Core.Threading.Tasks.TaskCompletionSource();

        /// <summary>
        /// Backing field for State; the constructor starts it at AcceptingInput, so the item is not
        /// Busy before any device access.
        /// </summary>
        protected ViewState _state;
        protected ICommand _triggerChangeValueCommand;

        protected ICommand _setValueCommand;

        protected MvxInteraction<SelectableValueCollection> _selectValueInteraction = new MvxInteraction<SelectableValueCollection>();

        /// <summary>
        /// Interaction for direct warning, e.g. "Attention! Don't do anything!
        /// </summary>
        protected MvxInteraction<string> _directWarningInteraction = new MvxInteraction<string>();

        protected IDisposable _scanListener;
        protected bool _requestedPermissions;

        protected IDeviceSettings _settings;
        /// <summary>
        /// Last raw read result, keyed by menu group. It stays null until a read succeeds, and
        /// OnIsConnectedChanged uses that null to decide whether a connect should trigger the first
        /// load.
        /// </summary>
        protected SortedDictionary<byte, SortedSet<short>> _rawSettingsLoaded;

        protected string _errorMessage;
        private bool _hasRootAccess = false;
        protected IAppliance _appliance;
        protected IApplianceConnectivity _connectivity;
        /// <summary>
        /// Menu groups requested on every read. It starts with this property's own group, and a
        /// derived class can add more groups so that one read returns them all.
        /// </summary>
        protected PropertyBundle _menuGroupsToLoad;
        protected DeviceSettingsProperty _deviceSettingsProperty;
        protected string _parameterLabel;
        protected string _parameterValue;
        protected string _parameterDescriptionLabel;

        protected IAppliance Appliance => _appliance;

        /// <summary>
        /// True only when the keychain grants Admin and a connectivity exists and reports
        /// connected; a null _connectivity counts as disconnected.
        /// </summary>
        public bool CanChangeDeviceSettings => _hasRootAccess && (_connectivity?.IsConnected ?? false);

        public IMvxAsyncCommand TriggerShowDeviceParameterHintCommand =>
            _triggerShowDeviceParameterHintCommand ??= new MvxAsyncCommand(TriggerShowDeviceParameterHint);

        public ICommand TriggerChangeValueCommand => _triggerChangeValueCommand ?? (_triggerChangeValueCommand = new MvxCommand(TriggerChangeValue));

        public IMvxInteraction<SelectableValueCollection> SelectValueInteraction => _selectValueInteraction;

        /// <summary>
        /// Gets or sets delay after which persisting state will be shown to user.
        /// This is to prevent jittery loading display for fast communication which doesn't
        /// require a loading display at all
        /// </summary>
        public TimeSpan PersistingUserIndicationDelay { get; set; } = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// Fills the labels from the appliance's menu metadata before any device read, so the item
        /// shows the locally configured value right away. It then evaluates admin access and
        /// creates the connectivity.
        /// </summary>
        public DeviceParameterItemViewModel(IAppliance appliance, 
            DeviceSettingsProperty deviceSettingsProperty,
            IUserDialogs userDialogs,
            IAppliancesService appliancesService,
            IApplianceSettingsService settingsService,
            IApplianceConnectivityFactory applianceConnectivityFactory,
            IPermissionsService permissionsService,
            IDeviceScannerService deviceScannerService,
            IKeyChainService keyChainService,
            ILogger logger)
        {
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(appliancesService, nameof(appliancesService));
            Guard.NotNull(settingsService, nameof(settingsService));
            Guard.NotNull(applianceConnectivityFactory, nameof(applianceConnectivityFactory));
            Guard.NotNull(permissionsService, nameof(permissionsService));
            Guard.NotNull(deviceScannerService, nameof(deviceScannerService));
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(logger, nameof(logger));

            Guard.NotNull(appliance, nameof(appliance));

            _appliance = appliance;

            _userDialogs = userDialogs;
            _appliancesService = appliancesService;
            _settingsService = settingsService;
            _applianceConnectivityFactory = applianceConnectivityFactory;
            _permissionsService = permissionsService;
            _deviceScannerService = deviceScannerService;
            _keyChainService = keyChainService;
            _logger = logger;

            _state = ViewState.AcceptingInput;

            _deviceSettingsProperty = deviceSettingsProperty;
            ParameterDescriptionLabel = appliance.GetMenuDescriptionLabel(_deviceSettingsProperty.MenuNumber);

            ParameterLabel = appliance.GetMenuLabel(_deviceSettingsProperty.MenuNumber);
            // The value label comes from the property's currently configured parameter number,
            // cast to short because the appliance lookup takes a short.
            ParameterValue = appliance.GetParameterValueLabel(_deviceSettingsProperty.MenuNumber, (short)_deviceSettingsProperty.ConfiguredPropertyParameterNumber);

            // Initially only this property's group is read; the list can be extended later through
            // _menuGroupsToLoad.
            _menuGroupsToLoad = new PropertyBundle(new List<byte>() { _deviceSettingsProperty.MenuGroup });

            EvaluateAdminAccess();

            // Prepare runs last, so the connectivity handler cannot fire before the labels and
            // admin flag are set.
            Prepare(appliance);
        }

        protected async Task LoadSettingsAsync() 
        {
            await LoadSettingsFromDeviceAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the not-in-range text while disconnected and clears the error once connected. With
        /// no connectivity object, the current message is left as it is.
        /// </summary>
        protected void SetErrorMessageForDeviceNotInRange()
        {
            if (_connectivity == null) return;

            if (!_connectivity.IsConnected)
            {
                ErrorMessage = Strings.DevicesettingErrorNotinrange;
                return;
            }

            ErrorMessage = null;
        }

        /// <summary>
        /// Admin means the keychain returned keys whose level is Admin; null keys give false, and
        /// any other level also gives false.
        /// </summary>
        private void EvaluateAdminAccess()
        {
            var keys = _keyChainService.KeysForDevice(_appliance);

            HasRootAccess = keys != null && keys.UserAccessLevel == UserAccessLevel.Admin;
        }

        protected void SetErrorFromException(Exception exception)
        {
            SetErrorMessageFromException(exception);

            //setting error might have changed root access
            EvaluateAdminAccess();
        }

        /// <summary>
        /// Maps failures to user texts. Specific exception types are checked first. For
        /// ErrorException, code 0xfffc gives the no-root text, code 19 gives the no-action text,
        /// and any other code gives the generic library text. Any other exception shows its own
        /// Message.
        /// </summary>
        protected void SetErrorMessageFromException(Exception exception)
        {
            if(exception is MissingDeviceActionException)
            {
                ErrorMessage = Strings.DevicesettingErrorNopropertiesaction;
                return;
            }

            if(exception is InvalidDeviceConnectionException)
            {
                ErrorMessage = Strings.DevicesettingErrorNotinrange;
                return;
            }

            if(exception is InvalidAuthenticationKeyException)
            {
                ErrorMessage = Strings.DevicesettingErrorNoroot;
                return;
            }

            if(exception is Torvitec.App.Core.BlueConnect.Api.ErrorException errorException)
            {
                if (errorException.Error.Code == 0xfffc)
                {
                    ErrorMessage = Strings.DevicesettingErrorNoroot;
                    return;
                }

                if(errorException.Error.Code == 19)
                {
                    ErrorMessage = Strings.DevicesettingErrorNopropertiesaction;
                    return;
                }

                ErrorMessage = Strings.DevicesettingErrorLibrary;
                return;
            }

            ErrorMessage = exception.Message;
        }

        /// <summary>
        /// Creates the connectivity for this appliance and attaches OnIsConnectedChanged through
        /// MvvmCross's weak subscription, so the handler does not keep this view model alive.
        /// </summary>
        private void Prepare(IAppliance appliance) 
        {
            Guard.NotNull(appliance, nameof(appliance));

            _appliance = appliance;

            _connectivity = _applianceConnectivityFactory.CreateConnectivityForAppliance(_appliance);
            _connectivity.WeakSubscribe(OnIsConnectedChanged);
        }

        async Task TriggerShowDeviceParameterHint()
        {
            await _userDialogs.AlertAsync(ParameterDescriptionLabel, ParameterLabel, Strings.CommonConfirm).ConfigureAwait(false);
        }

        void RaiseCanChangeDeviceSettings()
        {
            RaisePropertyChanged(() => CanChangeDeviceSettings);
        }

        /// <summary>
        /// Taps are ignored while Busy. If the user may not change settings, an error explaining
        /// why (not in range or no root) is set instead of opening the sheet.
        /// </summary>
        void TriggerChangeValue()
        {
            if (Busy) return;

            if(!CanChangeDeviceSettings)
            {
                SetErrorMessageForInsufficientAccess();
                return;
            }

            RaiseChangeValueInteraction();
        }

        /// <summary>
        /// Starts the persist without awaiting it, so the action-sheet callback returns
        /// immediately. The base persist ignores menuGroup; a derived class uses it to choose which
        /// group to write.
        /// </summary>
        protected void DoSetValue(int value, byte menuGroup = 0)
        {
            PersistSettingsAsync(value, menuGroup).InterceptFailures();
        }

        private async Task PersistSettingsAsync(int value, byte menuGroup = 0)
        {
            await PersistSettingsToDeviceAsync(value, menuGroup).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes a single value for this item's own menu group, then reads that group back so the
        /// labels show what the device reports. Disposing the lock scope sets State back to
        /// AcceptingInput.
        /// </summary>
        protected virtual async Task PersistSettingsToDeviceAsync(int value, byte menuGroup = 0)
        {
            SortedDictionary<byte, SortedSet<short>> settings;
            
            // Sets State to PersistingToDevice, which shows the loading dialog, and also takes the
            // scanner command lock for the whole write and read.
            using (await LockPersisting(ViewState.PersistingToDevice).ConfigureAwait(false))
            {
                settings = new SortedDictionary<byte, SortedSet<short>>();
                // Example: value 3 for menu group 5 writes { 5: {3} }.
                settings.Add(_deviceSettingsProperty.MenuGroup, new SortedSet<short> { (short)value });

                try
                {
                    await _settingsService.WriteSettings(_appliance, settings).ConfigureAwait(false);
                    // Waits 150 ms between the write and the read-back.
                    await Task.Delay(150);
                    // Passes false because this scope already holds the scanner command lock taken
                    // in LockPersisting.
                    await DoLoadSettingsFromDeviceAsync(false).ConfigureAwait(false);

                    // DoLoadSettingsFromDeviceAsync catches its own failures and reports them as
                    // LoadError, so State is the only sign that the read-back failed. Once the
                    // using scope ends, CompletePersisting sets State to AcceptingInput, while
                    // ErrorMessage keeps any error text.
                    if (State != ViewState.LoadError)
                        OnDeviceSettingsPersisted();
                }
                catch (Exception ex)
                {
                    // Only write failures reach this catch, because read-back errors are already
                    // handled inside the load.
                    OnDeviceSettingsPersistError(ex);
                }
            }
        }

        public string ParameterLabel
        {
            get => _parameterLabel;
            protected set => SetProperty(ref _parameterLabel, value);
        }

        public string ParameterValue
        {
            get => _parameterValue;
            protected set => SetProperty(ref _parameterValue, value);
        }

        public string ParameterDescriptionLabel
        {
            get => _parameterDescriptionLabel;
            protected set => SetProperty(ref _parameterDescriptionLabel, value);
        }

        /// <summary>
        /// For this item's group, takes First() of the sorted set, which is the smallest value: {3,
        /// 7} gives 3. An empty set makes First() throw, and the caller's catch turns that into a
        /// load error. The labels are then rebuilt from the updated property.
        /// </summary>
        protected virtual void OnDeviceSettingsLoaded(SortedDictionary<byte, SortedSet<short>> rawSettings)
        {
            _rawSettingsLoaded = rawSettings;

            foreach(var rawSetting in rawSettings)
            {
                if(rawSetting.Key== _deviceSettingsProperty.MenuGroup)
                    _deviceSettingsProperty.SetConfiguredPropertyParameter(rawSetting.Value.First());
            }

            ErrorMessage = null;

            ParameterLabel = _appliance.GetMenuLabel(_deviceSettingsProperty.MenuNumber);
            ParameterValue = _appliance.GetParameterValueLabel(_deviceSettingsProperty.MenuNumber, (short)_deviceSettingsProperty.ConfiguredPropertyParameterNumber);

            State = ViewState.AcceptingInput;
        }

        /// <summary>
        /// Sets State after the error message and admin check, so observers of State see the new
        /// error.
        /// </summary>
        protected void OnDeviceSettingsLoadError(Exception exception)
        {
            SetErrorFromException(exception);
            State = ViewState.LoadError;
        }

        protected void OnDeviceSettingsPersisted()
        {
            ErrorMessage = null;
            State = ViewState.AcceptingInput;
        }

        /// <summary>
        /// Same as the load-error path, but marks the state as PersistError.
        /// </summary>
        protected void OnDeviceSettingsPersistError(Exception exception)
        {
            SetErrorFromException(exception);
            State = ViewState.PersistError;
        }

        /// <summary>
        /// When locked is true, the scanner command lock is held only around the read. Any
        /// exception from the read or from OnDeviceSettingsLoaded is passed to
        /// OnDeviceSettingsLoadError and is not rethrown.
        /// </summary>
        protected async Task DoLoadSettingsFromDeviceAsync(bool locked)
        {
            try
            {
                SortedDictionary<byte, SortedSet<short>> rawSettings;
                if (locked)
                {
                    using (await _deviceScannerService.LockForCommand().ConfigureAwait(false))
                    {
                        rawSettings = await _settingsService.ReadSettings(_appliance, _menuGroupsToLoad).ConfigureAwait(false);
                    }
                }
                else
                {
                    rawSettings = await _settingsService.ReadSettings(_appliance, _menuGroupsToLoad).ConfigureAwait(false);
                }
                OnDeviceSettingsLoaded(rawSettings);
            }
            catch (Exception ex)
            {
                OnDeviceSettingsLoadError(ex);
            }
        }

        /// <summary>
        /// Builds an action sheet titled with the menu label, with cancel set as the destructive
        /// button. Every parameter except those whose text equals the literal "Zurück" becomes an
        /// entry, and the currently configured one gets the checked radio icon.
        /// </summary>
        protected virtual void RaiseChangeValueInteraction()
        {
            var menu = _appliance.GetMenuForMenuNumber(_deviceSettingsProperty.MenuNumber);

            var config = new ActionSheetConfig();
            config.SetTitle(_appliance.GetMenuLabel(_deviceSettingsProperty.MenuNumber));
            config.SetDestructive(Strings.CommonCancel);

            foreach (DeviceSettingsPropertyParameter value in _deviceSettingsProperty.Parameters)
            {
                if(!value.Text.Equals("Zurück"))
                {
                    string image;
                    if (_deviceSettingsProperty.ConfiguredPropertyParameterNumber == value.Value)
                        image = "ic_radio_button_checked";
                    else
                        image = "ic_radio_button_unchecked";

                    // In C# 5 and later, each foreach iteration has its own value variable, so
                    // each entry's callback writes its own parameter value.
                    config.Add(_appliance.GetParameterValueLabel(_deviceSettingsProperty.MenuNumber, (short)value.Value), () => DoSetValue(value.Value), image);
                }
            }

            _userDialogs.ActionSheet(config);
        }

        /// <summary>
        /// Not-in-range takes precedence over missing root access. With no connectivity object, the
        /// message is left unchanged.
        /// </summary>
        protected void SetErrorMessageForInsufficientAccess()
        {
            if (_connectivity == null) return;

            if (!_connectivity.IsConnected)
            {
                ErrorMessage = Strings.DevicesettingErrorNotinrange;
                return;
            }

            if(!_hasRootAccess)
            {
                ErrorMessage = Strings.DevicesettingErrorNoroot;
                return;
            }

            ErrorMessage = null;
        }

        /// <summary>
        /// Ignores changes to any property except IsConnected. A read starts only on a connect
        /// while nothing has been loaded yet, so later reconnects do not reload.
        /// </summary>
        protected void OnIsConnectedChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IApplianceConnectivity.IsConnected)) return;

            SetErrorMessageForDeviceNotInRange();

            RaiseCanChangeDeviceSettings();

            if (_rawSettingsLoaded == null && (_connectivity?.IsConnected ?? false))
                LoadSettingsFromDeviceAsync().InterceptFailures();
        }


        /// <summary>
        /// Standalone reads take the scanner command lock, unlike the read-back inside a persist.
        /// </summary>
        protected virtual Task LoadSettingsFromDeviceAsync()
        {
            return DoLoadSettingsFromDeviceAsync(true);
        }

        /// <summary>
        /// Logs the message and notifies HasErrorMessage only when the value actually changes.
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            protected set
            {
                if (SetProperty(ref _errorMessage, value))
                {
                    _logger.LogDebug($"Setting error message to \"{value}\"");
                    RaisePropertyChanged(() => HasErrorMessage);
                }
            }
        }

        public bool HasErrorMessage => ErrorMessage != null;

        public bool HasRootAccess
        {
            get => _hasRootAccess;
            private set => SetProperty(ref _hasRootAccess, value);
        }

        /// <summary>
        /// LoadError and PersistError are not busy, so the item accepts taps again after a failure.
        /// </summary>
        public bool Busy => _state == ViewState.Loading
                            || _state == ViewState.PersistingToModel
                            || _state == ViewState.PersistingToDevice;

        /// <summary>
        /// Loading and every non-busy state give null.
        /// </summary>
        public string BusyLabel
        {
            get
            {
                switch (_state)
                {
                    case ViewState.PersistingToDevice: return Strings.DevicesettingPersistingTodevice;
                    case ViewState.PersistingToModel: return Strings.DevicesettingPersistingTomodel;
                    default: return null;
                }
            }
        }

        /// <summary>
        /// On a real change, notifies Busy and BusyLabel and refreshes the loading dialog; setting
        /// the same state again does nothing.
        /// </summary>
        protected ViewState State
        {
            get => _state;
            set
            {
                if (SetProperty(ref _state, value))
                {
                    RaisePropertyChanged(() => Busy);
                    RaisePropertyChanged(() => BusyLabel);
                    ShowLoadingIfBusy();
                }
            }
        }

        private IProgressDialog _loadingDialog;

        /// <summary>
        /// Always hides any previous dialog first, so moving from one busy state to another
        /// replaces the dialog rather than stacking a second one.
        /// </summary>
        void ShowLoadingIfBusy()
        {
            _loadingDialog?.Hide();
            _loadingDialog = null;

            if (Busy)
            {
                _loadingDialog = _userDialogs.Loading(BusyLabel);
                _loadingDialog.Show();
            }
        }

        /// <summary>
        /// Locks persisting and tries to take either the model or device lock.
        /// Additionally sets <see cref="State"/> to the provided state.
        /// </summary>
        /// <returns>Disposable that releases the original persisting lock, and sets state to <see cref="ViewState.AcceptingInput"/> again</returns>
        protected async Task<IDisposable> LockPersisting(ViewState withState)
        {
            // The persisting lock is awaited before State changes, so a second caller that is
            // waiting cannot switch the state while the first write runs.
            var persistingLock =  await _persistanceLock.LockAsync().ConfigureAwait(false);
            State = withState;

            // A fresh completion source is created for each persist scope.
            _persistanceCompletionSource = new Torvitec.Core.Threading.Tasks.TaskCompletionSource();

            var disposables = new DisposablesCollection(false);
            disposables.Add(persistingLock);
            disposables.Add(new CompletePersisting(this, ViewState.AcceptingInput));

            // Only device writes take the scanner command lock; PersistingToModel holds just the
            // persisting lock.
            if(withState== ViewState.PersistingToDevice)
            {
                var scanLock = await _deviceScannerService.LockForCommand().ConfigureAwait(false);
                disposables.Add(scanLock);
            }

            return disposables;
        }

        /// <summary>
        /// One-shot scope end that restores a state and completes the view model's current persist
        /// completion source. A second Dispose throws ObjectDisposedException because _viewModel is
        /// then null.
        /// </summary>
        protected class CompletePersisting : IDisposable
        {
            private DeviceParameterItemViewModel _viewModel;
            private readonly ViewState _state;

            public CompletePersisting(DeviceParameterItemViewModel viewModel, ViewState state)
            {
                Guard.NotNull(viewModel, nameof(viewModel));
                _viewModel = viewModel;
                _state = state;
            }

            /// <summary>
            /// Runs only if Dispose was never called, because Dispose suppresses finalization.
            /// </summary>
            ~CompletePersisting()
            {
                Dispose();
            }

            public void Dispose()
            {
                if (_viewModel == null) throw new ObjectDisposedException(ToString());

                _viewModel.State = _state;
                _viewModel._persistanceCompletionSource.TrySetResult();
                _viewModel = null;

                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Busy covers Loading and both persisting states; the two error states leave the item
        /// idle.
        /// </summary>
        protected enum ViewState 
        {
            Loading,
            AcceptingInput,
            PersistingToDevice,
            PersistingToModel,
            LoadError,
            PersistError
        }
    }
}
