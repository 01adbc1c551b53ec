/*
 * Turns high-level device requests, such as the software version, property reads and writes,
 * service errors, service data and production data, into DeviceCommand objects and hands them to
 * every registered observer through SendCommandsForObserver. The commands carry no result values
 * themselves. One-shot OnComplete handlers read the answer from the shared IOCache once the
 * command finishes, so the property, service-error and service-data requests clear their cache
 * collection before sending. Subclasses supply the DeviceAction for each request through abstract
 * properties and override the many empty virtual operations. Product, channel and label properties
 * work out the device kind from the serial number held in ServiceState, which each constructor
 * builds from advertisement bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAL.BlueConnect.API.Devices.BlueControlEvent;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info;
using SAL.BlueConnect.API.Devices.Info.DeviceData;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.ServiceError;
using SAL.BlueConnect.API.Keys;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.IO.Router;
using UTIL.Bluetooth;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.API.Devices
{
    /// <summary>
    /// Observers must be registered with AddObserver before any request is made.
    /// SendCommandsForObserver only walks the observer list, so with no observers a command goes
    /// nowhere and none of its callbacks fire.
    /// </summary>
    public abstract class BaseBluetoothService : IBluetoothService, IDisposable
    {
        #region private

        /// <summary>
        /// Set only by the serial-number constructor. The obsolete Is* properties fall back to it
        /// when ServiceState is null.
        /// </summary>
        private readonly SerialNumber _serialNumber;
        /// <summary>
        /// Abstract, so every concrete service has to implement it, along with the action
        /// properties at the end of the class.
        /// </summary>
        protected abstract List<DeviceAction> GetPossibleActionsForDevice();

        /// <summary>
        /// This constructor sets neither Cache nor RemoteDevice. The requests that read or clear
        /// Cache therefore rely on a service built through one of the other two constructors.
        /// </summary>
        internal BaseBluetoothService(SerialNumber serialNumber)
        {
            BluetoothServiceObserver = new List<IBluetoothServiceObserver>();
            Engine = EngineType.Default;
            DeviceMode = ServiceMode.NONE;
            // The advertisement is built from the parameter, not the field, so assigning
            // _serialNumber afterwards does not affect it.
            ServiceState = new ServiceState(CreateAdvertisementFromSerialNo(serialNumber), DataType.BLE_ADVERTISEMENT);
            _serialNumber = serialNumber;
        }

        #endregion private

        #region Properties

        /// <summary>
        /// The results store shared with the command layer. Completion handlers in this class read
        /// their answers from it, so it must be filled before OnComplete fires.
        /// </summary>
        internal IOCache Cache { get; private set; }

        internal PAL.RemoteDevices.RemoteDevice RemoteDevice { get; private set; }

        public virtual EngineType Engine { get; set; }

        public ServiceMode DeviceMode { get; set; }

        /// <summary>
        /// When ServiceState exists, the nullable comparison yields false if Data is null. The
        /// fallback to _serialNumber is used only when ServiceState itself is null.
        /// </summary>
        [Obsolete("This property is obsolete. Use Product instead.")]
        public bool IsWeltario => ServiceState != null ? (ServiceState?.Data?.SerialNumber.ProductClass) == 1 : _serialNumber.ProductClass > 0 && _serialNumber.ProductClass == 1;

        [Obsolete("This property is obsolete. Use Product instead.")]
        public bool IsNorm => ServiceState != null ? (ServiceState?.Data?.SerialNumber.ProductClass) == 2 : _serialNumber.ProductClass > 0 && _serialNumber.ProductClass == 2;

        [Obsolete("This property is obsolete. Use Product instead.")]
        public bool IsIndustry => ServiceState != null ? (ServiceState?.Data?.SerialNumber.ProductClass) == 3 : _serialNumber.ProductClass > 0 && _serialNumber.ProductClass == 3;

        /// <summary>
        /// Maps ProductClass and ProductID to a product. Class 1 gives WELTARIO_BLE. Class 2 gives
        /// SUPRAMATIC_4 for ID 1, SUPRAMATIC_4_2 for ID 2 and ROLLMATIC_2 for any other ID. Class 3
        /// gives ST_560 for IDs in ST560ProductIDs, the dock leveller for ID 17 and ST_545
        /// otherwise.
        /// </summary>
        public Product Product
        {
            get
            {
                // The ST560ProductIDs lookup runs before the ID 17 test. Class 3 with ID 17 gives
                // the dock leveller only while 17 is not in that list. For example, class 3 with
                // ID 20 gives ST_560 if 20 is listed and ST_545 otherwise.
                if (ServiceState != null)
                {
                    switch (ServiceState.Data.SerialNumber.ProductClass)
                    {
                        case 1:
                            return Product.WELTARIO_BLE;
                        case 2:
                            if (ServiceState.Data.SerialNumber.ProductID == 1)
                            {
                                return Product.SUPRAMATIC_4;
                            }
                            else if (ServiceState.Data.SerialNumber.ProductID == 2)
                            {
                                return Product.SUPRAMATIC_4_2;
                            }
                            else
                            {
                                return Product.ROLLMATIC_2;
                            }

                        case 3:
                            if (DeviceClassConstants.ST560ProductIDs.Contains(ServiceState.Data.SerialNumber.ProductID))
                            {
                                return Product.ST_560;
                            }
                            else if (ServiceState.Data.SerialNumber.ProductID == 17)
                            {
                                return Product.ST_560_DOCK_LEVELLER;
                            }
                            else
                            {
                                return Product.ST_545;
                            }
                        // An unknown class falls back to WELTARIO_BLE, the same as a null ServiceState.
                        default:
                            return Product.WELTARIO_BLE;
                    }
                }
                return Product.WELTARIO_BLE;
            }
        }

        /// <summary>
        /// Gets or sets the granted actions.
        /// </summary>
        /// <value>The granted actions.</value>
        public virtual List<DeviceAction> GrantedActions { get; protected set; }

        /// <summary>
        /// A new list is built on each read, so callers may change it freely. Example: class 2 with
        /// ID 1 is SUPRAMATIC_4 and gets two channels. Class 1 with ID 1 skips that case and gets
        /// five. Class 2 with ID 3 gets six.
        /// </summary>
        public List<DeviceAction> GrantedChannels
        {
            get
            {
                // SUPRA_400ER
                if (Product == Product.SUPRAMATIC_4)
                {
                    return new List<DeviceAction> { DeviceAction.CHANNEL_1, DeviceAction.CHANNEL_2 };
                }
                // The ProductID == 1 test is reached only by devices that are not SUPRAMATIC_4,
                // since that product has already returned above.
                if (IsIndustry || ServiceState.Data.SerialNumber.ProductID == 1)
                {
                    return new List<DeviceAction> { DeviceAction.CHANNEL_1, DeviceAction.CHANNEL_2, DeviceAction.CHANNEL_3, DeviceAction.CHANNEL_4, DeviceAction.CHANNEL_5 };
                }
                else
                {
                    return new List<DeviceAction> { DeviceAction.CHANNEL_1, DeviceAction.CHANNEL_2, DeviceAction.CHANNEL_3, DeviceAction.CHANNEL_4, DeviceAction.CHANNEL_5, DeviceAction.CHANNEL_6 };
                }
            }
        }

        /// <summary>
        /// Display labels per product class: six for Norm, two relays for Weltario and five for
        /// Industry. Any other class gets an empty dictionary, not null.
        /// </summary>
        public Dictionary<DeviceAction, string> NameForChannel
        {
            // A new dictionary is built on each read. The checks run Norm, then Weltario, then
            // Industry, and the first match wins.
            get
            {
                if (IsNorm)
                {
                    return new Dictionary<DeviceAction, string> { { DeviceAction.CHANNEL_1, "Impuls" }, { DeviceAction.CHANNEL_2, "Licht" }, { DeviceAction.CHANNEL_3, "Teil-Auf" }, { DeviceAction.CHANNEL_4, "Auf" }, { DeviceAction.CHANNEL_5, "Zu" }, { DeviceAction.CHANNEL_6, "Lüftungs-Position" } };
                }

                if (IsWeltario)
                {
                    return new Dictionary<DeviceAction, string> { { DeviceAction.CHANNEL_1, "Relais 1" }, { DeviceAction.CHANNEL_2, "Relais 2" } };
                }

                if (IsIndustry)
                {
                    return new Dictionary<DeviceAction, string> { { DeviceAction.CHANNEL_1, "Impuls" }, { DeviceAction.CHANNEL_2, "Stop" }, { DeviceAction.CHANNEL_3, "Teil-Auf" }, { DeviceAction.CHANNEL_4, "Auf" }, { DeviceAction.CHANNEL_5, "Zu" } };
                }

                return new Dictionary<DeviceAction, string>();
            }
        }

        public virtual ServiceState ServiceState { get; set; }

        public virtual int SignalStrength { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Only the observer list is cleared, which means later requests reach no observer. Event
        /// subscriptions are left as they are.
        /// </summary>
        public virtual void Dispose()
        {
            BluetoothServiceObserver?.Clear();
        }

        public virtual void ExecuteChannel(DeviceAction Channel, AuthenticationKey key, Action<IBluetoothService> channelExecuted = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        { }

        /// <summary>
        /// Starting the event with an empty handler lets it be raised without a null check, even
        /// when nobody has subscribed.
        /// </summary>
        public virtual event Action<IBluetoothService, DeviceCommand, ErrorReport> OnErrorOccured = (a, b, e) =>
        { };

        public virtual void FactoryReset(Action<IBluetoothService> callback = null)
        { }

        public virtual void GetAdminUser(Action<IBluetoothService, List<string>> callback = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        { }

        public virtual void GetBlockedUser(Action<IBluetoothService, BlockedUsers> callback = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        { }

        public virtual void GetDeviceLogList(Action<IBluetoothService, DeviceLog> callback = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        { }

        public virtual void GetDeviceTime(Action<DateTime, short> OnDeviceTimeReceived, Action<DeviceCommand, ErrorReport> errorOccured = null)
        { }

        #region Softwareversion

        /// <summary>
        /// Gets the software version.
        /// </summary>
        /// <param name="softwareVersion">selected software version -> DISPLAY or CONTROL_UNIT</param>
        public void GetSoftwareVersion(SoftwareVersion softwareVersion = SoftwareVersion.DEFAULT, Action<String> OnSoftwareVersionReceived = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            DeviceCommand getSoftwareVersion = null;
            // The SUPRAMATIC_4 control-unit version is answered at once with a fixed string. No
            // command is sent, and errorOccured is never called on this path.
            if (Product == Product.SUPRAMATIC_4 && softwareVersion == SoftwareVersion.CONTROL_UNIT)
            {
                OnSoftwareVersionReceived?.Invoke("EE001932-01.ae");
                return;
            }
            if (softwareVersion == SoftwareVersion.DEFAULT)
            {
                getSoftwareVersion = DeviceCommand.GetSoftwareVersion();
            }
            else if (softwareVersion == SoftwareVersion.CONTROL_UNIT)
            {
                getSoftwareVersion = new DeviceCommand(SoftwareVersionControlUnitAction);
            }
            else if (softwareVersion == SoftwareVersion.DISPLAY)
            {
                getSoftwareVersion = new DeviceCommand(SoftwareVersionDisplayAction);
            }

            // Both handlers are attached before sending, so a command that completes or fails
            // quickly cannot be missed.
            if (OnSoftwareVersionReceived != null)
            {
                AddSoftwareVersionCallback(getSoftwareVersion, OnSoftwareVersionReceived);
            }
            if (errorOccured != null)
            {
                AddErrorCallback(getSoftwareVersion, errorOccured);
            }
            SendCommandsForObserver(getSoftwareVersion);
        }

        /// <summary>
        /// Declaring errorHandler as null first lets the lambda refer to itself and unsubscribe
        /// before reporting. A command therefore reports at most one failure through this callback.
        /// A null errorOccurred is tolerated by the null-conditional invoke.
        /// </summary>
        protected void AddErrorCallback(DeviceCommand cmd, Action<DeviceCommand, ErrorReport> errorOccurred)
        {
            EventHandler<DeviceCommandErrorEventArgs> errorHandler = null;
            errorHandler = (sender, e) =>
            {
                cmd.OnCommandFailed -= errorHandler;
                errorOccurred?.Invoke(e.Command, e.Error);
            };
            cmd.OnCommandFailed += errorHandler;
        }

        #endregion Softwareversion

        /// <summary>
        /// ServiceState is parsed from the remote device's broadcast data. _serialNumber stays at
        /// its default, so product detection depends on ServiceState here.
        /// </summary>
        internal BaseBluetoothService(IOCache dataCache, PAL.RemoteDevices.RemoteDevice remoteDevice)
        {
            Cache = dataCache;
            BluetoothServiceObserver = new List<IBluetoothServiceObserver>();
            RemoteDevice = remoteDevice;
            ServiceState = new ServiceState(RemoteDevice.BroadcastData, DataType.BLE_ADVERTISEMENT);
            Engine = EngineType.Default;
            DeviceMode = ServiceMode.NONE;
        }

        /// <summary>
        /// Builds from raw advertisement bytes without a remote device. Cache is available for
        /// requests, but RemoteDevice stays unset.
        /// </summary>
        internal BaseBluetoothService(IOCache dataCache, byte[] advertisement)
        {
            Cache = dataCache;
            BluetoothServiceObserver = new List<IBluetoothServiceObserver>();
            ServiceState = new ServiceState(advertisement, DataType.BLE_ADVERTISEMENT);
            Engine = EngineType.Default;
            DeviceMode = ServiceMode.NONE;
        }

        /// <summary>
        /// Refreshes the device properties for Suprafast and Weltario.
        /// Use this method if <b>you</b> are in a memorymenue.
        /// </summary>
        public virtual void RefreshProperties(Action<IBluetoothService, DeviceProperties> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null, List<byte> selectedDeviceProperties = null)
        {
            // (Re-)write properties from device to cache
            if (selectedDeviceProperties != null && selectedDeviceProperties.Count > 0 && !IsWeltario)
            {
                // if more then 4 select Properties in 2nd Pass send commands with 4 and 4 (4+2) properties
                List<byte> pareList = new List<byte>();
                var index = 0;
                var readDevicePropertiesCommands = new List<DeviceCommand>();
                foreach (var property in selectedDeviceProperties)
                {
                    // A chunk of four is flushed whenever index reaches a multiple of four after
                    // the first item. Example: selecting a, b, c, d, e and f sends [a,b,c,d] at
                    // index 4, and the loop ends holding [e,f].
                    if ((index != 0) && ((index % 4) == 0))
                    {
                        // A copy goes into the command because pareList is cleared and reused for
                        // the next chunk.
                        var pareListForCommand = new List<byte>(pareList);
                        var commandGetSelectedProperties = DeviceCommand.GetSelectedProperties(GetSelectedPropertiesAction, pareListForCommand);
                        // Every chunk gets the error callback, but only the final command below
                        // carries the success callback.
                        if (errorOccurred != null)
                        {
                            AddErrorCallback(commandGetSelectedProperties, errorOccurred);
                        }
                        readDevicePropertiesCommands.Add(commandGetSelectedProperties);
                        pareList.Clear();
                    }
                    pareList.Add(property);
                    index++;
                }

                // The leftover chunk, which holds one to four properties, becomes the last
                // command. Its completion hands the caller a fresh snapshot built by
                // GetProperties.
                var getSelectedProperties = DeviceCommand.GetSelectedProperties(GetSelectedPropertiesAction, new List<byte>(pareList), obj =>
                    callback?.Invoke(this, GetProperties())
                    );
                if (errorOccurred != null)
                {
                    AddErrorCallback(getSelectedProperties, errorOccurred);
                }
                readDevicePropertiesCommands.Add(getSelectedProperties);
                pareList.Clear();
                // Clearing the cache before sending leaves the snapshot with only values written
                // for this request.
                Cache.DeviceProperties.Clear();
                SendCommandsForObserver(readDevicePropertiesCommands.ToArray());
            }
            else

            {
                // The full read carries the success callback directly. As in the selected branch,
                // the cache is cleared before the command goes out.
                var getProperties = DeviceCommand.GetProperties(GetPropertiesAction, obj =>
                        callback?.Invoke(this, GetProperties())
                );
                if (errorOccurred != null)
                {
                    AddErrorCallback(getProperties, errorOccurred);
                }
                Cache.DeviceProperties.Clear();
                SendCommandsForObserver(getProperties);
            }
        }

        /// <summary>
        /// Groups the flat (menu, value) pairs in the cache by menu, dropping menu 0 and duplicate
        /// values. Example: (5,3), (5,1), (5,3) and (0,9) become {5: {1,3}}.
        /// </summary>
        protected DeviceProperties GetProperties()
        {
            var output = new DeviceProperties();
            // If the cache holds no property list, the result is an empty DeviceProperties rather
            // than null.
            if (Cache.DeviceProperties != null)
            {
                foreach (var item in Cache.DeviceProperties)
                {
                    if (item.Key != 0)
                    {
                        // A menu's set is created the first time that menu appears, and later
                        // values for the same menu are added to it.
                        if (!output.ContainsKey(item.Key))
                        {
                            output[item.Key] = new SortedSet<short>();
                        }
                        output[item.Key].Add(item.Value);
                    }
                }
            }
            return output;
        }

        public virtual void SetDeviceTime(Action<IBluetoothService> setDeviceTimeExecuted = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        { }

        /// <summary>
        /// Flattens the requested menus into (menu, value) pairs in the cache, then sends them in
        /// chunks of four, the same way as RefreshProperties. A null or empty dictionary sends
        /// nothing and fires no callback.
        /// </summary>
        public virtual void SetPropertiesForDevice(AuthenticationKey key, SortedDictionary<byte, SortedSet<short>> properties, Action<DeviceCommand> onPropertiesSetSucceeded = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            if ((properties != null) && (properties.Count != 0))
            {
                // The cache is replaced by the requested values rather than merged, so it mirrors
                // what is being written.
                Cache.DeviceProperties.Clear();
                foreach (var menu in properties.Keys)
                {
                    foreach (var value in properties[menu])
                    {
                        var menuValuePair = new KeyValuePair<byte, short>(menu, value);
                        Cache.DeviceProperties.Add(menuValuePair);
                    }
                }
                var pareProperties = new List<KeyValuePair<byte, short>>();
                var index = 0;
                var setDevicePropertiesCommands = new List<DeviceCommand>();
                // Example: {1: {10,20}, 2: {5}, 3: {7,8}} gives five pairs. In the cache's
                // iteration order, the first four go out at index 4 and the fifth goes out as the
                // final command.
                foreach (var property in Cache.DeviceProperties)
                {
                    if ((index != 0) && ((index % 4) == 0))
                    {
                        // A copy is passed because pareProperties is cleared for the next chunk.
                        var commandSetProperties = DeviceCommand.SetProperties(SetPropertiesAction, new List<KeyValuePair<byte, short>>(pareProperties));
                        if (errorOccured != null)
                        {
                            AddErrorCallback(commandSetProperties, errorOccured);
                        }
                        setDevicePropertiesCommands.Add(commandSetProperties);
                        pareProperties.Clear();
                    }
                    pareProperties.Add(property);
                    index++;
                }
                var setProperties = DeviceCommand.SetProperties(SetPropertiesAction, new List<KeyValuePair<byte, short>>(pareProperties));
                if (errorOccured != null)
                {
                    AddErrorCallback(setProperties, errorOccured);
                }
                // Success is reported only when the final chunk completes, while the error
                // callback is attached to every chunk.
                if (onPropertiesSetSucceeded != null)
                {
                    AddPropertiesSetSucceededCallback(setProperties, onPropertiesSetSucceeded);
                }
                setDevicePropertiesCommands.Add(setProperties);
                pareProperties.Clear();
                SendCommandsForObserver(setDevicePropertiesCommands.ToArray());
            }
        }

        public virtual void Connect(Action<IBluetoothService, EngineType, ServiceMode> connectionSucceeded = null, Action<ErrorReport> errorOccured = null)
        {
        }

        public virtual void Disconnect(Action<ErrorReport> errorOccurred = null)
        {
        }

        public virtual void ExecuteSequenceEvent(byte menuNumber, short menuValue, Action<IBluetoothService, SequenceEventState> sequenceEventState = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual event EventHandler<IBlueControlSystemInfo> OnBlueControlSystemInfoEvent = (a, b) =>
        { };

        public virtual event EventHandler<IBlueControlDeviceError> OnBlueControlDeviceErrorEvent = (a, b) =>
        { };

        public virtual event EventHandler<IBlueControlDriveDirection> OnBlueControlDeviceDirectionEvent = (a, b) =>
        { };

        public virtual event EventHandler<SequenceEventState> OnBlueControlSequenceEventStateChanged = (a, b) =>
        { };

        /// <summary>
        /// A one-shot OnComplete subscription. The handler removes itself before calling back, so
        /// the callback fires at most once per command.
        /// </summary>
        private void AddPropertiesSetSucceededCallback(DeviceCommand cmd, Action<DeviceCommand> succeededCallback = null)
        {
            EventHandler completeHandler = null;
            completeHandler = (sender, e) =>
            {
                cmd.OnComplete -= completeHandler;
                succeededCallback?.Invoke(cmd);
            };
            cmd.OnComplete += completeHandler;
        }

        /// <summary>
        /// Virtual, so a subclass can replace how completion is reported. The base version
        /// unsubscribes after the first OnComplete and passes this service to the caller.
        /// </summary>
        protected virtual void AddCommandexecutedCallback(DeviceCommand cmd, Action<IBluetoothService> commandExecuted, IOActionSequence sequence = null)
        {
            EventHandler completeHandler = null;

            completeHandler = (sender, e) =>
            {
                cmd.OnComplete -= completeHandler;
                commandExecuted?.Invoke(this);
            };
            cmd.OnComplete += completeHandler;
        }

        /// <summary>
        /// The version is read from Cache.SoftwareVersionForDevice when the command completes, not
        /// when the handler is attached. The version callback is invoked without a null check, so
        /// callers must pass a non-null callback, as GetSoftwareVersion does.
        /// </summary>
        protected void AddSoftwareVersionCallback(DeviceCommand cmd, Action<String> version)
        {
            EventHandler completeHandler = null;
            completeHandler = (sender, e) =>
            {
                cmd.OnComplete -= completeHandler;
                string Version = Cache.SoftwareVersionForDevice;
                version(Version);
            };
            cmd.OnComplete += completeHandler;
        }

        #region ServiceMaintenance

        public virtual void StartInitialStartUp(Action<IBluetoothService, DeviceProperties> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void ContinueInitialStartUp(Action<IBluetoothService, DeviceProperties, byte, short> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void FinishInitialStartUp(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public void GetServiceErrors(Action<IBluetoothService, List<IServiceErrorData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            // The cache is cleared first so the completion handler converts only entries written
            // for this command.
            Cache.ServiceErrorData.Clear();
            DeviceCommand getServiceErrorDataTotal = new DeviceCommand(ReadServiceErrorsAction);
            // These handlers stay subscribed, but each call builds a new command, so they are not
            // shared between requests.
            getServiceErrorDataTotal.OnCommandFailed += (sender, e) => { errorOccurred?.Invoke(e.Command, e.Error); };
            getServiceErrorDataTotal.OnComplete += (sender, e) =>
            {
                List<IServiceErrorData> serviceError = new List<IServiceErrorData>();
                foreach (var err in Cache.ServiceErrorData)
                {
                    // Each cached tuple maps, field by field, to main group, sub group, category,
                    // timestamp and priority.
                    var errorStorage = new ServiceErrorStorage
                    {
                        MainGroupError = err.Item1,
                        SubGroupError = err.Item2,
                        ErrorCategory = err.Item3,
                        TimeStamp = err.Item4,
                        Priority = err.Item5
                    };
                    // The factory receives the product class and ID, so the same raw entry can
                    // produce product-specific error data.
                    IServiceErrorData data = ServiceErrorDataFactory.CreateServiceErrorData(errorStorage, ServiceState.Data.SerialNumber.ProductClass, ServiceState.Data.SerialNumber.ProductID);
                    serviceError.Add(data);
                }
                // If the device wrote no entries, the callback receives an empty list.
                callback?.Invoke(this, serviceError);
            }; SendCommandsForObserver(getServiceErrorDataTotal);
        }

        public virtual void GetServiceDoorCyclesSinceReset(Action<IBluetoothService, List<IServiceFactoryReset>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void GetServiceDoorCyclesSinceMaintenance(Action<IBluetoothService, List<IServiceMaintenanceData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void GetServiceData(Action<IBluetoothService, List<IServiceData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            // Works like GetServiceErrors: clear the cache, send one command, then convert each
            // cached key/value pair for the current product when it completes.
            Cache.ServiceData.Clear();
            var command = new DeviceCommand(ServiceDataAction);
            command.OnCommandFailed += (sender, e) => { errorOccurred?.Invoke(e.Command, e.Error); };
            command.OnComplete += (sender, e) =>
            {
                var list = new List<IServiceData>();
                foreach (var data in Cache.ServiceData)
                {
                    var obj = ServiceData.CreateServiceData(data.Key, data.Value, ServiceState.Data.SerialNumber.ProductClass, ServiceState.Data.SerialNumber.ProductID);
                    list.Add(obj);
                }
                callback?.Invoke(this, list);
            };
            SendCommandsForObserver(command);
        }

        public virtual void StartServiceMaintenance(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void ContinueServiceMaintenance(Action<IBluetoothService, byte, short> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void FinishServiceMaintenance(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void GetDOPNumber(Action<IBluetoothService, String> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void SetDOPNumber(String dopNumber, Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        #endregion ServiceMaintenance

        public virtual void GetRootNames(Action<IBluetoothService, List<String>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void GetMenuHistory(Action<IBluetoothService, List<IServicePropertyHistory>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void ExecuteSignalButton(DisplayButton button, Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void GetSerialNumber(Action<IBluetoothService, String> callback = null, SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void GetEENumberForControlUnit(Action<IBluetoothService, String> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        /// <summary>
        /// AddErrorCallback is always attached here. A null errorOccurred is fine because the
        /// handler uses a null-conditional invoke.
        /// </summary>
        public void GetProductionDataDisplay(Action<IBluetoothService, ProductionData> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var command = new DeviceCommand(ProductionDataDisplay);
            AddErrorCallback(command, errorOccurred);
            command.OnComplete += (sender, e) =>
            {
                // Reads the same Cache.ProductionData as GetProductionDataControlUnit. The two
                // requests differ only in the DeviceAction they send.
                var productionData = Cache.ProductionData;
                ProductionData data = new ProductionData(productionData.Item1, productionData.Item2, productionData.Item3, productionData.Item4, productionData.Item5, productionData.Item6);
                callback?.Invoke(this, data);
            }; SendCommandsForObserver(command);
        }

        /// <summary>
        /// Mirrors GetProductionDataDisplay but sends the control-unit action. The result is read
        /// from the shared cache when the command completes.
        /// </summary>
        public void GetProductionDataControlUnit(Action<IBluetoothService, ProductionData> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var command = new DeviceCommand(ProductionDataControlUnit);
            AddErrorCallback(command, errorOccurred);
            command.OnComplete += (sender, e) =>
            {
                var productionData = Cache.ProductionData;
                ProductionData data = new ProductionData(productionData.Item1, productionData.Item2, productionData.Item3, productionData.Item4, productionData.Item5, productionData.Item6);
                callback?.Invoke(this, data);
            }; SendCommandsForObserver(command);
        }

        public virtual void GetDailyRides(Action<IBluetoothService, List<IDailyRides>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        public virtual void GetSAPManufacturerNumber(Action<IBluetoothService, String> callback = null, SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        { }

        /// <summary>
        /// The list is recreated if it has been set to null. An observer that is already registered
        /// is not added again, which keeps one observer from receiving each command twice.
        /// </summary>
        public void AddObserver(IBluetoothServiceObserver bluetoothServiceObserver)
        {
            if (BluetoothServiceObserver == null)
            {
                BluetoothServiceObserver = new List<IBluetoothServiceObserver>();
            }
            if (!BluetoothServiceObserver.Contains(bluetoothServiceObserver))
            {
                BluetoothServiceObserver.Add(bluetoothServiceObserver);
            }
        }

        /// <summary>
        /// Removing an observer that was never added does nothing.
        /// </summary>
        public void RemoveObserver(IBluetoothServiceObserver bluetoothServiceObserver)
        {
            if (BluetoothServiceObserver == null)
            {
                BluetoothServiceObserver = new List<IBluetoothServiceObserver>();
            }
            if (BluetoothServiceObserver.Contains(bluetoothServiceObserver))
            {
                BluetoothServiceObserver.Remove(bluetoothServiceObserver);
            }
        }

        public virtual void RaiseErrorEvent(DeviceCommand deviceCommand, ErrorReport error)
        { }

        /// <summary>
        /// Registered receivers of outgoing commands. Dispose clears this list.
        /// </summary>
        internal List<IBluetoothServiceObserver> BluetoothServiceObserver { get; private set; }

        /// <summary>
        /// Sends commands from the Bluetooth services to the low-level Bluetooth layer
        /// by handing them to every registered observer.
        /// </summary>
        /// <param name="commands">Commands to Send.</param>
        protected virtual void SendCommandsForObserver(params DeviceCommand[] commands)
        {
            // The whole params array goes to each observer in one call. With two observers, both
            // receive the same DeviceCommand instances.
            foreach (var BluetoothObserver in BluetoothServiceObserver)
            {
                BluetoothObserver.SendCommand(commands);
            }
        }

        /// <summary>
        /// Builds a 25-byte advertisement so ServiceState can be parsed even when no real broadcast
        /// exists. Indexes 0 and 1 always hold the fixed header values.
        /// </summary>
        private byte[] CreateAdvertisementFromSerialNo(SerialNumber serialNumber)
        {
            var output = new byte[25];

            //MAN_SPEZIFIC_DATA = 180
            output[0] = 180;
            //SIZE_MAN_SPEZIFIC_DATA = 7
            output[1] = 7;

            // A DeviceSerialNo shorter than two characters returns only the header bytes. The
            // product ID, product class and serial bytes then stay zero.
            if (serialNumber.DeviceSerialNo.Length < 2)
            {
                return output;
            }

            //BURST_PROD_CLASS =  17
            output[3] = serialNumber.ProductClass;

            //BURST_PROD_ID = 16
            output[2] = serialNumber.ProductID;

            // BitConverter writes in the machine's byte order, and the number of bytes depends on
            // SerialNo's type. An eight-byte value fills indexes 17 to 24, the last of the buffer.
            var serialNoByteArray = BitConverter.GetBytes(serialNumber.SerialNo);
            for (int i = 0; i < serialNoByteArray.Length; i++)
            {
                output[i + 17] = serialNoByteArray[i];
            }
            return output;
        }

        #endregion Methods

        #region Actions

        #region default Actions

        #region Display Actions

        /// <summary>
        /// Each concrete service supplies the DeviceAction used to build its commands. Example:
        /// GetSoftwareVersion with SoftwareVersion.DISPLAY sends a command built from
        /// SoftwareVersionDisplayAction.
        /// </summary>
        protected internal abstract DeviceAction ProductionDataDisplay { get; }

        #region Based on DeviceAction

        protected internal abstract DeviceAction ProductionDataControlUnit { get; }

        protected internal abstract DeviceAction SoftwareVersionDisplayAction { get; }

        protected internal abstract DeviceAction SoftwareVersionControlUnitAction { get; }

        protected internal abstract DeviceAction ServiceDataAction { get; }

        protected internal abstract DeviceAction ReadServiceErrorsAction { get; }

        /// <summary>
        /// SetPropertiesAction is used for every chunk in SetPropertiesForDevice.
        /// GetPropertiesAction is used for the full read and GetSelectedPropertiesAction for the
        /// chunked read in RefreshProperties.
        /// </summary>
        protected internal abstract DeviceAction SetPropertiesAction { get; }

        protected internal abstract DeviceAction GetPropertiesAction { get; }

        protected internal abstract DeviceAction GetSelectedPropertiesAction { get; }
        #endregion Based on DeviceAction

        #endregion Display Actions

        #endregion default Actions

        #endregion Actions
    }

}
