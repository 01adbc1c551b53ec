/*
 * Wraps one remote device as a Bluetooth service that the caller drives through callback-style
 * methods. Each public operation builds a DeviceCommand, attaches completion and error handlers,
 * and hands it to SendCommandsForObserver. The results are not returned by the command itself: the
 * completion handlers read them from the shared IOCache, which the responses are expected to have
 * filled by then. Several operations clear their cache collection before sending so that only
 * fresh responses are reported. Spontaneous device notifications come in as cache property changes
 * and are re-raised through the typed events below.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PAL.RemoteDevices;
using SAL.BlueConnect.API.Devices.BlueControlEvent;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance;
using SAL.BlueConnect.API.Devices.Info;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.API.Devices
{
    public sealed class BlueControlService : BaseBluetoothService
    {
        /// <summary>
        /// Each event starts with an empty handler that outside code cannot remove, so it is never
        /// null and can be raised without a null check, as RaiseErrorEvent does.
        /// </summary>
        public override event Action<IBluetoothService, DeviceCommand, ErrorReport> OnErrorOccured = (a, b, e) => { };
        public override event EventHandler<IBlueControlDeviceError> OnBlueControlDeviceErrorEvent = (a, b) => { };
        public override event EventHandler<IBlueControlDriveDirection> OnBlueControlDeviceDirectionEvent = (a, b) => { };
        public override event EventHandler<IBlueControlSystemInfo> OnBlueControlSystemInfoEvent = (a, b) => { };
        public override event EventHandler<SequenceEventState> OnBlueControlSequenceEventStateChanged = (a, b) => { };

        internal BlueControlService(IOCache dataCache, RemoteDevice remoteDevice)
            : base(dataCache, remoteDevice)
        {
            // The allowed actions are computed once, at construction, so IsWeltario must already be set
            // by the base constructor.
            GrantedActions = GetPossibleActionsForDevice();
            // This constructor subscribes without a null check, so it relies on the base
            // constructor having set Cache.
            Cache.OnDeviceEventsReceived += HandleDeviceEvents;
        }

        /// <summary>
        /// Builds the service from advertisement bytes rather than a connected RemoteDevice. Cache
        /// may be null on this path, and then no device events are forwarded.
        /// </summary>
        internal BlueControlService(IOCache dataCache, byte[] advertisement)
            : base(dataCache, advertisement)
        {
            GrantedActions = GetPossibleActionsForDevice();
            if (Cache!=null)
            {
                Cache.OnDeviceEventsReceived += HandleDeviceEvents;
            }
        }

        /// <summary>
        /// Builds the whitelist of actions in a fixed order: three log and clock actions, the
        /// output channels, seven block and maintenance actions, and three property and key
        /// actions. That gives 15 entries for a WELTARIO device and 18 for any other.
        /// </summary>
        protected override List<DeviceAction> GetPossibleActionsForDevice()
        {
            List<DeviceAction> actions = new List<DeviceAction>
            {
                DeviceAction.GET_LOG,
                DeviceAction.SET_CLOCK,
                DeviceAction.GET_CLOCK,
            };
            // A WELTARIO device exposes only outputs 1 and 2. Every other device gets outputs 1 to 5.
            if (IsWeltario)
            {
                actions.Add(DeviceAction.CHANNEL_1); // Output 1
                actions.Add(DeviceAction.CHANNEL_2); // Output 2
                // 3,4,5 are not in the WELTARIO currently,, 
                //therefore they're not enlisted here
            }
            else
            {
                actions.Add(DeviceAction.CHANNEL_1); // Output 1
                actions.Add(DeviceAction.CHANNEL_2); // Output 2
                actions.Add(DeviceAction.CHANNEL_3); // not appliaable for weltario
                actions.Add(DeviceAction.CHANNEL_4); // not appliaable for weltario
                actions.Add(DeviceAction.CHANNEL_5); // not appliaable for weltario
            }


            actions.Add(DeviceAction.GET_BLOCKLIST);
            actions.Add(DeviceAction.BLOCK_ROOT);
            actions.Add(DeviceAction.BLOCK_USER);
            actions.Add(DeviceAction.SOFTWARE_VERSION);
            actions.Add(DeviceAction.BLOCK_OTK);
            actions.Add(DeviceAction.REBOOT);
            actions.Add(DeviceAction.FACTORY_RESET);

            actions.Add(DeviceAction.SET_PROPERTIES);
            actions.Add(DeviceAction.GET_PROPERTIES);
            actions.Add(DeviceAction.SET_REGISTER_KEY);

            return actions;
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Both callbacks are optional and are skipped when null. On completion the callback
        /// receives whatever SequenceEventState the cache holds at that moment.
        /// </summary>
        public override void ExecuteSequenceEvent(byte menuNumber, short menuValue, Action<IBluetoothService, SequenceEventState> sequenceEventState = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var startLearningTripCommand = DeviceCommand.StartLearningTrip(menuNumber, menuValue);
            startLearningTripCommand.OnCommandFailed += (sender, e) => errorOccurred?.Invoke(e.Command, e.Error);
            startLearningTripCommand.OnComplete += (sender, e) => sequenceEventState?.Invoke(this, Cache.SequenceEventState);
            SendCommandsForObserver(startLearningTripCommand);
        }

        /// <summary>
        /// With no selection, or an empty one, all properties are read in a single command.
        /// Otherwise the selected ids are sent in batches of at most four per command.
        /// </summary>
        public override void RefreshProperties(Action<IBluetoothService, DeviceProperties> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null, List<byte> selectedDeviceProperties = null)
        {
            // Batching trace: ten ids flush at i=4 (ids 0–3) and at i=8 (ids 4–7), and the final
            // command carries ids 8–9, so three commands are sent. Exactly four ids give a single
            // command, and five ids give batches of four and one.
            if (selectedDeviceProperties!=null && selectedDeviceProperties.Count!=0)
            {
                List<byte> uintlist = new List<byte>();
                var i = 0;
                var commands = new List<DeviceCommand>();
                foreach (var prop in selectedDeviceProperties)
                {
                    // The i != 0 test stops an empty batch from being flushed before the first id
                    // is added.
                    if (i != 0 && i % 4 == 0)
                    {
                        // The command gets a copy, so clearing uintlist for the next batch cannot
                        // alter what was handed to it.
                        var readP = new List<byte>(uintlist);
                        var command = DeviceCommand.GetSelectedProperties(GetSelectedPropertiesAction, readP);
                        // The error callback goes on every batch, so it may fire once for each
                        // failing batch.
                        if (errorOccurred != null) AddErrorCallback(command, errorOccurred);
                        commands.Add(command);
                        uintlist.Clear();
                    }
                    uintlist.Add(prop);
                    i ++;
                }
                // Only the final batch carries the result callback, so the caller is notified
                // once, after the last batch, with the properties gathered across all batches.
                var finalCommand = DeviceCommand.GetSelectedProperties(GetSelectedPropertiesAction, uintlist, (obj) =>
                {
                    callback?.Invoke(this, GetProperties());
                });
                if (errorOccurred != null) AddErrorCallback(finalCommand, errorOccurred);
                commands.Add(finalCommand);
                // The cached properties are cleared before sending so that GetProperties reflects
                // only this refresh's responses.
                Cache.DeviceProperties.Clear();
                SendCommandsForObserver(commands.ToArray());
            }
            else
            {
                var command = DeviceCommand.GetProperties(GetPropertiesAction, (obj) =>
                {
                    callback?.Invoke(this, GetProperties());
                });
                if (errorOccurred != null) AddErrorCallback(command, errorOccurred);
                Cache.DeviceProperties.Clear();
                SendCommandsForObserver(command);
            }
        }

        /// <summary>
        /// Runs in two steps. When the begin command completes, the mode switches to
        /// INITIAL_START_UP and a full property refresh follows. The caller's callback runs only
        /// after that refresh, never directly on the begin command.
        /// </summary>
        public override void StartInitialStartUp(Action<IBluetoothService, DeviceProperties> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var command = DeviceCommand.BeginInitialStartUp((obj) =>
            {
                DeviceMode = ServiceMode.INITIAL_START_UP;
                // is part of inital startup
                RefreshProperties((device, properties) => //Here we read data values, otherwise we have an empty dataset, which dont have the current values.
                 {
                     var deviceProperties = properties;
                     callback?.Invoke(this, deviceProperties);

                 }, (arg1, arg2) => {
                     errorOccurred?.Invoke(arg1, arg2);
                 });
            });
            // The error callback is attached to the begin command only when one is given. Refresh
            // errors are routed separately through the lambda above.
            if (errorOccurred != null) AddErrorCallback(command, errorOccurred);
            SendCommandsForObserver(command);
        }

        /// <summary>
        /// Same two-step flow as StartInitialStartUp. The callback also receives the menu group
        /// number and value from the cache, read after the refresh completes.
        /// </summary>
        public override void ContinueInitialStartUp(Action<IBluetoothService, DeviceProperties, byte, short> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var command = DeviceCommand.ContinueInitialStartUp((obj) =>
            {
                DeviceMode = ServiceMode.INITIAL_START_UP;
                RefreshProperties((device, properties) => //Here we read data values, otherwise we have an empty dataset, which dont have the current values.
                {
                    var deviceProperties = properties;
                    callback?.Invoke(this, deviceProperties, Cache.MenuGroupNumber, Cache.MenuGroupValue);
                }, (arg1, arg2) =>
                {
                    errorOccurred?.Invoke(arg1, arg2);
                });
            });
            if (errorOccurred != null) AddErrorCallback(command, errorOccurred);
            SendCommandsForObserver(command);
        }

        /// <summary>
        /// The mode returns to NONE only once the device confirms completion. If the command fails,
        /// the mode stays as it was.
        /// </summary>
        public override void FinishInitialStartUp(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var command = DeviceCommand.FinishInitialStartUp();
            AddCommandexecutedCallbackWithDeviceMode(command, callback, ServiceMode.NONE); ;
            AddErrorCallback(command, errorOccurred);
            SendCommandsForObserver(command);
        }

        public override void GetServiceDoorCyclesSinceReset(Action<IBluetoothService, List<IServiceFactoryReset>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            // The null-conditional tolerates a missing collection at this point. The completion
            // handler then lists whatever the cache holds once the response has arrived.
            Cache.ServiceFactoryResetData?.Clear();
            var command = new DeviceCommand(DeviceAction.BLUECONTROL_READ_FACTORY_RESET_DATA);
            command.OnCommandFailed += (sender, e) => errorOccurred?.Invoke(e.Command, e.Error);
            command.OnComplete += (sender, e) =>
            {
                var list = new List<IServiceFactoryReset>();
                foreach (var item in Cache.ServiceFactoryResetData)
                {
                    // Each cached key/value pair becomes one entry. The timestamp flag depends
                    // only on the product class and id from the serial number, so every entry gets
                    // the same flag.
                    var serviceFactoryData = new ServiceFactoryReset(item.Key, item.Value, TimeStampVersionValidator.IsTimeStampWithLastMonthError(ServiceState.Data.SerialNumber.ProductClass, ServiceState.Data.SerialNumber.ProductID));
                    list.Add(serviceFactoryData);
                }
                callback?.Invoke(this, list);
            };
            SendCommandsForObserver(command);
        }

        public override void GetServiceDoorCyclesSinceMaintenance(Action<IBluetoothService, List<IServiceMaintenanceData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            // Mirrors GetServiceDoorCyclesSinceReset, but for the maintenance read. The cache is
            // cleared first so old entries are not reported again.
            Cache.ServiceMaintenanceData?.Clear();
            var command = new DeviceCommand(DeviceAction.BLUECONTROL_READ_MAINTENANCE_DATA);
            command.OnCommandFailed += (sender, e) => errorOccurred?.Invoke(e.Command, e.Error);
            command.OnComplete += (sender, e) =>
            {
                var list = new List<IServiceMaintenanceData>();
                foreach (var item in Cache.ServiceMaintenanceData)
                {
                    var serviceFactoryData = new ServiceMaintenanceData(item.Key, item.Value, TimeStampVersionValidator.IsTimeStampWithLastMonthError(ServiceState.Data.SerialNumber.ProductClass, ServiceState.Data.SerialNumber.ProductID));
                    list.Add(serviceFactoryData);
                }
                callback?.Invoke(this, list);
            };
            SendCommandsForObserver(command);
        }

        /// <summary>
        /// The mode becomes SERVICE_MAINTENANCE only after the device confirms the begin command.
        /// </summary>
        public override void StartServiceMaintenance(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var command = DeviceCommand.BeginServiceMaintenance(1);
            AddCommandexecutedCallbackWithDeviceMode(command, callback, ServiceMode.SERVICE_MAINTENANCE);
            AddErrorCallback(command, errorOccurred);
            SendCommandsForObserver(command);
        }

        /// <summary>
        /// Leaves DeviceMode unchanged and reports the current menu group number and value from the
        /// cache when the command completes.
        /// </summary>
        public override void ContinueServiceMaintenance(Action<IBluetoothService, byte, short> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var command = new DeviceCommand(DeviceAction.BLUECONTROL_CONTINUE_SERVICE_MAINTENANCE);
            AddErrorCallback(command, errorOccurred);
            command.OnComplete += (sender, e) =>
            {
                callback?.Invoke(this, Cache.MenuGroupNumber, Cache.MenuGroupValue);
            };
            SendCommandsForObserver(command);
        }

        /// <summary>
        /// Ends maintenance and resets the mode to NONE on completion, the same way
        /// FinishInitialStartUp does.
        /// </summary>
        public override void FinishServiceMaintenance(Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var command = new DeviceCommand(DeviceAction.BLUECONTROL_STOP_SERVICE_MAINTENANCE);
            AddCommandexecutedCallbackWithDeviceMode(command, callback, ServiceMode.NONE);
            AddErrorCallback(command, errorOccurred);
            SendCommandsForObserver(command);
        }

        /// <summary>
        /// The DOP number is not part of the command result. It is read from Cache.DOPNumber when
        /// the command completes.
        /// </summary>
        public override void GetDOPNumber(Action<IBluetoothService, string> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var command = new DeviceCommand(DeviceAction.BLUECONTROL_READ_DOP_NUMBER);
            AddErrorCallback(command, errorOccurred);
            command.OnComplete += (sender, e) =>
            {
                callback?.Invoke(this, Cache.DOPNumber);
            };
            SendCommandsForObserver(command);
        }

        /// <summary>
        /// The DOP string goes out as the command argument. The callback only signals completion
        /// and returns no value.
        /// </summary>
        public override void SetDOPNumber(string dopNumber, Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var deviceCommand = new DeviceCommand(DeviceAction.BLUECONTROL_WRITE_DOP_NUMBER, dopNumber);
            AddErrorCallback(deviceCommand, errorOccurred);
            AddCommandexecutedCallback(deviceCommand, callback);
            SendCommandsForObserver(deviceCommand);
        }

        /// <summary>
        /// Each cached history entry is a four-item tuple, wrapped together with the shared
        /// timestamp flag.
        /// </summary>
        public override void GetMenuHistory(Action<IBluetoothService, List<IServicePropertyHistory>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var deviceCommand = DeviceCommand.GetMenuHistory();
            deviceCommand.OnComplete += (sender, e) =>
            {
                var deviceMenuGrp = new List<IServicePropertyHistory>();
                foreach (var item in Cache.ServicePropertyHistory)
                {
                    var newlistItem = new ServicePropertyHistory(item.Item1, item.Item2, item.Item3, item.Item4, TimeStampVersionValidator.IsTimeStampWithLastMonthError(ServiceState.Data.SerialNumber.ProductClass, ServiceState.Data.SerialNumber.ProductID));
                    deviceMenuGrp.Add(newlistItem);
                }
                callback?.Invoke(this, deviceMenuGrp);
            };
            if (errorOccurred != null) AddErrorCallback(deviceCommand, errorOccurred);
            // Clearing happens after the handlers are attached but before sending, so only
            // responses to this request end up in the list.
            Cache.ServicePropertyHistory.Clear();
            SendCommandsForObserver(deviceCommand);
        }

        public override void ExecuteSignalButton(DisplayButton button, Action<IBluetoothService> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var command = new DeviceCommand(DeviceAction.BLUECONTROL_SIGNAL, button);
            AddErrorCallback(command, errorOccurred);
            AddCommandexecutedCallback(command, callback);
            SendCommandsForObserver(command);
        }

        /// <summary>
        /// CONTROL_UNIT selects the control unit read, and every other SoftwareVersion value
        /// selects the display read.
        /// </summary>
        public override void GetSerialNumber(Action<IBluetoothService, string> callback = null, SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            DeviceCommand command = null;
            if (softwareVersion == SoftwareVersion.CONTROL_UNIT)
            {
                command = new DeviceCommand(DeviceAction.BLUECONTROL_READ_SERIAL_NUMBER);
            }else
            {
                command = new DeviceCommand(DeviceAction.BLUECONTROL_READ_SERIAL_NUMBER_DISPLAY);
            }
            command.OnComplete += (sender, e) =>
            {
                // StringNotification is a shared cache slot that other string reads also fill, so
                // it is read at completion, before another such read can overwrite it.
                callback?.Invoke(this, Cache.StringNotification);
            };
            AddErrorCallback(command, errorOccurred);
            SendCommandsForObserver(command);
        }

        /// <summary>
        /// Uses the same selection and result slot as GetSerialNumber, but with the SAP
        /// manufacturer number actions.
        /// </summary>
        public override void GetSAPManufacturerNumber(Action<IBluetoothService, string> callback = null, SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            DeviceCommand command = null;
            if (softwareVersion == SoftwareVersion.CONTROL_UNIT)
            {
                command = new DeviceCommand(DeviceAction.BLUECONTROL_READ_SAP_MANUFACTURER_NUMBER_STRG);
            }
            else
            {
                command = new DeviceCommand(DeviceAction.BLUECONTROL_READ_SAP_MANUFACTURER_NUMBER_DISPLAY);
            }
            command.OnComplete += (sender, e) =>
            {
                callback?.Invoke(this, Cache.StringNotification);
            };
            AddErrorCallback(command, errorOccurred);
            SendCommandsForObserver(command);
        }

        /// <summary>
        /// The result is taken from Cache.SoftwareVersionForDevice, the slot this command's
        /// response fills.
        /// </summary>
        public override void GetEENumberForControlUnit(Action<IBluetoothService, string> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var command = new DeviceCommand(DeviceAction.BLUECONTROL_EENUMBER_BUILDGROUP_CONTROL_UNIT);
            AddErrorCallback(command, errorOccurred);
            command.OnComplete += (sender, e) =>
            {
                var textEE = Cache.SoftwareVersionForDevice;
                callback?.Invoke(this, textEE);
            };

            SendCommandsForObserver(command);
        }

        public override void GetDailyRides(Action<IBluetoothService, List<IDailyRides>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            var command = new DeviceCommand(DeviceAction.BLUECONTROL_READ_DAILY_RIDES);
            AddErrorCallback(command, errorOccurred);
            // The cache is cleared before sending, and each cached pair becomes one
            // ServiceDailyRides with the shared timestamp flag.
            Cache.DailyRides?.Clear();
            command.OnComplete += (sender, e) =>
            {
                var list = new List<IDailyRides>();
                foreach (var item in Cache.DailyRides)
                {
                    var dailyRides = new ServiceDailyRides(item.Item1, item.Item2, TimeStampVersionValidator.IsTimeStampWithLastMonthError(ServiceState.Data.SerialNumber.ProductClass, ServiceState.Data.SerialNumber.ProductID));
                    list.Add(dailyRides);
                }
                callback?.Invoke(this, list);
            };
            SendCommandsForObserver(command);
        }

        public override void RaiseErrorEvent(DeviceCommand deviceCommand, ErrorReport error)
        {
            OnErrorOccured(this, deviceCommand, error);
        }

        /// <summary>
        /// Translates cache property-change notifications into the typed events, choosing by
        /// property name. Any other property name is ignored. Each branch reads the cache value at
        /// the time the notification arrives.
        /// </summary>
        private void HandleDeviceEvents(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IOCache.DriveType))
            {
                var ev = new BlueControlDriveDirectionEventArgs(Cache.DriveType);
                OnBlueControlDeviceDirectionEvent?.Invoke(this, ev);
            }
            else if (e.PropertyName == nameof(IOCache.ErrorEvent))
            {
                var ev = new BlueControlDeviceErrorEventArgs(Cache.ErrorEvent.errorId, Cache.ErrorEvent.remainingTime);
                OnBlueControlDeviceErrorEvent?.Invoke(this, ev);
            }
            else if (e.PropertyName == nameof(IOCache.SystemInfo))
            {
                var ev = new BlueControlSystemInfoArgs(Cache.SystemInfo.Item1, Cache.SystemInfo.Item2);
                OnBlueControlSystemInfoEvent?.Invoke(this, ev);
            }
            else if (e.PropertyName == nameof(IOCache.SequenceEventState))
            {
                OnBlueControlSequenceEventStateChanged?.Invoke(this, Cache.SequenceEventState);
            }
        }

        /// <summary>
        /// These overrides tell the base class which BLUECONTROL action to use for each generic
        /// operation. RefreshProperties, for example, relies on GetPropertiesAction and
        /// GetSelectedPropertiesAction.
        /// </summary>
        protected internal override DeviceAction SoftwareVersionDisplayAction => DeviceAction.BLUECONTROL_SOFTWARE_VERSION_DISPLAY;
        protected internal override DeviceAction SoftwareVersionControlUnitAction => DeviceAction.BLUECONTROL_SOFTWARE_VERSION_STRG;
        protected internal override DeviceAction ServiceDataAction => DeviceAction.BLUECONTROL_READ_SERVICE_DATA;
        protected internal override DeviceAction ReadServiceErrorsAction => DeviceAction.BLUECONTROL_READ_ERROR_DATA;
        protected internal override DeviceAction SetPropertiesAction => DeviceAction.BLUECONTROL_SET_PROPERTIES;
        protected internal override DeviceAction GetPropertiesAction => DeviceAction.BLUECONTROL_READ_PROPERTIES;
        protected internal override DeviceAction GetSelectedPropertiesAction => DeviceAction.BLUECONTROL_READ_SELECTED_PROPERTIES;
        /// <summary>
        /// Production data has no action for this device, so reading either of these two properties
        /// throws NotSupportedException.
        /// </summary>
        protected internal override DeviceAction ProductionDataDisplay => throw new NotSupportedException();


        protected internal override DeviceAction ProductionDataControlUnit => throw new NotSupportedException();

        /// <summary>
        /// Attaches a one-shot completion handler that sets DeviceMode and then notifies the
        /// caller, so the callback already sees the new mode.
        /// </summary>
        private void AddCommandexecutedCallbackWithDeviceMode(DeviceCommand cmd, Action<IBluetoothService> commandExecuted, ServiceMode mode)
        {
            // The handler variable is declared before the lambda so that the lambda can remove
            // itself. Without that, a repeated OnComplete would set the mode and call the caller
            // again.
            EventHandler completeHandler = null;
            completeHandler = (sender, e) =>
            {
                cmd.OnComplete -= completeHandler;
                DeviceMode = mode;
                commandExecuted?.Invoke(this);
            };
            cmd.OnComplete += completeHandler;
        }
    }
}
