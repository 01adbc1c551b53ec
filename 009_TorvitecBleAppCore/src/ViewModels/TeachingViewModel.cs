/*
 * Drives the screen that teaches a new device from a scanned QR code. Prepare stores the code,
 * Initialize starts teaching through the appliances service, and the continuation sorts the
 * outcome into one of two paths. One is an error state with a tailored message and optional hint
 * flags. The other saves an appliance under a default name and moves on to the naming step. The
 * private ViewState backs the IsTeaching, IsNamingDevice, IsTeachFailure and Cancelable bindings,
 * and Prepare must run before Initialize because teaching reads the stored code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.Calendar;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models.ViewModelParameters;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Device;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Services.HelpDesk;
using Torvitec.BleApp.Core.Views;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using SAL.BlueConnect.API;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using UTIL.Bluetooth;
using QRCodeParameter = Torvitec.BleApp.Core.Models.ViewModelParameters.QRCodeParameter;
using Strings = Torvitec.BleApp.Core.Strings;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// The view binds to the public properties and commands below, and every screen change goes
    /// through CurrentState so the dependent bindings refresh.
    /// </summary>
    public class TeachingViewModel : PageViewModel<QRCodeParameter>
    {
        private readonly IAppliancesService _appliancesService;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IVibrationService _vibrationService;
        private readonly IMvxLanguageBinder _translations;
        private readonly ILogger _logger;
        private readonly IChannelDefaultsService _channelDefaults;
        private readonly IBluetoothLowEnergyAvailabilityService _bleAvailability;
        private readonly IUserHelpService _userHelpService;
        /// <summary>
        /// Set in Prepare and passed unchanged to TeachNewDeviceAsync.
        /// </summary>
        private string _qrCode;
        private bool _showBleActivationHint;
        private bool _showResetDriveBleHint;
        /// <summary>
        /// Set only when a failed teach is recognised as the SilentDrive2 kind, and it decides
        /// which reset guide GetOnboardingInformationAsync builds.
        /// </summary>
        private bool _deviceIsSilentDrive;
        private ViewState _currentState;
        private string _successMessage;
        private string _failureMessage;
        /// <summary>
        /// The device and its timestamp are captured only on a successful teach; the naming command
        /// and CreateApplianceAsync read them.
        /// </summary>
        private IDevice _teachedDevice;
        /// <summary>
        /// Null until the first CreateApplianceAsync succeeds; once set, later creations copy its
        /// properties instead of rebuilding them from the device.
        /// </summary>
        private IAppliance _persistedAppliance;
        private DateTimeOffset _teachedDeviceAt;
        private IMvxAsyncCommand _chooseDeviceNameCommand;
        private ICommand _triggerCancelCommand;
        private IMvxAsyncCommand _cancelCommand;
        private IMvxAsyncCommand _showEnableBleHintCommand;
        private IMvxAsyncCommand _showResetDriveBleHintCommand;

        /// <summary>
        /// IsTeaching, IsNamingDevice, IsTeachFailure and Cancelable are computed from this value,
        /// so the setter raises their notifications whenever SetProperty reports a real change;
        /// writing the same state again notifies nothing.
        /// </summary>
        private ViewState CurrentState
        {
            get => _currentState;
            set
            {
                if (SetProperty(ref _currentState, value))
                {
                    RaisePropertyChanged(() => IsTeaching);
                    RaisePropertyChanged(() => IsNamingDevice);
                    RaisePropertyChanged(() => IsTeachFailure);
                    RaisePropertyChanged(() => Cancelable);
                }
            }
        }

        /// <summary>
        /// Raised by TriggerCancel so the view can ask the user to confirm before leaving while
        /// teaching is still running.
        /// </summary>
        private readonly MvxInteraction _confirmCancellationInteraction = new MvxInteraction();
        /// <summary>
        /// Holds the user's name input; OnChooseDeviceName checks IsValid and reads GetResult from
        /// it.
        /// </summary>
        private NameEntryViewModel<ApplianceName> _applianceNameEntry = new NameEntryViewModel<ApplianceName>();

        public TeachingViewModel(IAppliancesService appliancesService,
            IMvxExtendedNavigationService navigationService,
            IVibrationService vibrationService,
            IMvxLanguageBinder translations,
            ILogger logger,
            IChannelDefaultsService channelDefaults,
            IBluetoothLowEnergyAvailabilityService bleAvailability,
            IUserHelpService userHelpService)
        {
            Guard.NotNull(appliancesService, nameof(appliancesService));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(vibrationService, nameof(vibrationService));
            Guard.NotNull(translations, nameof(translations));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(channelDefaults, nameof(channelDefaults));
            Guard.NotNull(bleAvailability, nameof(bleAvailability));
            Guard.NotNull(userHelpService, nameof(userHelpService));

            _appliancesService = appliancesService;
            _navigationService = navigationService;
            _vibrationService = vibrationService;
            _translations = translations;
            _logger = logger;
            _channelDefaults = channelDefaults;
            _bleAvailability = bleAvailability;
            _userHelpService = userHelpService;

            Title = Strings.ViewTeaching;
            // The hint flags start off and are turned on only by the failure handling in
            // OnNewDeviceTeachedAsync.
            _showBleActivationHint = false;
            _showResetDriveBleHint = false;
            _deviceIsSilentDrive = false;
        }

        public override void Prepare(QRCodeParameter parameter)
        {
            // Throws on a null parameter; the code itself is not checked here and is handed to the
            // service as is.
            Guard.NotNull(parameter, nameof(parameter));
            _qrCode = parameter.Code;
        }

        public override Task Initialize()
        {
            // The state is set before teaching starts so Cancelable is already true while the
            // teach runs; the method returns at once because teaching continues in the background.
            CurrentState = ViewState.Teaching;
            TriggerTeachNewDevice();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Null until a device has been taught successfully, or when that device has no Bluetooth
        /// service.
        /// </summary>
        public Product? ProductType => _teachedDevice?.BluetoothService?.Product;

        public bool IsTeaching => CurrentState == ViewState.Teaching;

        public bool IsNamingDevice => CurrentState == ViewState.NamingDevice;

        public bool IsTeachFailure => CurrentState == ViewState.TeachError;

        public bool ShowBleActivationHint
        {
            get => _showBleActivationHint;
            private set => SetProperty(ref _showBleActivationHint, value);
        }

        public bool ShowResetDriveBleHint
        {
            get => _showResetDriveBleHint;
            private set => SetProperty(ref _showResetDriveBleHint, value);
        }

        /// <summary>
        /// Cancelling needs confirmation only in these states; once the page is naming a device or
        /// showing an error, TriggerCancel closes it directly.
        /// </summary>
        public bool Cancelable => CurrentState == ViewState.Initializing || CurrentState == ViewState.Teaching;

        public string SuccessMessage
        {
            get => _successMessage;
            private set => SetProperty(ref _successMessage, value);
        }

        public string FailureMessage
        {
            get => _failureMessage;
            private set
            {
                // Logs only when the value actually changes, so a repeated identical message is
                // neither raised nor logged.
                if (!SetProperty(ref _failureMessage, value))
                    return;

                if (value == null)
                    _logger.LogDebug("Removing qrcode scan failure message");
                else
                    _logger.LogDebug($"Setting qrcode scan failure message to {value}");
            }
        }

        public NameEntryViewModel<ApplianceName> ApplianceNameEntry => _applianceNameEntry;

        /// <summary>
        /// Each command is created lazily on first access and reused afterwards.
        /// </summary>
        public IMvxAsyncCommand ChooseDeviceNameCommand => _chooseDeviceNameCommand ?? (_chooseDeviceNameCommand = new MvxAsyncCommand(OnChooseDeviceName));

        public ICommand TriggerCancelCommand => _triggerCancelCommand ?? (_triggerCancelCommand = new MvxCommand(() => TriggerCancel()));

        public IMvxInteraction ConfirmCancellationInteraction => _confirmCancellationInteraction;

        public IMvxAsyncCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new MvxAsyncCommand(() => DoCancel()));

        public IMvxAsyncCommand ShowEnableBleHintCommand => _showEnableBleHintCommand ??
                                                            (_showEnableBleHintCommand = new MvxAsyncCommand(OnShowEnableBleHint));
        public IMvxAsyncCommand ShowResetDriveHintCommand => _showResetDriveBleHintCommand ??
                                                             (_showResetDriveBleHintCommand = new MvxAsyncCommand(OnResetBleHint));


        private void TriggerTeachNewDevice()
        {
            Vibrate(VibrationIntent.Attempt);
            // ContinueWith without options runs the handler on the thread pool whether the teach
            // completed, faulted or was cancelled. Unwrap turns the Task<Task> into the handler's
            // own task, so InterceptFailures receives that task rather than the outer wrapper.
            _appliancesService.TeachNewDeviceAsync(_qrCode, PageCancellationToken).ContinueWith(OnNewDeviceTeachedAsync, TaskScheduler.Default).Unwrap().InterceptFailures();
        }

        /// <summary>
        /// Sorts the teach result in a fixed order: cancellation, disabled Bluetooth, a thrown
        /// exception, a null or TeachingFailedDevice result, and only then success. Each branch
        /// returns, so with Bluetooth off its message wins even if the task also faulted.
        /// </summary>
        private async Task OnNewDeviceTeachedAsync(Task<ITeachingDevice> task)
        {
            if (task.IsCanceled)
            {
                // A cancelled teach leaves the page without showing any failure state.
                await _navigationService.Close(this).ConfigureAwait(false);
                return;
            }

            if (!_bleAvailability.IsEnabled)
            {
                TransitionToFailure(Strings.TeachingFailedBluetoothDisabled);
                return;
            }

            // The message shown comes from the first inner exception; every inner exception is
            // then checked only to decide whether the BLE activation hint appears.
            if (task.Exception != null)
            {
                TransitionToFailure(task.Exception.InnerException.Message);
                if (task.Exception.InnerExceptions.Count > 0)
                {
                    foreach (var exception in task.Exception.InnerExceptions)
                    {
                        CheckforDeviceWhenTeachingFailed(exception);
                    }
                }
                return;
            }

            // A null result is treated like a failed device with nothing attached, and it shows
            // the Weltario message.
            if (task.Result == null || task.Result is TeachingFailedDevice)
            {
                // WELTARIO_BLE is the default when no device came back, so a missing device always
                // lands in the first branch.
                Product prod = Product.WELTARIO_BLE;
                if (task.Result?.Device != null) prod = task.Result.Device.BluetoothService.Product;

                if (prod == Product.WELTARIO_BLE)
                {
                    TransitionToFailure(Strings.TeachingFailedWeltario);
                }
                else if (prod == Product.ROLLMATIC_2 && task.Result.Device.GetKindOfDevice() != DeviceKind.SilentDrive2)
                {
                    TransitionToFailure(Strings.TeachingFailedRollmaticTorvitec);
                    ShowResetDriveBleHint = true;
                }
                else if (task.Result.Device?.GetKindOfDevice() == DeviceKind.SilentDrive2)
                {
                    TransitionToFailure(Strings.TeachingFailedSilentdrive2Torvitec);
                    // Marks the device so the reset hint opens the SilentDrive guide instead of
                    // the SupraMatic one.
                    _deviceIsSilentDrive = true;
                    ShowResetDriveBleHint = true;
                }
                else
                {
                    // For any other product, a TeachingFailedDevice picks its message by customer,
                    // and Welmetra_Velrarel and unknown customers share the Torvitec_Belretix
                    // text; every case in this block also shows the reset hint.
                    if (task.Result is TeachingFailedDevice teachingFailed)
                    {
                        switch (teachingFailed.CustomerID)
                        {
                            case CustomerID.Torvitec_Belretix:
                                TransitionToFailure(Strings.TeachingFailedSupramaticTorvitec);
                                break;
                            case CustomerID.Midazo:
                                TransitionToFailure(Strings.TeachingFailedSupramaticMidazo);
                                break;
                            case CustomerID.Cymero:
                                TransitionToFailure(Strings.TeachingFailedSupramaticCymero);
                                break;
                            case CustomerID.Cynetec:
                                TransitionToFailure(Strings.TeachingFailedSupramaticCynetec);
                                break;
                            case CustomerID.Welmetra_Velrarel:
                                TransitionToFailure(Strings.TeachingFailedSupramaticTorvitec);
                                break;
                            default:
                                TransitionToFailure(Strings.TeachingFailedSupramaticTorvitec);
                                break;
                        }
                    }
                    else
                    {
                        TransitionToFailure(Strings.TeachingFailedResidential);
                    }
                    ShowResetDriveBleHint = true;
                }

                return;
            }

            // The device and the time it was taught are kept so CreateApplianceAsync can fill in a
            // new appliance.
            _teachedDevice = task.Result.Device;
            _teachedDeviceAt = DateTimeReference.Now;

            // The CustomerID from the teach result decides the default name for Supramatic4
            // product IDs.
            string name = DefaultNameForDevice(_teachedDevice, task.Result.CustomerID);

            try
            {
                // The appliance is saved right away under the default name, before the user names
                // it; the naming step later saves it again under the chosen name.
                await CreateApplianceAsync(name)
                        .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // A failed save ends in the error state, so the naming step is never reached
                // without a saved appliance.
                TransitionToFailure(UserfacingExceptions.Message(e));
                return;
            }

            TransitionToSuccess(Strings.TeachingSuccessful);
        }

        /// <summary>
        /// The message is set before the state change, so it is already in place when
        /// IsNamingDevice turns true.
        /// </summary>
        private void TransitionToSuccess(string message)
        {
            SuccessMessage = message;
            CurrentState = ViewState.NamingDevice;
            Vibrate(VibrationIntent.Success);
        }

        /// <summary>
        /// Every failure branch uses this method, and callers set the hint flags separately after
        /// calling it.
        /// </summary>
        private void TransitionToFailure(string message)
        {
            FailureMessage = message;
            CurrentState = ViewState.TeachError;
            Vibrate(VibrationIntent.Error);
        }

        /// <summary>
        /// Turns on the BLE activation hint only for a DeviceTeachingFailedException that carries a
        /// device with product class 2 or 3 whose product ID is in the Supramatic4 list or whose
        /// product is ROLLMATIC_2. Other exceptions are ignored, and this method never clears the
        /// flag.
        /// </summary>
        private void CheckforDeviceWhenTeachingFailed(Exception exception)
        {
            if (!(exception is DeviceTeachingFailedException))
            {
                return;
            }

            var ex = exception as DeviceTeachingFailedException;
            if (ex.Device != null)
            {
                if (ex.Device.BluetoothService.ServiceState.Data.SerialNumber.ProductClass == 2 || ex.Device.BluetoothService.ServiceState.Data.SerialNumber.ProductClass == 3)
                {
                    if (DeviceClassConstants.Supramatic4ProductIDs.Contains(ex.Device.BluetoothService.ServiceState.Data.SerialNumber.ProductID) || ex.Device.BluetoothService.Product == Product.ROLLMATIC_2)
                    {
                        ShowBleActivationHint = true;
                    }
                }
            }
        }

        /// <summary>
        /// Renames the appliance that is already saved. Each guard returns early, with an error log
        /// except for an invalid name, and on success the page closes. A failed save keeps the user
        /// here with the error in FailureMessage, without changing the state.
        /// </summary>
        private async Task OnChooseDeviceName()
        {
            if (_teachedDevice == null)
            {
                _logger.LogError("Tried to choose a device name with not teached device set");
                return;
            }

            if (!_applianceNameEntry.IsValid())
                return;

            if (_persistedAppliance == null)
            {
                _logger.LogError("No device has been persisted yet. Can't set a name.");
                return;
            }

            try
            {
                // Because _persistedAppliance is set, CreateApplianceAsync copies its properties
                // and only the name changes.
                await CreateApplianceAsync(ApplianceNameEntry.GetResult())
                    .ConfigureAwait(false);

                await NavigateToDeviceListViewModel().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                FailureMessage = UserfacingExceptions.Message(e);
            }
        }

        private async Task OnShowEnableBleHint()
        {
            await _navigationService.Navigate<ActivateBleResidentialConstructionInfoViewModel>()
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Picks the SilentDrive or SupraMatic reset pages according to _deviceIsSilentDrive and
        /// wraps them with button texts and colours for the onboarding screen; the awaited result
        /// always replaces the empty list created first.
        /// </summary>
        public async Task<OnboardingViewModelParameter> GetOnboardingInformationAsync()
        {
            Guard.NotNull(_userHelpService, nameof(_userHelpService));

            List<OnboardingItemViewModel> viewModel = new List<OnboardingItemViewModel>();

            if (_deviceIsSilentDrive)
            {
                viewModel = await _userHelpService.CreateSilentDriveBleResetInformationAsync().ConfigureAwait(false);
            }
            else
            {
                viewModel = await _userHelpService.CreateSupraMaticBleResetInformationAsync().ConfigureAwait(false);
            }

            return new OnboardingViewModelParameter(Strings.TeachingHintResetBleResidentialConstructionBtnText,
                                                    new System.Collections.ObjectModel.ObservableCollection<OnboardingItemViewModel>(viewModel),
                                                    Strings.CommonNext,
                                                    Strings.CommonPrevious,
                                                    Strings.CommonCancel,
                                                    Colors.TorvitecOrange,
                                                    Colors.TorvitecBlue);
        }

        private async Task OnResetBleHint()
        {
            // Builds the reset guide first, then opens the onboarding screen with it.
            OnboardingViewModelParameter p = await GetOnboardingInformationAsync().ConfigureAwait(false);

            await _navigationService.Navigate<OnboardingViewModel, OnboardingViewModelParameter>(p).ConfigureAwait(false);
        }

        /// <summary>
        /// While teaching, cancelling is not immediate: the confirmation interaction is raised and
        /// the page stays open; in any other state the page closes at once.
        /// </summary>
        private void TriggerCancel()
        {
            if (Cancelable)
            {
                _confirmCancellationInteraction.Raise();
                return;
            }

            DoCancel().InterceptFailures();
        }

        private Task DoCancel()
        {
            return _navigationService.Close(this);
        }

        /// <summary>
        /// On the first call the command is built from the taught device: its id, proximity
        /// timestamp, default channels and user configuration. On later calls it copies the
        /// existing appliance. Either way only the name comes from the argument, the resulting
        /// appliance replaces _persistedAppliance, and _teachedDevice is required when nothing is
        /// saved yet.
        /// </summary>
        private async Task CreateApplianceAsync(string applianceName)
        {
            var command = CommandFactory.Default.Create<CreateApplianceAsyncCommand>();

            if (_persistedAppliance != null)
            {
                command.TransferPropertiesFrom(_persistedAppliance);
            }
            else
            {
                command.DeviceId = _teachedDevice.DeviceId;
                command.LatestProximityTimestamp = _teachedDeviceAt;
                command.Channels = CreateChannels();
                command.Configuration = ApplianceUserConfiguration.ForDevice(_teachedDevice);
            }

            command.Name = applianceName;
            await command.ExecuteAsync().ConfigureAwait(false);

            _persistedAppliance = command.Appliance;
        }

        private IList<IChannel> CreateChannels()
        {
            // The default channels depend on the taught device's product and use the translations
            // and channel defaults injected into this view model.
            var factory = new ChannelFactory(_teachedDevice.BluetoothService.Product, _translations, _channelDefaults);
            return factory.CreateDefaultChannels(_teachedDevice);
        }

        /// <summary>
        /// Returning to the device list means closing this page, the same call DoCancel makes.
        /// </summary>
        private Task NavigateToDeviceListViewModel()
        {
            return _navigationService.Close(this);
        }

        /// <summary>
        /// Skipped on devices that cannot vibrate, and not awaited, so it does not hold up the
        /// state change.
        /// </summary>
        private void Vibrate(VibrationIntent intent)
        {
            if (_vibrationService.CanVibrate)
            {
                _vibrationService.VibrateAsync(intent).InterceptFailures();
            }
        }

        /// <summary>
        /// Order matters: WELTARIO first, then the Supramatic4 ID list by customer, then the class 2 /
        /// ID 33 check, then the fallback. An ID in the Supramatic4 list never reaches the class 2
        /// / ID 33 check.
        /// </summary>
        private string DefaultNameForDevice(IDevice device, CustomerID customerId)
        {
            // Example: a non-Weltario device with product class 2 and ID 33 that is not in the
            // Supramatic4 list gets the SilentDrive2 name, while class 3 with ID 33 falls through
            // to the Rollmatic 2 name.
            if (device.BluetoothService.IsWeltario)
            {
                return Strings.TeachingDefaultWeltarioName;
            }

            if (UTIL.Bluetooth.DeviceClassConstants.Supramatic4ProductIDs.Contains(device.BluetoothService.ServiceState.Data.SerialNumber.ProductID))
            {
                // Welmetra_Velrarel and unknown customers get the same name as Torvitec_Belretix.
                switch (customerId)
                {
                    case CustomerID.Torvitec_Belretix:
                        return Strings.TeachingDefaultSupramaticName;
                    case CustomerID.Midazo:
                        return Strings.TeachingDefaultGaramaticName;
                    case CustomerID.Cymero:
                        return Strings.TeachingDefaultProcomName;
                    case CustomerID.Cynetec:
                        return Strings.TeachingDefaultCynetecName;
                    case CustomerID.Welmetra_Velrarel:
                        return Strings.TeachingDefaultSupramaticName;
                    default:
                        return Strings.TeachingDefaultSupramaticName;
                }
            }

            if (device.BluetoothService.ServiceState.Data.SerialNumber.ProductClass == 2 && device.BluetoothService.ServiceState.Data.SerialNumber.ProductID == 33)
            {
                return Strings.TeachingDefaultSilentdrive2Name;
            }

            //In any other case fallback to Rolling Code
            return Strings.TeachingDefaultRollmatic2Name;
        }

        /// <summary>
        /// Initializing is read only by Cancelable, while Teaching, TeachError and NamingDevice are
        /// set by Initialize and the transition methods.
        /// </summary>
        private enum ViewState
        {
            Initializing,
            Teaching,
            TeachError,
            NamingDevice,
        }
    }
}
