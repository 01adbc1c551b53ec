/*
 * Serves as the base for mock device decorators. It wraps another IMockDevice and forwards every
 * property, method and event to it, so a subclass overrides only the virtual members whose
 * behaviour it changes. The wrapped value is itself an IMockDevice, so decorations can be stacked,
 * with each call passing inward layer by layer to the innermost device. Setters and event
 * subscriptions are forwarded too, so state such as Behaviour or DeviceMode lives in the wrapped
 * device. The decoration owns that device and disposes it, and it adds a proxy event for raising a
 * disconnect on demand.
 */
using System;
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Configuration;
using Torvitec.App.Core.Disposables;
using Torvitec.Core;
using UTIL.StateReportHandling;
using SAL.BlueConnect.API;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BlueControlEvent;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info;
using SAL.BlueConnect.API.Devices.Info.DeviceData;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using SAL.BlueConnect.API.Keys;
using ErrorReport = UTIL.StateReportHandling.ErrorReport;
using ErrorEventArgs = UTIL.StateReportHandling.ErrorEventArgs;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceDecorators;

public abstract class MockDecoration : SafeDisposable, IMockDevice
{
  /// <summary>
  /// The decorated device. Every forwarding member reads it, and it may itself be another
  /// MockDecoration, forming a chain.
  /// </summary>
  private readonly IMockDevice _device;

  /// <summary>
  /// Lazy&lt;Random&gt; made with its parameterless constructor creates a default-seeded Random
  /// only on the first read of Rng, so a decoration that never uses randomness never allocates one.
  /// Lazy's default thread-safe mode ensures concurrent first reads still share one instance. Each
  /// decoration has its own Random.
  /// </summary>
  private readonly Lazy<Random> _rng = new();

  protected Random Rng => _rng.Value;
  /// <summary>
  /// Kept apart from the wrapped device's disconnect event and raised only by
  /// RaiseDeviceDisconnected. Handlers added through OnDeviceDisconnected are placed on both, so
  /// they fire for either source.
  /// </summary>
  public event EventHandler? OnDeviceDisconnectedProxy;

  /// <summary>
  /// Each decoration creates its own DelayedExecution with the object; it is not taken from or
  /// shared with the wrapped device.
  /// </summary>
  public DelayedExecution Delayed { get; } = new();

  /// <summary>
  /// Returns the inner device itself, not this decoration, so a caller using Device bypasses every
  /// override of this layer; BluetoothService behaves the other way.
  /// </summary>
  public IDevice Device => _device;

  protected MockDecoration(IMockDevice device)
  {
    // Checked before storing because every forwarding member dereferences _device with no further
    // check.
    Guard.NotNull(device, nameof(device));

    _device = device;
  }

  protected override void Dispose(bool disposing)
  {
    // Ownership runs inward: disposing the outermost decoration disposes the whole chain. On the
    // finalizer path (disposing false), the inner device is not touched, per the usual dispose
    // pattern.
    if (disposing)
    {
      _device.Dispose();
    }
  }

  // ReSharper disable once VirtualMemberNeverOverridden.Global
  public virtual void SendCommand(params DeviceCommand[] commands)
  {
    // The params array is passed on unchanged, so the inner device sees the same commands in the
    // same order. A call with no arguments forwards an empty array.
    _device.SendCommand(commands);
  }

