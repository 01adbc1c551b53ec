/*
 * Drives one kind of Bluetooth device through DeviceCommand objects. Each public operation builds
 * one or more commands, attaches the caller's success and error callbacks, and hands them to
 * SendCommandsForObserver. Replies arrive through Cache, so most operations clear the matching
 * cache area before sending and read it back when the command completes. The constructors fill
 * GrantedActions and choose an EngineType from the serial number's product class and ID. The
 * overridden properties near the end supply the base class with the DeviceAction for each version,
 * service-data, property and production-data request.
 */
using System;
using System.Collections.Generic;
using UTIL.StateReportHandling;
using PAL.RemoteDevices;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info;
using SAL.BlueConnect.API.Keys;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.IO.Router;

namespace SAL.BlueConnect.API.Devices
{
    /// <summary>
    /// High Language Backend for a Telnotra device
    /// </summary>
    public sealed class TelnoTraService : BaseBluetoothService
    {
        /// <summary>
        /// The empty delegate lets OnErrorOccured be invoked directly, as RaiseErrorEvent and
        /// ExecuteChannel do, without a null check when nobody has subscribed.
        /// </summary>
        public override event Action<IBluetoothService, DeviceCommand, ErrorReport> OnErrorOccured = delegate { };

        #region Constructor
        
        /// <summary>
        /// Initializes the workflow with a <see cref="SerialNumber"/>
        /// </summary>
        /// <param name="serialNumber">a serial number object for this device</param>
        internal TelnoTraService(SerialNumber serialNumber) : base(serialNumber)
        {
        }

        /// <summary>
        /// Initializes the workflow with a <see cref="RemoteDevice"/>
        /// </summary>
        /// <param name="dataCache">data cache for this service</param>
        /// <param name="remoteDevice">External Bluetooth peripheral</param>
        internal TelnoTraService(IOCache dataCache, RemoteDevice remoteDevice) : base(dataCache, remoteDevice)
        {
            // GetPossibleActionsForDevice reads IsWeltario, IsIndustry and the serial number's
            // ProductID, so the base constructor must already have filled ServiceState before this
            // runs.
            GrantedActions = GetPossibleActionsForDevice();
            // Product class 0x02 selects by ID, with 0x01 and 0x11 each mapping to their own
            // engine type, and class 0x03 with ID 0x01 maps to a third. Every other class falls to
            // Default. A class 0x02 device with any other ID matches neither inner check, so
            // Engine keeps the value it had before this constructor ran.
            if (ServiceState.Data.SerialNumber.ProductClass == 0x02)
            {
                if (ServiceState.Data.SerialNumber.ProductID == 0x01)
                {
                    Engine = EngineType.GTA4_E;
                }
                if (ServiceState.Data.SerialNumber.ProductID == 0x11)
                {
                    Engine = EngineType.ROLLMATIC2_E;
                }
            }
            else if (ServiceState.Data.SerialNumber.ProductClass == 0x03 &&
                     ServiceState.Data.SerialNumber.ProductID == 0x01)
            {
                Engine = EngineType.STRG560;
            }
            else
            {
                Engine = EngineType.Default;
            }
        }

        /// <summary>
        /// Initializes the workflow with a <see cref="RemoteDevice"/>
        /// </summary>
        /// <param name="dataCache">data cache for this service</param>
        /// <param name="advertisement">a byte stream from the beacon</param>
        internal TelnoTraService(IOCache dataCache, byte[] advertisement) : base(dataCache, advertisement)
        {
            GrantedActions = GetPossibleActionsForDevice();
            // Only class 0x02 with ID 0x01 and class 0x03 with ID 0x01 are recognized on this
            // path. A class 0x02, ID 0x11 device therefore gets Default here, unlike in the
            // RemoteDevice constructor.
            if (ServiceState.Data.SerialNumber.ProductClass == 0x02 &&
                ServiceState.Data.SerialNumber.ProductID == 0x01)
            {
                Engine = EngineType.GTA4_E;
            }
            else if (ServiceState.Data.SerialNumber.ProductClass == 0x03 &&
                     ServiceState.Data.SerialNumber.ProductID == 0x01)
            {
                Engine = EngineType.STRG560;
            }
            else
            {
                Engine = EngineType.Default;
            }
        }
        
