/*
 * Decides whether one appliance counts as connected. It is connected while its latest proximity
 * timestamp plus an assumption window lies in the future, and Bluetooth LE is available and
 * enabled. Proximity messages from the messenger refresh the appliance or drop the state at once.
 * A one-shot timer re-runs the evaluation when the window ends. Freeze suspends the timer and all
 * evaluations until Melt re-runs them. When the appliance turns disconnected through an
 * evaluation, the device scanner is told the device was lost. Dispose cancels the timer and
 * releases the subscriptions.
 */
using Torvitec.App.Core.BlueConnect;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.Calendar;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Microsoft.Extensions.Logging;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using System.Runtime.CompilerServices;

namespace Torvitec.BleApp.Core.Models.Connectivity;

public class TrackingApplianceConnectivity : MvxNotifyPropertyChanged, IFreezableApplianceConnectivity
{
    /// <summary>
    /// The device counts as connected for one and a half scan timeouts after its last proximity
    /// report. For example, a 10 s timeout gives 15 s.
    /// </summary>
    public static readonly TimeSpan DeviceConnectedAssumption = TimeSpan.FromSeconds(Torvitec.App.Core.BlueConnect.Api.ContinuousScan.ScanTimeout.TotalSeconds * 1.5);
    public static readonly long AdditionalTimerMilliseconds = 10; // Indicate a slight delay so it is certain that the device really should be disconnected

    private IAppliance _appliance;

    private readonly IDeviceScannerService _deviceScanner;
    private readonly IMvxMessenger _messageBus;
    private readonly IBluetoothLowEnergyAvailabilityService _bleAvailability;
    private readonly ILogger _logger;

    private bool _connected;
    private GateState _gateState;
    private BatteryStateModel _batteryStateModel;
    
    /// <summary>
    /// While this is set, evaluations are skipped and no timer runs. IsConnected can still drop
    /// when an out-of-proximity message arrives.
    /// </summary>
    private bool _frozen;
    
    private IDisposable _applianceInProximitySubscription;
    private IDisposable _applianceLeftProximitySubscription;
    private IDisposable _bleAvailabilitySubscription;
    /// <summary>
    /// This timer fires once, when the assumption window ends. It is null whenever nothing is
    /// scheduled.
    /// </summary>
    private Timer? _timer;

    public bool IsConnected { get { return _connected; } }

    public GateState GateState
    {
        get
        {
            return _gateState;
        }
        set
        {
            if (_gateState != value)
                SetProperty(ref _gateState, value);
        }
    }

    public BatteryStateModel BatteryStateModel
    {
        get
        {
            return _batteryStateModel;
        }
        set
        {
            if (_batteryStateModel != value)
                SetProperty(ref _batteryStateModel, value);
        }
    }

    public IAppliance Appliance
    {
        get
        {
            return _appliance;
        }
        set
        {
            // Replacing the appliance re-evaluates connectivity from the proximity timestamp of
            // the new instance.
            Guard.NotNull(value, nameof(value));
            _appliance = value;
            UpdateIsConnectedState();
        }
    }

    public TrackingApplianceConnectivity(IAppliance appliance, IDeviceScannerService deviceScanner, IMvxMessenger messageBus, IBluetoothLowEnergyAvailabilityService bleAvailability, ILogger logger)
    {
        Guard.NotNull(appliance, nameof(appliance));
        Guard.NotNull(deviceScanner, nameof(deviceScanner));
        Guard.NotNull(messageBus, nameof(messageBus));
        Guard.NotNull(bleAvailability, nameof(bleAvailability));
        Guard.NotNull(logger, nameof(logger));

        this._appliance = appliance;
        this._deviceScanner = deviceScanner;
        this._messageBus = messageBus;
        this._bleAvailability = bleAvailability;
        this._logger = logger;

        // The subscription tokens are kept in fields until Dispose releases them.
        _applianceInProximitySubscription = messageBus.Subscribe<ApplianceInProximityMessage>(OnApplianceIsInProximity);
        _applianceLeftProximitySubscription = messageBus.Subscribe<ApplianceLeftProximityMessage>(OnApplianceIsOutOfProximity);
        _bleAvailabilitySubscription = this._bleAvailability.WeakSubscribe(nameof(this._bleAvailability.StateChanged), OnBleStateChanged);
        // The first evaluation lets IsConnected and the timer reflect any proximity timestamp the
        // appliance already carries.
        UpdateIsConnectedState();
    }

    public void Freeze()
    {
        if (_frozen)
            return;
        _frozen = true;
        try
        {
            _timer?.Dispose();
            _timer = null;
        }
        catch (ObjectDisposedException)
        {

        }
    }

    public void Melt()
    {
        if (!_frozen)
            return;
        _frozen = false;
        // Re-evaluates the state, which rearms the timer or marks the appliance disconnected if
        // the window has already lapsed.
        UpdateIsConnectedState();
    }

    private void OnApplianceIsInProximity(ApplianceInProximityMessage message)
    {
        // Equality identifies the tracked appliance. The instance from the message then replaces
        // the stored one, so its newer proximity timestamp is used.
        if (message.Appliance.Equals(_appliance))
        {
            _appliance = message.Appliance;
            UpdateIsConnectedState();
        }
    }

