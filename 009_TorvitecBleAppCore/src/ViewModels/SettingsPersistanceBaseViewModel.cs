namespace Torvitec.BleApp.Core.ViewModels;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Collections.ObjectModel;
using Torvitec.Core.Threading;
using Torvitec.Core.Threading.Tasks;
using SAL.BlueConnect.API.Devices;

using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;


using System.Threading.Tasks;
using UTIL.StateReportHandling;

using AsyncLock = Torvitec.Core.Threading.AsyncLock;
using TaskCompletionSource = Torvitec.Core.Threading.Tasks.TaskCompletionSource;


/// <summary>
/// Provides a base implementation for view models that save their settings persistantly
/// </summary>
/// <typeparam name="TSettings">Type of settings</typeparam>
/// <typeparam name="TParameter">Type of parameter for preparation of this view model</typeparam>
public abstract class SettingsPersistanceBaseViewModel<TSettings, TParameter> : PageViewModel<TParameter>
    where TSettings : IDeviceSettings, new()
    where TParameter : ApplianceParameter
{
    /// <summary>
    /// Available service to access appliances
    /// </summary>
    protected readonly IAppliancesService _appliancesService;

    /// <summary>
    /// Factory used to create connectivity to appliances
    /// </summary>
    protected readonly IApplianceConnectivityFactory _applianceConnectivityFactory;

    /// <summary>
    /// Accessor to check or request permissions
    /// </summary>
    protected readonly IPermissionsService _permissionsService;

    /// <summary>
    /// Provides access to persist appliance settings
    /// </summary>
    protected readonly IApplianceSettingsService _settingsService;

    protected readonly IDeviceScannerService _deviceScannerService;

    /// <summary>
    /// Used to access stored authentication keys
    /// </summary>
    protected readonly IKeyChainService _keyChainService;

    protected readonly IMvxExtendedNavigationService _navigationService;

    /// <summary>
    /// Holds connectivity relavant to the current appliance, or <c>null</c> if no appliance is set
    /// </summary>
    protected IApplianceConnectivity _connectivity;

    /// <summary>
    /// Accessor to an appliance that settings are to be read/written
    /// </summary>
    protected IAppliance _appliance;

    /// <summary>
    /// Logger to write log requests to
    /// </summary>
    protected readonly ILogger _logger;

    /// <summary>
    /// Current state of the view
    /// </summary>
    protected ViewState _state;

    private readonly AsyncLock _persistanceLock = new AsyncLock();
    /// <summary>
    /// The initial source is completed only by a CompletePersisting, and those are created only in
    /// LockPersisting. Until the first persist, PersistanceCompleted never completes.
    /// </summary>
    private TaskCompletionSource _persistanceCompletionSource = new TaskCompletionSource();

    private ICommand _triggerChangeValueCommand;
    private ICommand _setValueCommand;
    private IDisposable _scanListener;
    private bool _requestedPermissions;

    /// <summary>
    /// Current settings of the view model
    /// </summary>
    protected TSettings _settings;

    /// <summary>
    /// Last raw settings that were loaded from the connected device.<br/>
    /// Used to trigger resolving of <see cref="ErrorMessage"/> when <see cref="CanChangeDeviceSettings"/> becomes <c>true</c>.
    /// </summary>
    private SortedDictionary<byte, SortedSet<short>> _rawSettingsLoaded;

    /// <summary>
    /// Current error message, or <c>null</c> when no error occurred
    /// </summary>
    protected string _errorMessage;

    /// <summary>
    /// <c>true</c> when the user is allowed to change the settings of the appliance
    /// </summary>
    private bool _hasRootAccess;

    /// <summary>
    /// Used to interact between the view model and the platform specific UI to select values
    /// </summary>
    protected MvxInteraction<SelectableValueCollection> _selectValueInteraction = new MvxInteraction<SelectableValueCollection>();

    /// <summary>
    /// Used to interact between the view model and the platform spcific UI to display warnings directly
    /// </summary>
    protected MvxInteraction<string> _directWarningInteraction = new MvxInteraction<string>();

    protected IAppliance Appliance => _appliance;

    protected SettingsPersistanceBaseViewModel(
        IAppliancesService appliancesService,
        IApplianceSettingsService settingsService,
        IApplianceConnectivityFactory applianceConnectivityFactory,
        IKeyChainService keyChainService,
        IDeviceScannerService deviceScannerService,
        ILogger logger,
        IPermissionsService permissionsService,
        IMvxExtendedNavigationService navigationService)
    {
        Guard.NotNull(appliancesService, nameof(appliancesService));
        Guard.NotNull(settingsService, nameof(settingsService));
        Guard.NotNull(applianceConnectivityFactory, nameof(applianceConnectivityFactory));
        Guard.NotNull(permissionsService, nameof(permissionsService));
        Guard.NotNull(deviceScannerService, nameof(deviceScannerService));
        Guard.NotNull(keyChainService, nameof(keyChainService));
        Guard.NotNull(logger, nameof(logger));
        Guard.NotNull(navigationService, nameof(navigationService));

        _appliancesService = appliancesService;
        _settingsService = settingsService;
        _applianceConnectivityFactory = applianceConnectivityFactory;
        _permissionsService = permissionsService;
        _deviceScannerService = deviceScannerService;
        _keyChainService = keyChainService;
        _navigationService = navigationService;
        _logger = logger;
    }

    /// <inheritdoc cref="PageViewModel{TParameter}.Prepare(TParameter)"/>
    public override void Prepare(TParameter parameter)
    {
        // The order matters. _appliance must be set before EvaluateAdminAccess reads keys for it.
        // Prepare(IAppliance) creates _connectivity, which the check below dereferences.
        Guard.NotNull(parameter, nameof(parameter));

        _appliance = parameter.Appliance;

        EvaluateAdminAccess();

        Prepare(_appliance);

        if (_connectivity.IsConnected)
        {
            RaiseCanChangeDeviceSettings();
        }
        else
        {
            SetErrorMessageForDeviceNotInRange();
        }
    }

    /// <inheritdoc cref="SettingsPersistanceBaseViewModel{TSettings,TParameter}.Prepare(TParameter)"/>
    protected virtual void Prepare(IAppliance appliance)
    {
        Guard.NotNull(appliance, nameof(appliance));

        _appliance = appliance;

        _connectivity = _applianceConnectivityFactory.CreateConnectivityForAppliance(_appliance);
        // The subscription is weak, so the connectivity does not keep this view model alive.
        _connectivity.WeakSubscribe(OnIsConnectedChanged);

        Title = _appliance.Name.ToString();

        // ensure settings are cleared when the view is loaded
        Settings = new TSettings();
    }

    /// <summary>
    /// Tries to load settings asynchronously.
    /// Any appearance of EXceptions is catched outside.
    /// </summary>
    /// <returns></returns>
    private async Task LoadSettingsAsync()
    {
        await LoadSettingsFromDeviceAsync().ConfigureAwait(false);
    }

    public override void ViewAppeared()
    {
        // Loading is not awaited, so ViewAppeared returns without waiting for the device read.
        LoadSettingsAsync().InterceptFailures();

        base.ViewAppeared();
    }

    /// <summary>
    /// Loads current settings of the appliance asynchronously
    /// </summary>
    protected virtual Task LoadSettingsFromDeviceAsync()
    {
        return DoLoadSettingsFromDeviceAsync(true);
    }

    /// <summary>
    /// Pass locked as true to take the scanner command lock for the read. Pass false only when the
    /// caller already holds it, as PersistSettingsToDeviceAsync does through LockPersisting.
    /// </summary>
    private async Task DoLoadSettingsFromDeviceAsync(bool locked)
    {
        try
        {
            SortedDictionary<byte, SortedSet<short>> rawSettings;

            if (locked)
            {
                using (await _deviceScannerService.LockForCommand().ConfigureAwait(false))
                {
                    rawSettings = await _settingsService.ReadSettings(_appliance, PropertiesToLoad).ConfigureAwait(false);
                }
            }
            else
            {
                rawSettings = await _settingsService.ReadSettings(_appliance, PropertiesToLoad).ConfigureAwait(false);
            }

            OnDeviceSettingsLoaded(rawSettings);
        }
        catch (Exception exception)
        {
            OnDeviceSettingsLoadError(exception);
        }
    }

    /// <summary>
    /// Called when appliance settings have been loaded successfully
    /// </summary>
    /// <param name="rawSettings">Raw settings loaded from appliance</param>
    private void OnDeviceSettingsLoaded(SortedDictionary<byte, SortedSet<short>> rawSettings)
    {
        // A non-null value marks that at least one load succeeded. OnIsConnectedChanged stops
        // triggering loads after that.
        _rawSettingsLoaded = rawSettings;
        Settings.Read(rawSettings);

        ErrorMessage = null;
        RaisePropertyChanged(() => Settings);
        State = ViewState.AcceptingInput;
    }

    /// <summary>
    /// Called when appliance settings could not be loaded successfully due to an error
    /// </summary>
    /// <param name="exception"></param>
    private void OnDeviceSettingsLoadError(Exception exception)
    {
        SetErrorFromException(exception);
        State = ViewState.LoadError;
    }

    /// <summary>
    /// Persists the current settings locally and/or on the device
    /// </summary>
    /// <param name="backingStorage">Identifies, where to save the setting</param>
    protected async Task PersistSettingsAsync(BackingStorageKind backingStorage)
    {
        // When both flags are set, the device is written before the model, and the two runs take
        // the persistence lock one after the other.
        if (backingStorage.HasFlag(BackingStorageKind.Device))
        {
            await PersistSettingsToDeviceAsync().ConfigureAwait(false);
        }

        if (backingStorage.HasFlag(BackingStorageKind.Model))
        {
            await PersistSettingsToModelAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Makes the current appliance known to the model
    /// </summary>
    protected virtual async Task<bool> PersistSettingsToModelAsync(bool persist = false)
    {
        // With the default persist as false, which is how PersistSettingsAsync calls it, nothing
        // is written. The lock is taken, the state passes through PersistingToModel and back to
        // AcceptingInput, and false is returned.
        using (await LockPersisting(ViewState.PersistingToModel).ConfigureAwait(false))
        {
            if (persist)
            {
                // wait a short period in order to show the user that we are saving
                await Task.Delay(PersistingUserIndicationDelay).ConfigureAwait(false);

                await _appliancesService.PersistKnownDeviceAsync(_appliance).ConfigureAwait(false);
            }

            return persist;
        }
    }

    /// <summary>
    /// Writes persistable settings to the device
    /// </summary>
    protected virtual async Task PersistSettingsToDeviceAsync()
    {
        using (await LockPersisting(ViewState.PersistingToDevice).ConfigureAwait(false))
        {
            // Each dequeued batch is written and reloaded on its own. A failing batch reports its
            // error and the loop goes on with the next, until no settings are pending.
            while (Settings.HasPendingSettings)
            {
                SortedDictionary<byte, SortedSet<short>> persistableSettings = Settings.DequeuePersistableSetting();

                try
                {
                    await _settingsService.WriteSettings(_appliance, persistableSettings).ConfigureAwait(false);

                    // reload after change since the write may have changed other values, too (e.g. when
                    // changing the exit position of the left door, the position of the right door
                    // will be reset, too)

                    await DoLoadSettingsFromDeviceAsync(false).ConfigureAwait(false);

                    if (State != ViewState.LoadError)
                    {
                        OnDeviceSettingsPersisted();
                    }
                }
                catch (Exception exception)
                {
                    OnDeviceSettingsPersistError(exception);
                }
            }
        }
    }

    /// <summary>
    /// Steps run in this order: take the persistence lock, set the busy state, replace the
    /// completion source, then take the scanner command lock for device writes only.
    /// PersistanceCompleted reports this run from here on. A caller still holding the previous task
    /// is not affected by the replacement.
    /// </summary>
    private async Task<IDisposable> LockPersisting(ViewState withState)
    {
        IDisposable persistanceLock = await _persistanceLock.LockAsync().ConfigureAwait(false);
        State = withState;
        _persistanceCompletionSource = new TaskCompletionSource();

        DisposablesCollection disposables = new DisposablesCollection(false)
        {
            persistanceLock,
            new CompletePersisting(this, ViewState.AcceptingInput)
        };

        if (withState == ViewState.PersistingToDevice)
        {
            IDisposable deviceScanning = await _deviceScannerService.LockForCommand().ConfigureAwait(false);
            disposables.Add(deviceScanning);
        }

        return disposables;
    }

    /// <summary>
    /// Called when settings have been persisted to the device successfully
    /// </summary>
    private void OnDeviceSettingsPersisted()
    {
        RaisePropertyChanged(() => Settings);

        ErrorMessage = null;
        State = ViewState.AcceptingInput;
    }

    /// <summary>
    /// Called when settings could not be persisted to the device due to an error
    /// </summary>
    /// <param name="exception">Exception that has been raised by the persistance operation</param>
    private void OnDeviceSettingsPersistError(Exception exception)
    {
        SetErrorFromException(exception);

        State = ViewState.PersistError;
    }

    private void EvaluateAdminAccess()
    {
        IKeyCollection keyCollection = _keyChainService.KeysForDevice(_appliance);

        // A missing key collection gives no root access, because a null result never equals Admin.
        HasRootAccess = keyCollection?.UserAccessLevel == UserAccessLevel.Admin;
    }

    /// <summary>
    /// Sets the error message, printed in <see cref="ErrorMessage"/>, depending on the given exception
    /// </summary>
    protected void SetErrorFromException(Exception exception)
    {
        SetErrorMessageFromException(exception);
        // Access is read again from the key chain after every error, so HasRootAccess follows the
        // stored keys.
        EvaluateAdminAccess();
    }

    /// <summary>
    /// Sets the <see cref="ErrorMessage"/>, depending on the given exception
    /// </summary>
    /// <param name="exception"></param>
    protected void SetErrorMessageFromException(Exception exception)
    {
        // The first matching branch wins.
        if (exception is MissingDeviceActionException)
        {
            ErrorMessage = Strings.DevicesettingErrorNopropertiesaction;
        }
        else if (exception is InvalidDeviceConnectionException)
        {
            ErrorMessage = Strings.DevicesettingErrorNotinrange;
        }
        else if (exception is InvalidAuthenticationKeyException)
        {
            ErrorMessage = Strings.DevicesettingErrorNoroot;
        }
        else if (exception is ErrorException sdkException)
        {
            // These two SDK codes get the same messages as InvalidAuthenticationKeyException and
            // MissingDeviceActionException. Any other SDK code gets the generic library message.
            if (sdkException.Error.Code == 65532)
            {
                ErrorMessage = Strings.DevicesettingErrorNoroot;
            }
            else if (sdkException.Error.Code == 19)
            {
                ErrorMessage = Strings.DevicesettingErrorNopropertiesaction;
            }
            else
            {
                ErrorMessage = Strings.DevicesettingErrorLibrary;
            }
        }
        else
        {
            // Any other exception shows its own message text.
            ErrorMessage = exception.Message;
        }
    }

    /// <summary>
    /// Sets the <see cref="ErrorMessage"/> depending on the connection state of the appliance
    /// </summary>
    protected void SetErrorMessageForDeviceNotInRange()
    {
        // This does nothing before Prepare creates the connectivity or after Dispose clears it, so
        // the message stays unchanged.
        if (_connectivity == null) return;

        if (!_connectivity.IsConnected)
        {
            ErrorMessage = Strings.DevicesettingErrorNotinrange;
        }
        else
        {
            ErrorMessage = null;
        }
    }

    /// <summary>
    /// Sets the <see cref="ErrorMessage"/> depending on <see cref="_hasRootAccess"/>
    /// </summary>
    protected void SetErrorMessageForInsufficientAccess()
    {
        if (_connectivity == null) return;

        // "Not in range" takes precedence over "no root".
        if (!_connectivity.IsConnected)
        {
            ErrorMessage = Strings.DevicesettingErrorNotinrange;
        }
        else if (!_hasRootAccess)
        {
            ErrorMessage = Strings.DevicesettingErrorNoroot;
        }
        else
        {
            ErrorMessage = null;
        }
    }

    /// <summary>
    /// Current settings of the view model
    /// </summary>
    public TSettings Settings
    {
        get => _settings;
        private set => SetProperty(ref _settings, value);
    }

    /// <summary>
    /// Current state of the view
    /// </summary>
    protected ViewState State
    {
        get => _state;
        set
        {
            // Busy and BusyLabel are derived from the state, so they are raised only when the
            // state really changes.
            if (SetProperty(ref _state, value))
            {
                RaisePropertyChanged(() => Busy);
                RaisePropertyChanged(() => BusyLabel);
            }
        }
    }

    /// <summary>
    /// Current error message, or <c>null</c> when no error occurred
    /// </summary>
    public string ErrorMessage
    {
        get => _errorMessage;
        private set
        {
            // HasErrorMessage is derived from this value, so it is raised together with it.
            if (SetProperty(ref _errorMessage, value))
            {
                _logger.LogDebug("Setting error message to \"" + value + "\"");
                RaisePropertyChanged(() => HasErrorMessage);
            }
        }
    }

    /// <summary>
    /// <c>true</c> when <see cref="ErrorMessage"/> is not <c>null</c>.
    /// </summary>
    public bool HasErrorMessage => ErrorMessage != null;

    /// <summary>
    /// <c>true</c> when the user is allowed to change the settings of the appliance
    /// </summary>
    public bool CanChangeDeviceSettings
    {
        get
        {
            // Both admin access and a live connection are required. A null connectivity, as after
            // Dispose, counts as not connected.
            if (_hasRootAccess == false)
            {
                return false;
            }

            return _connectivity?.IsConnected ?? false;
        }
    }

    /// <summary>
    /// A <see cref="Task"/> indicating, whether the current persistance process has completed.
    /// </summary>
    public Task PersistanceCompleted => _persistanceCompletionSource.Task;

    /// <summary>
    /// Gets the channel with the given action for the current appliance
    /// </summary>
    /// <param name="action">Action the returned channel should have</param>
    /// <returns>The first channel of the appliance that has the requested action with respect to the configured canal</returns>
    protected IChannel ChannelWithAction(DeviceAction action)
    {
        // Returns null when no channel has the action.
        return _appliance.Channels.FirstOrDefault(channel => channel.Action == action);
    }

    public LabelBuilder Label
    {
        get
        {
            return _settings?.Label;
        }
    }

    public bool Busy
    {
        get
        {
            // _state starts at its default, Loading, so the view reports busy until the first load
            // finishes. AcceptingInput, LoadError and PersistError are not busy.
            return (_state == ViewState.Loading) || (_state == ViewState.PersistingToModel) || (_state == ViewState.PersistingToDevice);
        }
    }

    public string BusyLabel
    {
        get
        {
            // Only the persisting states have a label. Loading returns null.
            switch (_state)
            {
                case ViewState.PersistingToDevice:
                    return Label.GetText("devicesetting_persisting_todevice");

                case ViewState.PersistingToModel:
                    return Label.GetText("devicesetting_persisting_tomodel");
            }

            return null;
        }
    }

    public bool HasRootAccess
    {
        get => _hasRootAccess;
        private set => SetProperty(ref _hasRootAccess, value);
    }

    /// <summary>
    /// Gets <see cref="IMvxInteraction{T}"/> instance that notifies the view about
    /// occured values
    /// </summary>
    public IMvxInteraction<SelectableValueCollection> SelectValueInteraction
    {
        get { return _selectValueInteraction; }
    }

    /// <summary>
    /// Gets <see cref="ICommand"/> instance that will set the specified value to <see cref="Settings"/>
    /// </summary>
    public ICommand SetValueCommand
    {
        get
        {
            return _setValueCommand ??= new MvxCommand<SelectableValueCollection>(DoSetValue);
        }
    }

    /// <summary>
    /// Gets <see cref="ICommand"/> instance that will trigger changing of the specified value
    /// </summary>
    public ICommand TriggerChangeValueCommand
    {
        get
        {
            return _triggerChangeValueCommand ??= new MvxCommand<SelectableValueContainer>(TriggerChangeValue);
        }
    }

    /// <summary>
    /// Gets <see cref="IMvxInteraction{T}"/> instance that notifies the view to display a warning
    /// </summary>
    public IMvxInteraction<string> DirectWarningInteraction
    {
        get { return _directWarningInteraction; }
    }

    /// <summary>
    /// Called when connectivty state to the device changes
    /// </summary>
    /// <param name="sender">The event sender, expected to be of type <see cref="IApplianceConnectivity"/></param>
    /// <param name="e">Event args</param>
    protected void OnIsConnectedChanged(object sender, PropertyChangedEventArgs e)
    {
        // Other property changes on the connectivity are ignored.
        if (e.PropertyName == nameof(IApplianceConnectivity.IsConnected))
        {
            SetErrorMessageForDeviceNotInRange();

            RaiseCanChangeDeviceSettings();

            // when no settings were loaded before but we are connected now,
            // load the settings
            if (_rawSettingsLoaded == null && (_connectivity?.IsConnected ?? false))
            {
                LoadSettingsFromDeviceAsync().InterceptFailures();
            }
        }
    }

    protected virtual void RaiseCanChangeDeviceSettings()
    {
        RaisePropertyChanged(() => CanChangeDeviceSettings);
    }

    /// <summary>
    /// Called when the given value has been triggered to be changed by the user
    /// </summary>
    /// <param name="valueContainer">Container holding all possible values for the value to change</param>
    protected virtual void TriggerChangeValue(SelectableValueContainer valueContainer)
    {
        // Input is ignored while busy, which includes the initial Loading state.
        if (Busy)
        {
            return;
        }

        // ensure user is allowed to change settings
        if (CanChangeDeviceSettings == false)
        {
            // Sets the message that tells the user why the change was refused, either not in range
            // or no root access.
            SetErrorMessageForInsufficientAccess();
            return;
        }

        RaiseChangeValueInteraction(valueContainer);
    }

    /// <summary>
    /// Sets the given value as current value
    /// </summary>
    /// <param name="values">Collection of values that has been selected by the user</param>
    protected virtual void DoSetValue(SelectableValueCollection values)
    {
        // Only the first selected value is applied.
        Settings.ReadValue(values.Identifier, values.First());
        RaisePropertyChanged(() => Settings);

        // persist asynchronously in order to save target value
        PersistSettingsAsync(Settings.BackingStorageKindForValue(values.Identifier)).InterceptFailures();
    }

    /// <summary>
    /// Raises an interaction that will let the user change the given value
    /// </summary>
    /// <param name="valueContainer">Container holding selectable values</param>
    protected virtual void RaiseChangeValueInteraction(SelectableValueContainer valueContainer)
    {
        SelectableValueCollection valueCollection = new SelectableValueCollection(valueContainer);

        // Settings fill the collection with the current values before the selection UI is shown.
        Settings.Write(valueCollection);

        _selectValueInteraction.Raise(valueCollection);
    }

    /// <summary>
    /// Gets property bundle with properties that should be loaded.<br/>
    /// You can modify the bundle in order to select only a subset of available properties.
    /// </summary>
    protected virtual PropertyBundle PropertiesToLoad { get; set; } = null;


    /// <summary>
    /// Gets the delay time that should elapse before a busy indication to be set when
    /// changing the value for a specific setting.<br/>
    /// </summary>
    /// <remarks>
    /// When a value is set to be the current value for a setting, most of the time it is done so locally.
    /// As a result the view probably does not need to get to the busy state.
    /// Therefore the view would not need a relatively long delay.<br/>
    /// However, some settings require to be stored on the device and/or model. In this case the busy
    /// indication delay needs to be relatively long in order to make sure the view gets to a busy state
    /// and therefore disables changing other settings in between.
    /// </remarks>
    public TimeSpan PersistingUserIndicationDelay { get; set; } = TimeSpan.FromMilliseconds(200);

    // disposal
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        // Later connection callbacks and CanChangeDeviceSettings accept the null left here.
        _connectivity?.Dispose();
        _connectivity = null;

        _scanListener?.Dispose();
        _scanListener = null;
    }

    /// <summary>
    /// Possible states the view can occure
    /// </summary>
    protected enum ViewState
    {
        /// <summary>
        /// View is currently loading device settings
        /// </summary>
        Loading,

        /// <summary>
        /// User is able to enter new values
        /// </summary>
        AcceptingInput,

        /// <summary>
        /// User input is currently persisted to device
        /// </summary>
        PersistingToDevice,

        /// <summary>
        /// User input is currently persisted to model
        /// </summary>
        PersistingToModel,

        /// <summary>
        /// An error occured when loading settings
        /// </summary>
        LoadError,

        /// <summary>
        /// An error occured when persisting user input
        /// </summary>
        PersistError,
    }

    /// <summary>
    /// Ends one persistence run. It restores the given state and completes the current completion
    /// source. It is single use: a second Dispose throws ObjectDisposedException. The finalizer
    /// covers an instance that was never disposed, and Dispose suppresses it.
    /// </summary>
    private class CompletePersisting : IDisposable
    {
        private SettingsPersistanceBaseViewModel<TSettings, TParameter> _viewModel;
        private readonly ViewState _state;

        public CompletePersisting(SettingsPersistanceBaseViewModel<TSettings, TParameter> viewModel, ViewState state)
        {
            Guard.NotNull(viewModel, nameof(viewModel));

            _viewModel = viewModel;
            _state = state;
        }

        ~CompletePersisting()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (_viewModel == null)
                throw new ObjectDisposedException(ToString());

            // LockPersisting always passes AcceptingInput, so every persist ends in
            // AcceptingInput, even one that set PersistError. Any error message stays.
            _viewModel.State = _state;
            _viewModel._persistanceCompletionSource.TrySetResult();

            _viewModel = null;
            GC.SuppressFinalize(this);
        }
    }
}