        #endregion
        
        #region public functions

        public override void RefreshProperties(Action<IBluetoothService, DeviceProperties> callback = null, Action<DeviceCommand, ErrorReport> errorOccured = null, List<byte> selectedDeviceProperties = null)
        {
            // Selected reads are used only when a non-empty list is given and the device is not
            // IsWeltario. Otherwise the full property set is read, so an empty list behaves like null.
            if (selectedDeviceProperties != null && selectedDeviceProperties.Count > 0 && !IsWeltario)
            {
                // Splits the requested property bytes into commands of at most four bytes each.
                // For example, 10 bytes give commands of 4, 4 and 2 bytes, and exactly 4 bytes
                // give a single command.
                var selectedPropertiesList = new List<byte>();
                var partsCount = 0;
                var getDevicePropertiesCommands = new List<DeviceCommand>();
                foreach (var property in selectedDeviceProperties)
                {
                    // The check runs before the current byte is added, so a full group of four is
                    // flushed only when a fifth byte arrives. The leftover group, which always has
                    // between 1 and 4 bytes, is sent by the final command below.
                    if (partsCount != 0 && partsCount % 4 == 0)
                    {
                        // The group goes to the command as a new list because
                        // selectedPropertiesList is cleared and refilled for the next group.
                        // Clearing it therefore cannot empty the bytes already handed to this
                        // command.
                        var propertyArray = new List<byte>(selectedPropertiesList);
                        var cmd = DeviceCommand.GetSelectedProperties(GetSelectedPropertiesAction, propertyArray);
                        if (errorOccured != null)
                        {
                            AddErrorCallback(cmd, errorOccured);
                        }

                        getDevicePropertiesCommands.Add(cmd);
                        selectedPropertiesList.Clear();
                    }
                    selectedPropertiesList.Add(property);
                    //Increase helper
                    partsCount++;
                }

                // Only this last command carries the success callback, so the caller is notified
                // once for the whole batch. Each command, including the earlier ones, gets its own
                // copy of the error callback.
                var command = DeviceCommand.GetSelectedProperties(GetSelectedPropertiesAction, selectedPropertiesList, obj =>
                {
                    callback?.Invoke(this, GetProperties());
                });
                if (errorOccured != null)
                {
                    AddErrorCallback(command, errorOccured);
                }
                getDevicePropertiesCommands.Add(command);
                // The property cache is emptied just before sending, so values from an earlier
                // refresh cannot mix into this read.
                Cache.DeviceProperties.Clear();
                SendCommandsForObserver(getDevicePropertiesCommands.ToArray());
                return;
            }
            // Full read: one GET_PROPERTIES command replaces the chunked selected reads.
            var cmdGetProperties = DeviceCommand.GetProperties(GetPropertiesAction, obj => { callback?.Invoke(this, GetProperties()); });
            if (errorOccured != null)
            {
                AddErrorCallback(cmdGetProperties, errorOccured);
            }

            Cache.DeviceProperties.Clear();
            SendCommandsForObserver(new[] {cmdGetProperties});
        }

        /// <inheritdoc />
        public override void RaiseErrorEvent(DeviceCommand deviceCommand, ErrorReport error)
        {
            OnErrorOccured(this, deviceCommand, error);
        }
        
        /// <inheritdoc />
        public override void GetBlockedUser(Action<IBluetoothService, BlockedUsers> callback = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            // The block list is rebuilt from Cache when the command completes, so the cache is
            // cleared first to drop entries from a previous request.
            Cache.BlockedUsernames.Clear();
            var cmd = DeviceCommand.GetBlockList(obj =>
            {
                var blockedUser = new BlockedUsers();
                foreach (var item in Cache.BlockedUsernames)
                {
                    // Each cached entry is a three-part tuple whose items are passed in order to
                    // the BlockedUser constructor.
                    blockedUser.Add(new BlockedUser(item.Item1, item.Item2, item.Item3));
                }

                callback?.Invoke(this, blockedUser);
            });
            
            if (errorOccured != null)
            {
                AddErrorCallback(cmd, errorOccured);
            }
            SendCommandsForObserver(new[] { cmd });
        }
        
