/*
 * Wraps an existing device object and forwards every device, Bluetooth service and mock member to
 * it, so that a subclass can override only the members whose behaviour it wants to change. Calls,
 * property reads and writes, and event subscriptions all go straight through to the wrapped
 * instance. Handlers subscribed through the wrapper are stored on the wrapped device. The only
 * state the wrapper keeps itself is a lazily created random generator, a delayed-execution
 * configuration object, and a second disconnect event that lets a subclass report a disconnect on
 * its own. Disposing the wrapper disposes the wrapped device.
 */
namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    using System;
    using SAL.BlueConnect.API.Devices.BluetoothDevice;
    using SAL.BlueConnect.API.Devices.BlueControlEvent;
    using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
    using SAL.BlueConnect.API.Devices.Info;
    using SAL.BlueConnect.API.Devices.Info.DeviceData;
    using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
    using SAL.BlueConnect.API.Keys;
    using SAL.BlueConnect.API.Devices;
    using Torvitec.Core;
    using Core.Disposables;
    using UTIL.StateReportHandling;
    using SAL.BlueConnect.API;
    using System.Collections.Generic;

    /// <summary>
    /// The constraint asks T to be a class implementing the same three interfaces this type
    /// implements, so one BaseDelegateDevice can wrap another and overrides can be stacked. Almost
    /// every member is virtual; the few that are not always reach the wrapped device unchanged.
    /// </summary>
    public abstract class BaseDelegateDevice<T> : SafeDisposable, 
        IMockDevice, IDevice, IBluetoothService
        where T : class, IDevice, IBluetoothService, IMockDevice
    {
        /// <summary>
        /// The generator is not built until Rng is first read, so subclasses that never use
        /// randomness never create one; Lazy with its default constructor also makes that first
        /// creation thread-safe.
        /// </summary>
        private readonly Lazy<Random> _rng = new Lazy<Random>();

        /// <summary>
        /// Set once in the constructor and never replaced; the wrapper treats it as owned, since
        /// Dispose disposes it.
        /// </summary>
        private readonly T _device;

        /// <summary>
        /// Belongs to the wrapper itself and is not forwarded, so each wrapper instance starts with
        /// its own fresh DelayedExecution object.
        /// </summary>
        public Configuration.DelayedExecution Delayed { get; }
            = new Configuration.DelayedExecution();

        /// <summary>
        /// Shared by all of a subclass's overrides, so they draw from one sequence rather than
        /// creating generators per call.
        /// </summary>
        protected Random Rng => _rng.Value;
        
        protected BaseDelegateDevice(T device)
        {
            // Checked only here; every forwarding member below dereferences _device without a null
            // check of its own.
            Guard.NotNull(device, nameof(device));
            _device = device;
        }

        /// <summary>
        /// Disposal of the wrapped device happens only on the explicit Dispose path, not when
        /// disposing is false, so a finalizer path never touches the other managed object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _device.Dispose();
            }
        }

        /// <summary>
        /// The params array is handed on as the same array, so calling with no arguments forwards
        /// an empty array rather than null.
        /// </summary>
        public virtual void SendCommand(params DeviceCommand[] commands)
        {
            _device.SendCommand(commands);
        }

        /// <summary>
        /// Holds the same disconnect handlers that are added to the wrapped device, so a subclass
        /// can fire them without going through the wrapped device. It is also public, so handlers
        /// can be attached to it alone.
        /// </summary>
        public  event EventHandler OnDeviceDisconnectedProxy;
        
        /// <summary>
        /// Gives access to the wrapped instance directly, bypassing any overrides the subclass
        /// places on this wrapper.
        /// </summary>
        public T Device => _device;

        /// <summary>
        /// Invokes only the proxy copy of the handlers, with the wrapper as sender. The wrapped
        /// device's own event is not raised, and nothing happens when no handler is attached.
        /// </summary>
        public void RaiseDeviceDisconnected()
        {
            OnDeviceDisconnectedProxy?.Invoke(this, EventArgs.Empty);
        }

        #region IDevice
        public virtual Guid DeviceId => _device.DeviceId;

        public virtual Guid InternalId => _device.InternalId;

        public virtual bool IsConnected => _device.IsConnected;

        public virtual int SignalStrength => _device.SignalStrength;

        /// <summary>
        /// Returns the wrapper rather than the wrapped device's service, so callers that go through
        /// BluetoothService still reach the subclass's overrides.
        /// </summary>
        public virtual IBluetoothService BluetoothService => this;

        /// <summary>
        /// Like the other forwarded events below, nothing is stored in the wrapper: handlers go
        /// onto the wrapped device, and the wrapped device decides when they run and what arguments
        /// they get.
        /// </summary>
        public virtual event Action<DeviceConnectedParameter> OnDeviceConnected
        {
            add => _device.OnDeviceConnected += value;
            remove => _device.OnDeviceConnected -= value;
        }

        /// <summary>
        /// Each handler is registered twice, so it runs when the wrapped device raises its own
        /// disconnect and also when RaiseDeviceDisconnected is called.
        /// </summary>
        public virtual event EventHandler OnDeviceDisconnected
        {
            add
            {
                OnDeviceDisconnectedProxy += value;
                // Both registrations are needed; dropping this one would leave handlers deaf to
                // real disconnects from the wrapped device.
                _device.OnDeviceDisconnected += value;
            }
            remove
            {
                // Removes from both places so that unsubscribing leaves no copy behind; removing a
                // handler that was never added is a no-op on the proxy event.
                OnDeviceDisconnectedProxy -= value;
                _device.OnDeviceDisconnected -= value;
            }
        }

        public virtual event EventHandler<ErrorEventArgs> OnDeviceConnectionFailed
        {
            add => _device.OnDeviceConnectionFailed += value;
            remove => _device.OnDeviceConnectionFailed -= value;
        }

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

        /// <summary>
        /// Both callbacks may be null and are passed on unchanged, so any null handling is left to
        /// the wrapped device.
        /// </summary>
        public virtual void Connect(Action<IDevice, DeviceConnectedParameter> connectionSucceeded = null,
            Action<ErrorReport> errorOccured = null)
        {
            _device.Connect(connectionSucceeded, errorOccured);
        }

        public virtual void Disconnect(Action<ErrorReport> errorOccurred = null)
        {
            _device.Disconnect(errorOccurred);
        }
        #endregion
        #region IBluetothService

        /// <summary>
        /// The setter writes through, so assigning DeviceMode on the wrapper changes the wrapped
        /// device's state, not a local copy.
        /// </summary>
        public virtual ServiceMode DeviceMode
        {
            get => _device.DeviceMode;
            set => _device.DeviceMode = value;
        }

        /// <summary>
        /// Whatever list the wrapped property returns is handed out as is; no copy is made in this
        /// class.
        /// </summary>
        public virtual List<DeviceAction> GrantedActions => _device.GrantedActions;

        public virtual List<DeviceAction> GrantedChannels => _device.GrantedChannels;

        public virtual bool IsWeltario => _device.IsWeltario;

        public virtual bool IsNorm => _device.IsNorm;

        public virtual bool IsIndustry => _device.IsIndustry;

        public virtual Dictionary<DeviceAction, string> NameForChannel => _device.NameForChannel;

        public virtual ServiceState ServiceState
        {
            get => _device.ServiceState;
            set => _device.ServiceState = value;
        }

        public virtual EngineType Engine
        {
            get => _device.Engine;
            set => _device.Engine = value;
        }

        /// <summary>
        /// Error subscriptions live on the wrapped device, which is why errors raised through
        /// RaiseErrorEvent below reach handlers added here.
        /// </summary>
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

        /// <summary>
        /// A null selectedDeviceProperties is forwarded unchanged, and the wrapped device decides
        /// what a null selection means.
        /// </summary>
        public virtual void RefreshProperties(Action<IBluetoothService, DeviceProperties> callback = null,
            Action<DeviceCommand, ErrorReport> errorOccurred = null, List<byte> selectedDeviceProperties = null)
        {
            _device.RefreshProperties(callback, errorOccurred, selectedDeviceProperties);
        }

        public virtual void SetPropertiesForDevice(AuthenticationKey key, 
            SortedDictionary<byte, SortedSet<short>> properties, Action<DeviceCommand> onPropertiesSetSucceeded = null, 
            Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            _device.SetPropertiesForDevice(key, properties, onPropertiesSetSucceeded, errorOccured);
        }

        public virtual void GetBlockedUser(Action<IBluetoothService, BlockedUsers> callback = null, 
            Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            _device.GetBlockedUser(callback, errorOccured);
        }

        public virtual void SetDeviceTime(Action<IBluetoothService> setDeviceTimeExecuted = null,
            Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            _device.SetDeviceTime(setDeviceTimeExecuted, errorOccured);
        }

        /// <summary>
        /// Not virtual, unlike its neighbours, so a subclass cannot change how device time is read
        /// through this class.
        /// </summary>
        public void GetDeviceTime(Action<DateTime, short> OnDeviceTimeReceived,
            Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            _device.GetDeviceTime(OnDeviceTimeReceived, errorOccured);
        }

        public virtual void GetDeviceLogList(Action<IBluetoothService, DeviceLog> callback = null,
            Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            _device.GetDeviceLogList(callback, errorOccured);
        }

        public virtual void GetAdminUser(Action<IBluetoothService, List<string>> callback = null,
            Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            _device.GetAdminUser(callback, errorOccured);
        }

        /// <summary>
        /// Default parameter values are bound from the type the caller compiles against, so a call
        /// through this class without an argument passes SoftwareVersion.DEFAULT even if an
        /// override declares another default.
        /// </summary>
        public virtual void GetSoftwareVersion(SoftwareVersion softwareVersion = SoftwareVersion.DEFAULT, 
            Action<string> OnSoftwareVersionReceived = null,
            Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            _device.GetSoftwareVersion(softwareVersion, OnSoftwareVersionReceived, errorOccured);
        }

        public virtual void FactoryReset(Action<IBluetoothService> callback = null)
        {
            _device.FactoryReset(callback);
        }

        public virtual void ExecuteChannel(DeviceAction Channel, AuthenticationKey key,
            Action<IBluetoothService> channelExecuted = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            _device.ExecuteChannel(Channel, key, channelExecuted, errorOccured);
        }

        public virtual void ExecuteSequenceEvent(byte menuNumber, short menuValue,
            Action<IBluetoothService, SequenceEventState> sequenceEventState = null,
            Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.ExecuteSequenceEvent(menuNumber, menuValue, sequenceEventState, errorOccurred);
        }

        public virtual void StartInitialStartUp(Action<IBluetoothService, DeviceProperties> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.StartInitialStartUp(callback, errorOccurred);
        }

        /// <summary>
        /// Not virtual, so the continue step of the initial start-up always goes straight to the
        /// wrapped device, even if the subclass overrides the start and finish steps.
        /// </summary>
        public void ContinueInitialStartUp(Action<IBluetoothService, DeviceProperties, byte, short> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.ContinueInitialStartUp(callback, errorOccurred);
        }

        public virtual void FinishInitialStartUp(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.FinishInitialStartUp(callback, errorOccurred);
        }

        public virtual void GetServiceErrors(Action<IBluetoothService, List<IServiceErrorData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetServiceErrors(callback, errorOccurred);
        }

        public virtual void GetServiceDoorCyclesSinceReset(Action<IBluetoothService, List<IServiceFactoryReset>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetServiceDoorCyclesSinceReset(callback, errorOccurred);
        }

        public virtual void GetServiceDoorCyclesSinceMaintenance(Action<IBluetoothService, List<IServiceMaintenanceData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetServiceDoorCyclesSinceMaintenance(callback, errorOccurred);
        }

        public virtual void GetServiceData(Action<IBluetoothService, List<IServiceData>> callback = null,
            Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetServiceData(callback, errorOccurred);
        }
        
        public virtual void StartServiceMaintenance(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.StartServiceMaintenance(callback, errorOccurred);
        }

        /// <summary>
        /// Also not virtual; as with the start-up sequence, only the start and finish steps of
        /// maintenance can be overridden.
        /// </summary>
        public void ContinueServiceMaintenance(Action<IBluetoothService, byte, short> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.ContinueServiceMaintenance(callback, errorOccurred);
        }

        public virtual void FinishServiceMaintenance(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.FinishServiceMaintenance(callback, errorOccurred);
        }

        public virtual void GetDOPNumber(Action<IBluetoothService, string> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetDOPNumber(callback, errorOccurred);
        }

        public virtual void SetDOPNumber(string dopNumber, Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.SetDOPNumber(dopNumber, callback, errorOccurred);
        }

        public virtual void GetRootNames(Action<IBluetoothService, List<string>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetRootNames(callback, errorOccurred);
        }

        public virtual void GetMenuHistory(Action<IBluetoothService, List<IServicePropertyHistory>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetMenuHistory(callback, errorOccurred);
        }

        public virtual void ExecuteSignalButton(DisplayButton button, Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.ExecuteSignalButton(button, callback, errorOccurred);
        }

        /// <summary>
        /// Here the default is SoftwareVersion.CONTROL_UNIT, unlike GetSoftwareVersion above, so
        /// calls that leave it out ask about the control unit.
        /// </summary>
        public virtual void GetSerialNumber(Action<IBluetoothService, string> callback = null, SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetSerialNumber(callback, softwareVersion, errorOccurred);
        }

        public virtual void GetProductionDataDisplay(Action<IBluetoothService, ProductionData> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetProductionDataDisplay(callback, errorOccurred);
        }

        public virtual void GetProductionDataControlUnit(Action<IBluetoothService, ProductionData> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetProductionDataControlUnit(callback, errorOccurred);
        }

        public virtual void GetEENumberForControlUnit(Action<IBluetoothService, string> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetEENumberForControlUnit(callback, errorOccurred);
        }

        public virtual void GetDailyRides(Action<IBluetoothService, List<IDailyRides>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetDailyRides(callback, errorOccurred);
        }

        public virtual void GetSAPManufacturerNumber(Action<IBluetoothService, string> callback = null, SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            _device.GetSAPManufacturerNumber(callback, softwareVersion, errorOccurred);
        }

        /// <summary>
        /// Observers are registered on the wrapped device, so they see the wrapped device's
        /// notifications, and none come from the wrapper's overrides.
        /// </summary>
        public virtual void AddObserver(IBluetoothServiceObserver bluetoothServiceObserver)
        {
            _device.AddObserver(bluetoothServiceObserver);
        }

        public virtual void RemoveObserver(IBluetoothServiceObserver bluetoothServiceObserver)
        {
            _device.RemoveObserver(bluetoothServiceObserver);
        }
        
        /// <summary>
        /// Forwarded rather than raised locally, so handlers added through OnErrorOccured, which
        /// live on the wrapped device, receive the error.
        /// </summary>
        public virtual void RaiseErrorEvent(DeviceCommand deviceCommand, ErrorReport error)
        {
            _device.RaiseErrorEvent(deviceCommand, error);
        }
        
        #endregion
        #region BluetoothService

        /// <summary>
        /// Writes through to the wrapped device, so changing Behaviour on the wrapper alters how
        /// the wrapped device answers callbacks.
        /// </summary>
        public virtual Configuration.CallbackBehaviour Behaviour
        {
            get => _device.Behaviour;
            set => _device.Behaviour = value;
        }

        /// <summary>
        /// Not virtual; reads and writes always go to the wrapped device.
        /// </summary>
        public bool IsTeached
        {
            get => _device.IsTeached;
            set => _device.IsTeached = value;
        }
        
        /// <summary>
        /// Read-only and not virtual, so the product reported is always that of the wrapped device.
        /// </summary>
        public Product Product => _device.Product;

        #endregion
    }
}
