/*
 * Decides whether a Bluetooth LE device counts as connected: it does while BLE is available and
 * enabled and its latest proximity timestamp plus DeviceConnectedAssumption still lies in the
 * future. Every input change (a new proximity state, a new assumption window, a BLE state change,
 * Melt) goes through UpdateIsConnectedState. That method recomputes the state, re-arms a single
 * timer for the moment the window ends, and raises DeviceLost on a change from connected to
 * disconnected. Freeze suspends all evaluation until Melt, and the factory builds trackers through
 * the MvvmCross container.
 */
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.Calendar;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Timers;
using Torvitec.Core;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using System;

namespace Torvitec.App.Core.BlueConnect.Connectivity;

public sealed class DeviceConnectivityTracker : MvxNotifyPropertyChanged, IFreezableConnectivityInfo, IConnectivityTracker
{
    /// <summary>
    /// Three scan timeouts, so a device missed by one or two scans still counts as connected; for
    /// example, a 10 s scan timeout gives 30 s.
    /// </summary>
    public static readonly TimeSpan DefaultDeviceConnectedAssumption = TimeSpan.FromSeconds(ContinuousScan.ScanTimeout.TotalSeconds * 3);
    /// <summary>
    /// Added to each timer delay so that by the time the timer fires the deadline has passed and
    /// the strict comparison in DetermineNewConnectedState yields false.
    /// </summary>
    public static readonly TimeSpan AdditionalTimerDelay = TimeSpan.FromMilliseconds(10);

    private readonly IBluetoothLowEnergyAvailabilityService _bleAvailability;
    private readonly IScheduler _scheduler;
    private readonly ILogger _logger;
    private readonly IDisposable _bleAvailabilityStateChangedSubscription;

    private TimeSpan _deviceConnectedAssumption = DefaultDeviceConnectedAssumption;
    private IDeviceProximityState _proximityState;
    private bool _isConnected;
    private bool _frozen;

    /// <summary>
    /// The one pending disconnection timer; it is cancelled before a new one is scheduled, so at
    /// most one is live.
    /// </summary>
    private ScheduleToken _currentSchedule;

    public bool IsConnected
    {
        get => _isConnected;
        private set => SetProperty(ref _isConnected, value);
    }

    public IDeviceProximityState ProximityState
    {
        get => _proximityState;
        // Any assignment, even of the same instance, re-evaluates, which is how
        // NotifyIsInProximity picks up a refreshed timestamp.
        set
        {
            Guard.NotNull(value, nameof(value));

            _proximityState = value;
            UpdateIsConnectedState();
        }
    }

    public TimeSpan DeviceConnectedAssumption
    {
        get => _deviceConnectedAssumption;
        set
        {
            // A zero or negative window would put the deadline at or before the last proximity
            // timestamp, so the device could never count as connected.
            if (value <= TimeSpan.Zero)
            {
                throw new ArgumentException($"You have to pass a positive, non-zero timespan to {nameof(DeviceConnectedAssumption)}", nameof(value));
            }

            _deviceConnectedAssumption = value;
            UpdateIsConnectedState();
        }
    }

    public event EventHandler<DeviceProximityStateEventArgs>? DeviceLost;

    public DeviceConnectivityTracker(
        IDeviceProximityState proximityState,
        IBluetoothLowEnergyAvailabilityService bleAvailability,
        IScheduler scheduler,
        ILogger logger)
    {
        Guard.NotNull(proximityState, nameof(proximityState));
        Guard.NotNull(bleAvailability, nameof(bleAvailability));
        Guard.NotNull(scheduler, nameof(scheduler));
        Guard.NotNull(logger, nameof(logger));

        _proximityState = proximityState;
        _bleAvailability = bleAvailability;
        _scheduler = scheduler;
        _logger = logger;

        // Weak subscription, so the availability service does not keep the tracker alive; the
        // token is disposed in Dispose.
        _bleAvailabilityStateChangedSubscription = _bleAvailability.WeakSubscribe(nameof(IBluetoothLowEnergyAvailabilityService.StateChanged), OnBleStateChanged);

        // Initial evaluation; IsConnected starts false, so a disconnected result raises no
        // DeviceLost here.
        UpdateIsConnectedState();
    }

    public void Freeze()
    {
        if (_frozen)
        {
            return;
        }

        _frozen = true;
        // While frozen no evaluation runs, so the pending timer is dropped and IsConnected keeps
        // its last value.
        _currentSchedule.Cancel();
    }

    public void Melt()
    {
        if (!_frozen)
        {
            return;
        }

        _frozen = false;
        // Re-evaluates from the current timestamp and availability; a passed deadline reports
        // disconnected, otherwise the timer is rescheduled.
        UpdateIsConnectedState();
    }

    public void NotifyIsInProximity(IDeviceProximityState state)
    {
        Guard.NotNull(state, nameof(state));

        // Only the tracked device counts; the state is reassigned so the setter re-evaluates with
        // its newer timestamp.
        if (state.Equals(_proximityState))
        {
            ProximityState = state;
        }
    }