        /// <inheritdoc />
        public override void SetDeviceTime(Action<IBluetoothService> setDeviceTimeExecuted = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            // IsWeltario devices use the plain clock command. All others get the variant that also
            // carries a time zone.
            var cmd = DeviceCommand.SetClock(null);
            if (!IsWeltario)
            {
                cmd = DeviceCommand.SetClockWithTimeZone(null);
            }

            if (setDeviceTimeExecuted != null)
            {
                AddCommandexecutedCallback(cmd, setDeviceTimeExecuted);
            }

            if (errorOccured != null)
            {
                AddErrorCallback(cmd, errorOccured);
            }
            SendCommandsForObserver(new[] { cmd });
        }

        /// <inheritdoc />
        public override void GetDeviceTime(Action<DateTime, short> OnDeviceTimeReceived, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            // As with SetDeviceTime, non-IsWeltario devices read the clock together with its time zone.
            var cmd = DeviceCommand.GetClock();
            if (!IsWeltario)
            {
                cmd = DeviceCommand.GetClockTimezone(null);
            }
            if (OnDeviceTimeReceived != null)
            {
                AddDeviceTimeCallback(cmd, OnDeviceTimeReceived);
            }
            if (errorOccured != null)
            {
                AddErrorCallback(cmd, errorOccured);
            }
            SendCommandsForObserver(new[] { cmd });
        }

        /// <summary>
        /// Wraps the caller's callback so that it receives a DateTime and offset decoded from Cache
        /// instead of raw cache values.
        /// </summary>
        void AddDeviceTimeCallback(DeviceCommand cmd, Action<DateTime, short> deviceTime)
        {
            EventHandler completeHandler = null;
            // The handler unsubscribes itself first, so it fires at most once even if the command
            // raises OnComplete again.
            completeHandler = delegate
            {
                //cast the deviceTime back to valid time
                cmd.OnComplete -= completeHandler;
                var deviceTimeInSeconds = Cache.DeviceTime;
                DateTime utcTime;
                // Cache.DeviceTime is taken as seconds since 1970-01-01 UTC. For example, 86400
                // becomes 1970-01-02 00:00 UTC and is then converted to the machine's local time.
                var dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                dtDateTime = dtDateTime.AddSeconds(deviceTimeInSeconds);
                //Converting UTC to Local Time
                utcTime = dtDateTime.ToLocalTime();
                // The value passed is local time despite the variable's name.
                // Cache.DeviceTimeUtcOffset is passed unchanged as the second argument.
                deviceTime?.Invoke(utcTime, Cache.DeviceTimeUtcOffset);
            };
            cmd.OnComplete += completeHandler;
        }
        /// <inheritdoc />
        public override void GetDeviceLogList(Action<IBluetoothService, DeviceLog> callback = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            // The null-conditional clear tolerates a missing log cache here, but the completion
            // handler below enumerates Cache.DeviceLog directly.
            Cache.DeviceLog?.Clear();
            var cmd = DeviceCommand.GetLog(obj =>
            {
                // The callback fires only when the completed command reports GET_LOG as its
                // action. For any other action the caller is never called back.
                if (obj.Action == DeviceAction.GET_LOG)
                {
                    //Build Logging
                    var deviceLog = new DeviceLog();
                    //Fill data
                    foreach (Dictionary<string, object> entry in Cache.DeviceLog)
                    {
                        // Each log entry must hold the keys logTag, timeStamp and logData. Convert
                        // throws if a value does not fit a ushort or uint, and the cast throws if
                        // logData is not a byte array.
                        var logtag = Convert.ToUInt16(entry["logTag"]);
                        var timestamp = Convert.ToUInt32(entry["timeStamp"]);
                        var logData = (byte[]) entry["logData"];
                        deviceLog.Add(new DeviceLogEntry(logtag, timestamp, logData));
                    }
                    callback?.Invoke(this, deviceLog);
                }
            });
            if (errorOccured != null)
            {
                AddErrorCallback(cmd, errorOccured);
            }
            SendCommandsForObserver(new[] {cmd});
        }
        
