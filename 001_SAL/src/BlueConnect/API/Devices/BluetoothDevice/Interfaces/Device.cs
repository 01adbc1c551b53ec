/*
 * Defines a callback-driven service contract for a Bluetooth-connected drive, plus an observer
 * interface whose SendCommand takes one or more DeviceCommand values. Each operation returns void
 * and delivers its result through an optional success callback, and reports failures through an
 * optional Action<DeviceCommand, ErrorReport>. Because almost every callback defaults to null, a
 * caller that passes none receives no result. OnErrorOccured carries the same command and report
 * pair, with the service attached.
 */
using SAL.BlueConnect.API.Devices.BlueControlEvent;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Config;
using SAL.BlueConnect.API.Devices.Info;
using SAL.BlueConnect.API.Devices.Info.DeviceData;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using SAL.BlueConnect.API.Keys;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces
{
    public interface IBluetoothService : IDisposable
    {
        /// <summary>
        /// Settable; ServiceMode numbering starts at NONE = 1, so a value left at
        /// default(ServiceMode) is 0 and matches no named mode.
        /// </summary>
        ServiceMode DeviceMode { get; set; }
        /// <summary>
        /// This list and GrantedChannels are both typed as DeviceAction lists, and nothing in the
        /// type separates channel values such as CHANNEL_1 from command values, so only the element
        /// values tell them apart.
        /// </summary>
        List<DeviceAction> GrantedActions { get; }

        List<DeviceAction> GrantedChannels { get;}

        /// <summary>
        /// The Obsolete attribute has no error flag, so callers still compile and only get a
        /// warning; the attribute message points them to the product value instead.
        /// </summary>
        [Obsolete("This property is obsolete. Use GetProduct instead.")]
        bool IsWeltario { get; }

        /// <summary>
        /// This property returns whether it is the norm product or not
        /// </summary>
        [Obsolete("This property is obsolete. Use GetProduct instead.")]
        bool IsNorm { get; }

        /// <summary>
        /// This property returns whether it is the industry product or not
        /// </summary>
        [Obsolete("This property is obsolete. Use GetProduct instead.")]
        bool IsIndustry { get; }

        Product Product { get; }

        /// <summary>
        /// Maps a channel action to its name; indexing a channel that is missing from the
        /// dictionary throws KeyNotFoundException, so TryGetValue is the lookup that tolerates
        /// absent channels.
        /// </summary>
        Dictionary<DeviceAction, string> NameForChannel { get; }

        ServiceState ServiceState { get; set; }
        EngineType Engine { get; set; }

        /// <summary>
        /// Carries the service, the DeviceCommand that failed and its ErrorReport; RaiseErrorEvent
        /// takes the same command and report pair.
        /// </summary>
        event Action<IBluetoothService, DeviceCommand, ErrorReport> OnErrorOccured;

        event EventHandler<IBlueControlDeviceError> OnBlueControlDeviceErrorEvent;

        event EventHandler<IBlueControlDriveDirection> OnBlueControlDeviceDirectionEvent;

        event EventHandler<IBlueControlSystemInfo> OnBlueControlSystemInfoEvent;

        event EventHandler<SequenceEventState> OnBlueControlSequenceEventStateChanged;
        
        void RefreshProperties(Action<IBluetoothService, DeviceProperties> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null, List<byte> selectedDeviceProperties = null);

        /// <summary>
        /// Requires an AuthenticationKey; properties maps a byte key to a SortedSet of short
        /// values, so the values are held in ascending order and a value repeated under the same
        /// key is stored only once.
        /// </summary>
        void SetPropertiesForDevice(AuthenticationKey key, SortedDictionary<byte, SortedSet<short>> properties, Action<DeviceCommand> onPropertiesSetSucceeded = null, Action<DeviceCommand, ErrorReport> errorOccured = null);

        void GetBlockedUser(Action<IBluetoothService, BlockedUsers> callback = null, Action<DeviceCommand, ErrorReport> errorOccured = null);

        void SetDeviceTime(Action<IBluetoothService> setDeviceTimeExecuted = null, Action<DeviceCommand, ErrorReport> errorOccured = null);

        /// <summary>
        /// Unlike the other getters, the success callback has no default value, so callers must
        /// supply one; it receives a DateTime and a short.
        /// </summary>
        void GetDeviceTime(Action<DateTime, short> OnDeviceTimeReceived, Action<DeviceCommand, ErrorReport> errorOccured = null);

        void GetDeviceLogList(Action<IBluetoothService, DeviceLog> callback = null, Action<DeviceCommand, ErrorReport> errorOccured = null);

        void GetAdminUser(Action<IBluetoothService, List<string>> callback = null, Action<DeviceCommand, ErrorReport> errorOccured = null);

        void GetSoftwareVersion(SoftwareVersion softwareVersion = SoftwareVersion.DEFAULT, Action<string> OnSoftwareVersionReceived = null, Action<DeviceCommand, ErrorReport> errorOccured = null);

        /// <summary>
        /// Takes only a success callback and has no per-call error callback, unlike the other
        /// operations.
        /// </summary>
        void FactoryReset(Action<IBluetoothService> callback = null);

        void ExecuteChannel(DeviceAction Channel, AuthenticationKey key, Action<IBluetoothService> channelExecuted = null, Action<DeviceCommand, ErrorReport> errorOccured = null);

        /// <summary>
        /// menuNumber and menuValue form a byte/short pair, the same shape that the
        /// ContinueInitialStartUp and ContinueServiceMaintenance callbacks deliver.
        /// </summary>
        void ExecuteSequenceEvent(byte menuNumber, short menuValue, Action<IBluetoothService, SequenceEventState> sequenceEventState = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        
        /// <summary>
        /// Initial start-up is split into Start, Continue and Finish calls, each with its own
        /// callbacks; only the Start and Continue callbacks receive DeviceProperties.
        /// </summary>
        void StartInitialStartUp(Action<IBluetoothService, DeviceProperties> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void ContinueInitialStartUp(Action<IBluetoothService, DeviceProperties, byte, short> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void FinishInitialStartUp(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);

        void GetServiceErrors(Action<IBluetoothService, List<IServiceErrorData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void GetServiceDoorCyclesSinceReset(Action<IBluetoothService, List<IServiceFactoryReset>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void GetServiceDoorCyclesSinceMaintenance(Action<IBluetoothService, List<IServiceMaintenanceData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void GetServiceData(Action<IBluetoothService, List<IServiceData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);

        /// <summary>
        /// Service maintenance uses the same Start, Continue and Finish split, but none of its
        /// callbacks carries DeviceProperties.
        /// </summary>
        void StartServiceMaintenance(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void ContinueServiceMaintenance(Action<IBluetoothService, byte, short> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void FinishServiceMaintenance(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);

        void GetDOPNumber(Action<IBluetoothService, string> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void SetDOPNumber(string dopNumber, Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void GetRootNames(Action<IBluetoothService, List<string>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void GetMenuHistory(Action<IBluetoothService, List<IServicePropertyHistory>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void ExecuteSignalButton(DisplayButton button, Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        /// <summary>
        /// softwareVersion sits between the success and error callbacks and defaults to
        /// CONTROL_UNIT, so an error callback passed by position must come third;
        /// GetSAPManufacturerNumber has the same layout.
        /// </summary>
        void GetSerialNumber(Action<IBluetoothService, string> callback = null, SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void GetProductionDataDisplay(Action<IBluetoothService, ProductionData> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void GetProductionDataControlUnit(Action<IBluetoothService, ProductionData> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void GetEENumberForControlUnit(Action<IBluetoothService, string> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void GetDailyRides(Action<IBluetoothService,List<IDailyRides>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null);
        void GetSAPManufacturerNumber(Action<IBluetoothService, string> callback = null, SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT, Action<DeviceCommand, ErrorReport> errorOccurred = null);

        /// <summary>
        /// Registers an observer whose SendCommand accepts DeviceCommand values; RemoveObserver
        /// takes the same instance back.
        /// </summary>
        void AddObserver(IBluetoothServiceObserver bluetoothServiceObserver);

        void RemoveObserver(IBluetoothServiceObserver bluetoothServiceObserver);

        void RaiseErrorEvent(DeviceCommand deviceCommand, ErrorReport error);
    }
    
    /// <summary>
    /// IDevice extends this interface, so every device object can be passed to AddObserver.
    /// </summary>
    public interface IBluetoothServiceObserver
    {
        void SendCommand(params DeviceCommand[] commands);
    }   
}