  /// <summary>
  /// Not virtual, so subclasses cannot change it. The sender is this decoration, not the inner
  /// device. Only proxy subscribers hear it, and the null-conditional call makes it a no-op when
  /// nobody has subscribed.
  /// </summary>
  public void RaiseDeviceDisconnected()
  {
    OnDeviceDisconnectedProxy?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>
  /// Identity and status values are read from the inner device on every access. A subclass
  /// overrides one to report a different value, as NoInternalIdDecoration does for InternalId.
  /// </summary>
  public virtual Guid DeviceId => _device.DeviceId;

  public virtual Guid InternalId => _device.InternalId;

  public virtual bool IsConnected => _device.IsConnected;

  public virtual int SignalStrength => _device.SignalStrength;

  /// <summary>
  /// Returns this decoration rather than the inner device, so code that reaches the service through
  /// this property still passes through this layer's overrides.
  /// </summary>
  public virtual IBluetoothService BluetoothService => this;

  public virtual event Action<DeviceConnectedParameter> OnDeviceConnected
  {
    // The handler is attached to the inner device, so it receives whatever sender and arguments
    // the inner device supplies. This layer never raises the event itself.
    add => _device.OnDeviceConnected += value;
    remove => _device.OnDeviceConnected -= value;
  }

  public virtual event EventHandler OnDeviceDisconnected
  {
    add
    {
      // Each handler is registered twice: once on the proxy and once on the inner device. It
      // therefore runs when the inner device disconnects and when RaiseDeviceDisconnected is
      // called here.
      OnDeviceDisconnectedProxy += value;
      _device.OnDeviceDisconnected += value;
    }
    remove
    {
      // Removal mirrors the double registration; dropping only one side would leave the handler
      // firing from the other. Delegate removal takes out the last matching entry, so a handler
      // added twice needs two removals.
      OnDeviceDisconnectedProxy -= value;
      _device.OnDeviceDisconnected -= value;
    }
  }

  // ReSharper disable once EventNeverSubscribedTo.Global
  // ReSharper disable once VirtualMemberHidesSideEffectFreeLocalProperty
  public virtual event EventHandler<ErrorEventArgs> OnDeviceConnectionFailed
  {
    // This event and the ones below forward subscriptions straight to the inner device without a
    // proxy. A decoration cannot raise them unless a subclass overrides the accessors.
    add => _device.OnDeviceConnectionFailed += value;
    remove => _device.OnDeviceConnectionFailed -= value;
  }

  // ReSharper disable once VirtualMemberHidesSideEffectFreeLocalProperty
  public virtual event EventHandler OnBroadCastChanged
  {
    add => _device.OnBroadCastChanged += value;
    remove => _device.OnBroadCastChanged -= value;
  }

  public virtual event EventHandler OnBluetoothServiceChanged
  {
    add => _device.OnBluetoothServiceChanged += value;
    remove => _device.OnBluetoothServiceChanged -= value;
  }

  public virtual event EventHandler<int> OnSignalStrengthChanged
  {
    add => _device.OnSignalStrengthChanged += value;
    remove => _device.OnSignalStrengthChanged -= value;
  }

  public virtual event EventHandler OnDeviceIdChanged
  {
    add => _device.OnDeviceIdChanged += value;
    remove => _device.OnDeviceIdChanged -= value;
  }

  public virtual void Connect(Action<IDevice, DeviceConnectedParameter>? connectionSucceeded = null,
                              Action<ErrorReport>?                       errorOccured = null)
  {
    _device.Connect(connectionSucceeded, errorOccured);
  }

  public virtual void Disconnect(Action<ErrorReport>? errorOccurred = null)
  {
    _device.Disconnect(errorOccurred);
  }

  public virtual ServiceMode DeviceMode
  {
    get => _device.DeviceMode;
    // Writes land on the inner device, so setting DeviceMode through any layer changes the value
    // every layer of the chain reports.
    set => _device.DeviceMode = value;
  }

  // ReSharper disable once VirtualMemberHidesSideEffectFreeLocalProperty
  public virtual List<DeviceAction> GrantedActions => _device.GrantedActions;

  // ReSharper disable once VirtualMemberHidesSideEffectFreeLocalProperty
  public virtual List<DeviceAction> GrantedChannels => _device.GrantedChannels;

  // ReSharper disable once VirtualMemberHidesSideEffectFreeLocalProperty
  [Obsolete("This property is obsolete. Use Product instead.")]
  public virtual bool IsWeltario => _device.IsWeltario;

  // ReSharper disable once VirtualMemberHidesSideEffectFreeLocalProperty
  [Obsolete("This property is obsolete. Use Product instead.")]
  public virtual bool IsNorm => _device.IsNorm;

  // ReSharper disable once VirtualMemberHidesSideEffectFreeLocalProperty
  [Obsolete("This property is obsolete. Use Product instead.")]
  public virtual bool IsIndustry => _device.IsIndustry;

  public virtual Product Product => _device.Product;

  // ReSharper disable once VirtualMemberHidesSideEffectFreeLocalProperty
  public virtual Dictionary<DeviceAction, string> NameForChannel => _device.NameForChannel;

  public virtual ServiceState ServiceState
  {
    get => _device.ServiceState;
    // Like DeviceMode, this value is stored only in the inner device.
    set => _device.ServiceState = value;
  }

  public virtual EngineType Engine
  {
    // Stored in the inner device as well, so an override that changes only the getter would not
    // affect what the inner device keeps.
    get => _device.Engine;
    set => _device.Engine = value;
  }

  public virtual event Action<IBluetoothService, DeviceCommand, ErrorReport> OnErrorOccured
  {
    add => _device.OnErrorOccured += value;
    remove => _device.OnErrorOccured -= value;
  }

  public virtual event EventHandler<IBlueControlDeviceError> OnBlueControlDeviceErrorEvent
  {
    add => _device.OnBlueControlDeviceErrorEvent += value;
    remove => _device.OnBlueControlDeviceErrorEvent -= value;
  }

  public virtual event EventHandler<IBlueControlDriveDirection> OnBlueControlDeviceDirectionEvent
  {
    add => _device.OnBlueControlDeviceDirectionEvent += value;
    remove => _device.OnBlueControlDeviceDirectionEvent -= value;
  }

  public virtual event EventHandler<IBlueControlSystemInfo> OnBlueControlSystemInfoEvent
  {
    add => _device.OnBlueControlSystemInfoEvent += value;
    remove => _device.OnBlueControlSystemInfoEvent -= value;
  }

  public virtual event EventHandler<SequenceEventState> OnBlueControlSequenceEventStateChanged
  {
    add => _device.OnBlueControlSequenceEventStateChanged += value;
    remove => _device.OnBlueControlSequenceEventStateChanged -= value;
  }

  public virtual void RefreshProperties(Action<IBluetoothService, DeviceProperties>? callback = null,
                                        Action<DeviceCommand, ErrorReport>?          errorOccurred = null,
                                        List<byte>?                                  selectedDeviceProperties = null)
  {
    // Optional arguments reach the inner device already resolved. A caller that omits them passes
    // this layer's defaults, and null for selectedDeviceProperties is forwarded as null.
    _device.RefreshProperties(callback, errorOccurred, selectedDeviceProperties);
  }

  public virtual void SetPropertiesForDevice(AuthenticationKey                   key,
                                             SortedDictionary<byte, SortedSet<short>> properties,
                                             Action<DeviceCommand>?              onPropertiesSetSucceeded = null,
                                             Action<DeviceCommand, ErrorReport>? errorOccured             = null)
  {
    _device.SetPropertiesForDevice(key, properties, onPropertiesSetSucceeded, errorOccured);
  }

  public virtual void GetBlockedUser(Action<IBluetoothService, BlockedUsers>?    callback = null,
                                     Action<DeviceCommand, ErrorReport>? errorOccured = null)
  {
    _device.GetBlockedUser(callback, errorOccured);
  }

  public virtual void SetDeviceTime(Action<IBluetoothService>?             setDeviceTimeExecuted = null,
                                    Action<DeviceCommand, ErrorReport>? errorOccured          = null)
  {
    _device.SetDeviceTime(setDeviceTimeExecuted, errorOccured);
  }

  /// <summary>
  /// Not virtual, unlike its neighbours, so subclasses cannot intercept device-time reads; they
  /// always reach the inner device.
  /// </summary>
  public void GetDeviceTime(Action<DateTime, short>             onDeviceTimeReceived,
                            Action<DeviceCommand, ErrorReport>? errorOccured = null)
  {
    _device.GetDeviceTime(onDeviceTimeReceived, errorOccured);
  }

  public virtual void GetDeviceLogList(Action<IBluetoothService, DeviceLog>? callback = null,
                                       Action<DeviceCommand, ErrorReport>? errorOccured = null)
  {
    _device.GetDeviceLogList(callback, errorOccured);
  }


  public virtual void GetAdminUser(Action<IBluetoothService, List<string>>? callback = null,
                                   Action<DeviceCommand, ErrorReport>?      errorOccured = null)
  {
    _device.GetAdminUser(callback, errorOccured);
  }

  /// <summary>
  /// When a caller omits the version, this layer's default DISPLAY is what gets forwarded.
  /// </summary>
  public virtual void GetSoftwareVersion(SoftwareVersion softwareVersion = SoftwareVersion.DISPLAY,
                                         Action<string>? onSoftwareVersionReceived = null,
                                         Action<DeviceCommand, ErrorReport>? errorOccured = null)
  {
    _device.GetSoftwareVersion(softwareVersion, onSoftwareVersionReceived, errorOccured);
  }

  public virtual void FactoryReset(Action<IBluetoothService>? callback = null)
  {
    _device.FactoryReset(callback);
  }

  public virtual void ExecuteChannel(DeviceAction                        channel,
                                     AuthenticationKey                   key,
                                     Action<IBluetoothService>?          channelExecuted = null,
                                     Action<DeviceCommand, ErrorReport>? errorOccured    = null)
  {
    _device.ExecuteChannel(channel, key, channelExecuted, errorOccured);
  }

  public virtual void ExecuteSequenceEvent(byte menuNumber,
                                           short menuValue,
                                           Action<IBluetoothService, SequenceEventState>? sequenceEventState = null,
                                           Action<DeviceCommand,     ErrorReport          >? errorOccurred     = null)
  {
    _device.ExecuteSequenceEvent(menuNumber, menuValue, sequenceEventState, errorOccurred);
  }

  public virtual void StartInitialStartUp(Action<IBluetoothService, DeviceProperties>? callback = null,
                                          Action<DeviceCommand, ErrorReport>? errorOccurred = null)
  {
    _device.StartInitialStartUp(callback, errorOccurred);
  }

  /// <summary>
  /// Not virtual: the middle step of initial start-up always goes straight to the inner device,
  /// while the start and finish steps can be overridden.
  /// </summary>
  public void ContinueInitialStartUp(Action<IBluetoothService, DeviceProperties, byte, short>? callback = null,
                                     Action<DeviceCommand, ErrorReport>?      errorOccurred = null)
  {
    _device.ContinueInitialStartUp(callback, errorOccurred);
  }

  public virtual void FinishInitialStartUp(Action<IBluetoothService>?  callback = null,
                                           Action<DeviceCommand, ErrorReport>? errorOccurred = null)
  {
    _device.FinishInitialStartUp(callback, errorOccurred);
  }

  public virtual void GetServiceErrors(Action<IBluetoothService, List<IServiceErrorData>>? callback = null,
                                       Action<DeviceCommand, ErrorReport>?        errorOccurred = null)
  {
    _device.GetServiceErrors(callback, errorOccurred);
  }

  public virtual void GetServiceDoorCyclesSinceReset(
    Action<IBluetoothService, List<IServiceFactoryReset>>? callback      = null,
    Action<DeviceCommand, ErrorReport>?             errorOccurred = null)
  {
    _device.GetServiceDoorCyclesSinceReset(callback, errorOccurred);
  }

  public virtual void GetServiceDoorCyclesSinceMaintenance(
    Action<IBluetoothService, List<IServiceMaintenanceData>>? callback      = null,
    Action<DeviceCommand, ErrorReport>?                errorOccurred = null)
  {
    _device.GetServiceDoorCyclesSinceMaintenance(callback, errorOccurred);
  }

  public virtual void GetServiceData(Action<IBluetoothService, List<IServiceData>>? callback = null,
                                     Action<DeviceCommand, ErrorReport>?    errorOccurred = null)
  {
    _device.GetServiceData(callback, errorOccurred);
  }

  public virtual void StartServiceMaintenance(Action<IBluetoothService>?  callback = null,
                                              Action<DeviceCommand, ErrorReport>? errorOccurred = null)
  {
    _device.StartServiceMaintenance(callback, errorOccurred);
  }

  /// <summary>
  /// Not virtual, like ContinueInitialStartUp, so only the start and finish steps of service
  /// maintenance can be replaced by a subclass.
  /// </summary>
  public void ContinueServiceMaintenance(Action<IBluetoothService, byte, short>? callback = null,
                                         Action<DeviceCommand, ErrorReport>?     errorOccurred = null)
  {
    _device.ContinueServiceMaintenance(callback, errorOccurred);
  }

  public virtual void FinishServiceMaintenance(Action<IBluetoothService>?  callback = null,
                                               Action<DeviceCommand, ErrorReport>? errorOccurred = null)
  {
    _device.FinishServiceMaintenance(callback, errorOccurred);
  }

  public virtual void GetDOPNumber(Action<IBluetoothService, string>? callback = null,
                                   Action<DeviceCommand, ErrorReport>? errorOccurred = null)
  {
    _device.GetDOPNumber(callback, errorOccurred);
  }

  public virtual void SetDOPNumber(string                              dopNumber,
                                   Action<IBluetoothService>?          callback      = null,
                                   Action<DeviceCommand, ErrorReport>? errorOccurred = null)
  {
    _device.SetDOPNumber(dopNumber, callback, errorOccurred);
  }

  public virtual void GetRootNames(Action<IBluetoothService, List<string>>? callback = null,
                                   Action<DeviceCommand, ErrorReport>?      errorOccurred = null)
  {
    _device.GetRootNames(callback, errorOccurred);
  }

  public virtual void GetMenuHistory(Action<IBluetoothService, List<IServicePropertyHistory>>? callback = null,
                                     Action<DeviceCommand, ErrorReport>?                errorOccurred = null)
  {
    _device.GetMenuHistory(callback, errorOccurred);
  }

  public virtual void ExecuteSignalButton(DisplayButton                       button,
                                          Action<IBluetoothService>?          callback      = null,
                                          Action<DeviceCommand, ErrorReport>? errorOccurred = null)
  {
    _device.ExecuteSignalButton(button, callback, errorOccurred);
  }

  /// <summary>
  /// Defaults to CONTROL_UNIT, unlike GetSoftwareVersion's DISPLAY. The value is passed on
  /// explicitly, so the inner device's own default never applies.
  /// </summary>
  public virtual void GetSerialNumber(Action<IBluetoothService, string>?  callback = null,
                                      SoftwareVersion                     softwareVersion = SoftwareVersion.CONTROL_UNIT,
                                      Action<DeviceCommand, ErrorReport>? errorOccurred   = null)
  {
    _device.GetSerialNumber(callback, softwareVersion, errorOccurred);
  }

  public virtual void GetProductionDataDisplay(Action<IBluetoothService, ProductionData>? callback = null,
                                               Action<DeviceCommand, ErrorReport>? errorOccurred = null)
  {
    _device.GetProductionDataDisplay(callback, errorOccurred);
  }

  public virtual void GetProductionDataControlUnit(Action<IBluetoothService, ProductionData>? callback = null,
                                                   Action<DeviceCommand,     ErrorReport>?     errorOccurred = null)
  {
    _device.GetProductionDataControlUnit(callback, errorOccurred);
  }

  public virtual void
    GetEENumberForControlUnit(Action<IBluetoothService, string>? callback      = null,
                              Action<DeviceCommand, ErrorReport>?     errorOccurred = null)
  {
    _device.GetEENumberForControlUnit(callback, errorOccurred);
  }

  public virtual void GetDailyRides(Action<IBluetoothService, List<IDailyRides>>? callback = null,
                                    Action<DeviceCommand, ErrorReport>?     errorOccurred = null)
  {
    _device.GetDailyRides(callback, errorOccurred);
  }

  public virtual void GetSAPManufacturerNumber(Action<IBluetoothService, string>?  callback       = null,
                                               SoftwareVersion                     softwareVersion = SoftwareVersion.CONTROL_UNIT,
                                               Action<DeviceCommand, ErrorReport>? errorOccurred   = null)
  {
    _device.GetSAPManufacturerNumber(callback, softwareVersion, errorOccurred);
  }

  public virtual void AddObserver(IBluetoothServiceObserver bluetoothServiceObserver)
  {
    // Observers are registered with the inner device, so any notifications they receive come from
    // there, not from this layer.
    _device.AddObserver(bluetoothServiceObserver);
  }

  public virtual void RemoveObserver(IBluetoothServiceObserver bluetoothServiceObserver)
  {
    _device.RemoveObserver(bluetoothServiceObserver);
  }

  public virtual void RaiseErrorEvent(DeviceCommand deviceCommand, ErrorReport error)
  {
    // The error goes to the inner device, where the OnErrorOccured subscriptions made through this
    // layer are attached.
    _device.RaiseErrorEvent(deviceCommand, error);
  }

  /// <summary>
  /// Stored in the inner device. A decoration that sets it in its constructor, as
  /// NoInternalIdDecoration does, changes the callback behaviour of the device it wraps.
  /// </summary>
  public virtual CallbackBehaviour Behaviour { get => _device.Behaviour; set => _device.Behaviour = value; }
  /// <summary>
  /// Not virtual, so every layer of a chain reads and writes the same flag on the innermost device.
  /// </summary>
  public          bool             IsTeached { get => _device.IsTeached; set => _device.IsTeached = value; }
}