    private void OnApplianceIsOutOfProximity(ApplianceLeftProximityMessage message)
    {
        if (!message.Appliance.Equals(_appliance))
            return;

        if (!_connected)
            return; // Assumed to be disconnected already

        _logger.LogDebug($"Appliance {message.Appliance.DeviceId} has been reported as out of proximity");

        // This drops the state immediately instead of waiting for the window to expire. Unlike the
        // timed path, it does not call NotifyDeviceLost on the scanner.
        _connected = false;
        RaisePropertyChanged(() => IsConnected);
        StopScheduledDisconnection();
    }

    private void OnBleStateChanged(object sender, EventArgs e)
    {
    }

    private DateTimeOffset AssumedConnectedUntil
    {
        get
        {
            // Without a timestamp this returns MinValue, which UpdateIsConnectedState treats as a
            // device that was never seen.
            if (!_appliance.LatestProximityTimestamp.HasValue)
                return DateTimeOffset.MinValue;

            // For example, a last report at 12:00:00 with a 15 s window gives 12:00:15.
            return _appliance.LatestProximityTimestamp.Value + DeviceConnectedAssumption;
        }
    }

    private void UpdateIsConnectedState()
    {
        // When frozen, both _connected and the timer are left untouched. Melt calls this method
        // again afterwards.
        if (_frozen)
            return;

        bool isConnected;
        if (!_bleAvailability.IsAvailable || !_bleAvailability.IsEnabled)
        {
            // Assume disconnected state if BLE is not availabe or it is not enabled even
            // if the device already has been in proximity
            isConnected = false;
        }
        else
        {
            var assumedConnectedUntil = AssumedConnectedUntil;
            if (assumedConnectedUntil == DateTimeOffset.MinValue)
            {
                Trace($"Device {_appliance.DeviceId} has never connected and will stay in this state.");

                isConnected = false;
            }
            else
            {
                // The comparison uses DateTimeReference.Now, so the result depends on that clock
                // as well as on the timestamp.
                isConnected = assumedConnectedUntil > DateTimeReference.Now;
            }
        }

        if (isConnected) // Reschedule the disconnect timer to be prepared when the assumption ends
            ScheduleDisconnection();
        else
            StopScheduledDisconnection();

        // Logging, the notification and the scanner call happen only on an actual change, so
        // repeated evaluations with the same result stay silent.
        if (_connected != isConnected)
        {
            if (isConnected)
                _logger.LogDebug($"Appliance {_appliance.DeviceId} is connected");
            else
                _logger.LogDebug($"Appliance {_appliance.DeviceId} is disconnected");

            _connected = isConnected;
            RaisePropertyChanged(() => IsConnected); // Inform listeners: The appliance is now connected or disconnected after expiring assumption

            if (!_connected)
            {
                // Notify scanner that no ettdp device is available anymore. This allows for fast
                // BLE reconnect without cached device. Since we will thrash the cache on disconnect,
                // this allows for fast reconnect scenario where the device came back into Bluetooth
                // connectivity range.
                _deviceScanner.NotifyDeviceLost(_appliance.DeviceId);
            }
        }
    }

    private void ScheduleDisconnection()
    {
        // The deadline is recomputed from the current timestamp, so each proximity report pushes
        // it further out.
        TimeSpan disconnectionTimerPeriod = (AssumedConnectedUntil - DateTimeReference.Now);

        // A window that has already closed cancels any timer instead of arming one.
        if (disconnectionTimerPeriod.Ticks < 0)
        {
            StopScheduledDisconnection();
            return;
        }

        // For example, 4200.7 ms remaining is truncated by the cast to 4200, and 10 is added to
        // give 4210 ms.
        var period = (long)disconnectionTimerPeriod.TotalMilliseconds + AdditionalTimerMilliseconds;
        Trace($"Device {_appliance.DeviceId} will be assumed to be disconnected at {AssumedConnectedUntil}. Scheduling timer for {period}ms");

        try
        {
            // A single timer is reused. Change moves its due time, and an infinite period makes it
            // fire only once.
            if (_timer == null)
                _timer = new Timer(_ => OnScheduledDisconnection(), null, period, Timeout.Infinite);
            else
                _timer?.Change(period, Timeout.Infinite);
        }
        catch (ObjectDisposedException exDispos)
        {
            _logger.LogDebug($"Scheduled disconnecting not working because of {nameof(ObjectDisposedException)} with: {exDispos.Message} ");
        }
        catch (ArgumentOutOfRangeException exArgs)
        {
            _logger.LogDebug($"Scheduled disconnecting not working because of {nameof(ArgumentOutOfRangeException)} with: {exArgs.Message} ");
        }
    }

    private void OnScheduledDisconnection()
    {
        // The spent timer is disposed first, so the evaluation starts with no timer and can arm a
        // new one if a proximity report extended the window in the meantime.
        StopScheduledDisconnection();
        UpdateIsConnectedState();
    }

    private void StopScheduledDisconnection()
    {
        try
        {
            _timer?.Dispose();
            _timer = null;
        }
        catch (ObjectDisposedException)
        {
            // Do nothing. Just make sure it's null
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void Trace(string message)
    {
        _logger.LogTrace(message);
    }

    /// <summary>
    /// Setting each field to null after disposing it makes a second call do nothing.
    /// </summary>
    public void Dispose()
    {
        StopScheduledDisconnection();

        _applianceInProximitySubscription?.Dispose();
        _applianceInProximitySubscription = null;

        _applianceLeftProximitySubscription?.Dispose();
        _applianceLeftProximitySubscription = null;

        _bleAvailabilitySubscription?.Dispose();
        _bleAvailabilitySubscription = null;
    }
}