        /// <inheritdoc />
        public override void FactoryReset(Action<IBluetoothService> callback = null)
        {
            // Unlike the other operations, a factory reset takes no error callback, so failures
            // reach the caller only through whatever the command itself reports.
            var cmd = DeviceCommand.FactoryReset(delegate
            {
                callback?.Invoke(this);
            });
            SendCommandsForObserver(new[] {cmd});
        }
        
        /// <inheritdoc />
        public override void ExecuteChannel(DeviceAction Channel, AuthenticationKey key, Action<IBluetoothService> channelExecuted = null, Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            // The channel command carries the caller's authentication key.
            var cmd = new DeviceCommand(Channel)
            {
                Key = key
            };
            // Failures on a channel command always raise the OnErrorOccured event, in addition to
            // any errorOccured callback attached below.
            cmd.OnCommandFailed += (sender, e) => { OnErrorOccured(this, e.Command, e.Error); };
            new IOActionSequence(RemoteDevice, new [] {cmd});
                
            if (channelExecuted != null)
            {
                AddCommandexecutedCallback(cmd, channelExecuted);
            }
            if (errorOccured != null)
            {
                AddErrorCallback(cmd, errorOccured);
            }

            // For a channel outside GrantedChannels, the caller's error callback is invoked at
            // once with ChannelNotSupported and the method returns without sending the command.
            if (!GrantedChannels.Contains(Channel))
            {
                errorOccured?.Invoke(cmd, new ErrorReport(ErrorCodes.ApplicationError.ChannelNotSupported, $"Channel {Channel.ToString()} not supported"));
                return;
            }
            SendCommandsForObserver(new[] {cmd});      
        }

        /// <inheritdoc />
        public override void GetRootNames(Action<IBluetoothService, List<string>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            // Clears the name cache so the list handed to the callback holds only names from this
            // request.
            Cache.NamesList?.Clear();
            var change = new DeviceCommand(DeviceAction.ROOT_NAMES);
            AddErrorCallback(change, errorOccurred);
            change.OnComplete += (sender, e) =>
            {
                // The callback receives Cache.NamesList itself rather than a copy.
                callback?.Invoke(this, Cache.NamesList);
            };
            SendCommandsForObserver(new []
            {
                change
            });
        }
        
        #endregion
        
        #region private functions