    public void NotifyIsOutOfProximity(IDeviceProximityState state)
    {
        if (!state.Equals(_proximityState) || !IsConnected)
        {
            return;
        }

        _logger.LogDebug($"Device {state.DeviceId} has been reported as out of proximity");
        // Sets the flag directly, so unlike the timed path this raises no DeviceLost; the timer is
        // cancelled so it cannot fire later.
        IsConnected = false;
        StopScheduledDisconnection();
    }

    private void OnBleStateChanged(object? sender, EventArgs e)
    {
        UpdateIsConnectedState();
    }

    /// <summary>
    /// MinValue marks a device with no timestamp. Example: last seen at 12:00:00 with a 30 s window
    /// gives 12:00:30.
    /// </summary>
    private DateTimeOffset AssumedConnectedUntil =>
        _proximityState.LatestProximityTimestamp is { } latestProximity
            ? latestProximity + _deviceConnectedAssumption
            : DateTimeOffset.MinValue;

    private void UpdateIsConnectedState()
    {
        if (_frozen)
        {
            return;
        }

        var newConnectedState = DetermineNewConnectedState();

        HandleNewConnectedState(newConnectedState);
    }

    private bool DetermineNewConnectedState()
    {
        // Without usable BLE nothing can be seen, so the device is disconnected whatever its
        // timestamp.
        if (!_bleAvailability.IsAvailable || !_bleAvailability.IsEnabled)
        {
            return false;
        }

        var connectedUntil = AssumedConnectedUntil;

        if (connectedUntil == DateTimeOffset.MinValue)
        {
            _logger.LogTrace($"Device {_proximityState.DeviceId} has never connected and will stay in this state.");
            return false;
        }

        // Strict comparison: at exactly the deadline the device counts as disconnected.
        return connectedUntil > DateTimeReference.Now;
    }

    private void HandleNewConnectedState(bool newConnectedState)
    {
        // A connected device is rescheduled on every evaluation, since a newer timestamp moves the
        // deadline later.
        if (newConnectedState)
        {
            ScheduleDisconnection();
        }
        else
        {
            StopScheduledDisconnection();
        }

        if (IsConnected != newConnectedState)
        {
            ApplyNewConnectedState(newConnectedState);
        }
    }

    private void ApplyNewConnectedState(bool newConnectedState)
    {
        if (newConnectedState)
        {
            _logger.LogDebug($"Device {_proximityState.DeviceId} is connected");
        }
        else
        {
            _logger.LogDebug($"Device {_proximityState.DeviceId} is disconnected");
        }

        IsConnected = newConnectedState;

        // DeviceLost fires after IsConnected has changed, so handlers read the new value.
        if (!newConnectedState)
        {
            DeviceLost?.Invoke(this, new DeviceProximityStateEventArgs(ProximityState));
        }
    }

    private void ScheduleDisconnection()
    {
        var connectedUntil = AssumedConnectedUntil;
        // Continuing the example: at 12:00:10 the delay is 20 s, and the timer is set for 20.010
        // s.
        var delay = connectedUntil - DateTimeReference.Now;

        // Time may have passed since DetermineNewConnectedState ran; a deadline already past
        // schedules nothing.
        if (delay.Ticks < 0)
        {
            StopScheduledDisconnection();
            return;
        }

        var delayWithSafetyMargin = delay.Add(AdditionalTimerDelay);
        _logger.LogTrace(
            $"Device {_proximityState.DeviceId} will be assumed to be disconnected at {connectedUntil}. Scheduling timer for {delayWithSafetyMargin.TotalMilliseconds}ms");
        _currentSchedule.Cancel();
        _currentSchedule = _scheduler.Schedule(OnScheduledDisconnection, delayWithSafetyMargin);
    }

    private void OnScheduledDisconnection()
    {
        // The fired token is cancelled first, then the state is recomputed; if a newer timestamp
        // arrived meanwhile, a fresh timer is scheduled instead of disconnecting.
        StopScheduledDisconnection();
        UpdateIsConnectedState();
    }

    private void StopScheduledDisconnection()
    {
        _currentSchedule.Cancel();
    }

    public void Dispose()
    {
        _bleAvailabilityStateChangedSubscription.Dispose();
        StopScheduledDisconnection();
    }
}

public class DeviceConnectivityTrackerFactory : IConnectivityTrackerFactory
{
    private readonly IMvxIoCProvider _iocProvider;

    public DeviceConnectivityTrackerFactory(IMvxIoCProvider iocProvider)
    {
        Guard.NotNull(iocProvider, nameof(iocProvider));

        _iocProvider = iocProvider;
    }

    public IConnectivityTracker CreateTracker(IDeviceProximityState proximityState)
    {
        // The anonymous object's property name must match the constructor parameter
        // proximityState; the other constructor arguments are resolved from the container.
        return _iocProvider.IoCConstruct<DeviceConnectivityTracker>(new { proximityState });
    }
}