        /// <summary>
        /// Returns all actions, this device can execute in PREPARED mode
        /// </summary>
        /// <returns></returns>
        protected override List<DeviceAction> GetPossibleActionsForDevice()
        {
            // The list always holds 13 shared actions. An IsWeltario device adds two channels, for
            // 15 in all. An IsIndustry or ProductID 1 device adds five channels plus the two
            // service reads, for 20. Any other device adds six channels plus the two service
            // reads, for 21.
            var possibleActions = new List<DeviceAction>();
            possibleActions.Add(DeviceAction.GET_LOG);
            possibleActions.Add(DeviceAction.SET_CLOCK);
            possibleActions.Add(DeviceAction.GET_CLOCK);
            // IsWeltario is checked first, so an IsWeltario device gets two channels even if it is also
            // IsIndustry or has ProductID 1.
            if (IsWeltario)
            {
                possibleActions.Add(DeviceAction.CHANNEL_1);
                possibleActions.Add(DeviceAction.CHANNEL_2);
            }
            else if (IsIndustry || ServiceState.Data.SerialNumber.ProductID == 1)
            {
                possibleActions.Add(DeviceAction.CHANNEL_1);
                possibleActions.Add(DeviceAction.CHANNEL_2);
                possibleActions.Add(DeviceAction.CHANNEL_3);
                possibleActions.Add(DeviceAction.CHANNEL_4);
                possibleActions.Add(DeviceAction.CHANNEL_5);
                possibleActions.Add(DeviceAction.READ_SERVICE_DATA);
                possibleActions.Add(DeviceAction.READ_SERVICE_ERRORS);
            }
            else
            {
                possibleActions.Add(DeviceAction.CHANNEL_1);
                possibleActions.Add(DeviceAction.CHANNEL_2);
                possibleActions.Add(DeviceAction.CHANNEL_3);
                possibleActions.Add(DeviceAction.CHANNEL_4);
                possibleActions.Add(DeviceAction.CHANNEL_5);
                possibleActions.Add(DeviceAction.CHANNEL_6);
                possibleActions.Add(DeviceAction.READ_SERVICE_DATA);
                possibleActions.Add(DeviceAction.READ_SERVICE_ERRORS);
            }
            possibleActions.Add(DeviceAction.GET_BLOCKLIST);
            possibleActions.Add(DeviceAction.BLOCK_ROOT);
            possibleActions.Add(DeviceAction.BLOCK_USER);
            possibleActions.Add(DeviceAction.SOFTWARE_VERSION);
            possibleActions.Add(DeviceAction.BLOCK_OTK);
            possibleActions.Add(DeviceAction.REBOOT);
            possibleActions.Add(DeviceAction.FACTORY_RESET);
            possibleActions.Add(DeviceAction.SET_PROPERTIES);
            possibleActions.Add(DeviceAction.GET_PROPERTIES);
            possibleActions.Add(DeviceAction.SET_REGISTER_KEY);
            return possibleActions;
        }

        /// <inheritdoc />
        protected override void AddCommandexecutedCallback(DeviceCommand cmd, Action<IBluetoothService> commandExecuted, IOActionSequence sequence = null)
        {
            // The handler removes itself before calling back, so commandExecuted runs at most once
            // per command. The sequence parameter is not used in this override.
            EventHandler completeHandler = null;
            completeHandler = delegate
            {
                cmd.OnComplete -= completeHandler;
                commandExecuted?.Invoke(this);
            };
            cmd.OnComplete += completeHandler;
        }
        #endregion

        #region Version

        /// <summary>
        /// Override this for a bridge/display service
        /// </summary>
        protected internal override DeviceAction SoftwareVersionDisplayAction => DeviceAction.SOFTWARE_VERSION_DISPLAY;
        
        /// <summary>
        /// Override this for a bridge/display service
        /// </summary>
        protected internal override DeviceAction SoftwareVersionControlUnitAction => DeviceAction.SOFTWARE_VERSION_STRG;

        #endregion

        #region ServiceData

        /// <summary>
        /// Override this for a bridge/display service
        /// </summary>
        protected internal override DeviceAction ServiceDataAction => DeviceAction.READ_SERVICE_DATA;
        
        /// <summary>
        /// Override this for a bridge/display service
        /// </summary>
        protected internal override DeviceAction ReadServiceErrorsAction => DeviceAction.READ_SERVICE_ERRORS;

        #endregion

        /// <summary>
        /// RefreshProperties takes the action for full and selected property reads from these two
        /// overrides that follow this one.
        /// </summary>
        protected internal override DeviceAction SetPropertiesAction => DeviceAction.SET_PROPERTIES;

        protected internal override DeviceAction GetPropertiesAction => DeviceAction.GET_PROPERTIES;
        
        protected internal override DeviceAction GetSelectedPropertiesAction => DeviceAction.GET_SELECTED_PROPERTIES;

        #region ProductionData

        /// <inheritdoc />
        protected internal override DeviceAction ProductionDataDisplay => DeviceAction.READ_PRODUCTION_DATA_DISPLAY;

        /// <inheritdoc />
        protected internal override DeviceAction ProductionDataControlUnit => DeviceAction.READ_PRODUCTION_DATA_STRG;

        #endregion
    }
}
