/*
 * Builds commands for a Bluetooth device, each pairing a DeviceAction with optional payload data
 * and, for key registration, a key. Static factory methods create a command and can attach a
 * success callback and, for some actions, an error callback. Each callback is wrapped in a handler
 * that removes itself the first time it fires. The internal dispatch methods raise OnComplete or
 * OnCommandFailed after the command has run, which triggers those callbacks. Failure events carry
 * the failing command in DeviceCommandErrorEventArgs, and DeviceEventArgs carries a device for
 * device-level events.
 */
using System;
using UTIL.StateReportHandling;
using UTIL.Logging;
using SAL.BlueConnect.API.Keys;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace SAL.BlueConnect.API.Devices
{
    /// <summary>
    /// A command for a bluetooth device.<br/>
    /// The event will be dispatched if the command has been executed. After that, the device has to be asked for a new status.
    /// </summary>
    public class DeviceCommand
    {

        /// <summary>
        /// Starts with a no-op handler, so the event is never null and dispatchComandComplete can
        /// raise it without a null check. The no-op also stays subscribed after every callback
        /// handler has removed itself.
        /// </summary>
        public event EventHandler OnComplete = (a, b) => {};

        /// <summary>
        /// Starts with a no-op handler for the same reason, so dispatchCommandFailed can always
        /// raise it.
        /// </summary>
        public event EventHandler<DeviceCommandErrorEventArgs> OnCommandFailed = (a, b) => {};

        /// <summary>
        /// One instance shared by every caller, with action UNKNOWN and no data. Handlers added to
        /// it are shared as well.
        /// </summary>
        public static readonly DeviceCommand Empty = new DeviceCommand(DeviceAction.UNKNOWN);

        /// <summary>
        /// Set only by RegisterKey and RegisterKeyForDerivedRoot here. It stays null for every
        /// other factory.
        /// </summary>
        public AuthenticationKey Key;

        /// <summary>
        /// The action to take.
        /// </summary>
        public DeviceAction Action { get; internal set; }

        /// <summary>
        /// A value that will travel with the device command. Depending on the command, this value is used to execute the command. Sometimes it just travels along. 
        /// </summary>
        public object DeviceCommandData { get; private set; }

        /// <summary>
        /// Creates a new instance of <see cref="DeviceCommand" />.
        /// </summary>
        public DeviceCommand(DeviceAction action, object commandData = null) {
            Action = action;
            DeviceCommandData = commandData;
        }


        /// <summary>
        /// Produces the same CHANNEL_1 action as ToggleRelais1, but cannot attach an error
        /// callback.
        /// </summary>
        public static DeviceCommand Control(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.CHANNEL_1);

            if(callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand DFUReset(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.DFU_RESET);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand FactoryReset(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.FACTORY_RESET);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand GetBlockList(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.GET_BLOCKLIST);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand GetClock(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.GET_CLOCK);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand GetClockTimezone(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.GET_CLOCK_TIMEZONE);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand GetLog(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.GET_LOG);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand GetRootNames(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.ROOT_NAMES);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand GetSoftwareVersion(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.SOFTWARE_VERSION);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand Reboot(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.REBOOT);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand SetClock(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.SET_CLOCK);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        /// <summary>
        /// New version of time sync, which takes the timezone offset too.
        /// </summary>
        public static DeviceCommand SetClockWithTimeZone(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.SET_CLOCK_TIMEZONE);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        /// <summary>
        /// Builds the command exactly as GetSelectedProperties does. The caller picks the action
        /// and supplies the payload that goes with it.
        /// </summary>
        public static DeviceCommand SetProperties(DeviceAction action, object deviceCommandData, Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(action, deviceCommandData);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        /// <summary>
        /// Carries no payload, so DeviceCommandData stays null.
        /// </summary>
        public static DeviceCommand GetProperties(DeviceAction action, Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(action);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand GetMenuHistory(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.BLUECONTROL_READ_MENU_HISTORY);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand GetSelectedProperties(DeviceAction action,object deviceCommandData, Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(action, deviceCommandData);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        /// <summary>
        /// Both callbacks are optional. A null argument attaches nothing, and the related event
        /// then reaches only its built-in no-op.
        /// </summary>
        public static DeviceCommand ToggleRelais1(Action<DeviceCommand> callback = null, Action<ErrorEventArgs> errorCallback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.CHANNEL_1);

            if (callback != null) _addCallback(cmd, callback);
            if (errorCallback != null) _addErrorCallback(cmd, errorCallback);

            return cmd;
        }
        public static DeviceCommand ToggleRelais2(Action<DeviceCommand> callback = null, Action<ErrorEventArgs> errorCallback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.CHANNEL_2);

            if (callback != null) _addCallback(cmd, callback);
            if (errorCallback != null) _addErrorCallback(cmd, errorCallback);

            return cmd;
        }

        /// <summary>
        /// Reads the serial number through device.BluetoothService.ServiceState.Data.SerialNumber.
        /// A null anywhere in that chain throws NullReferenceException before the command exists.
        /// </summary>
        public static DeviceCommand RegisterKey(IDevice device, byte[] publicKey, Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.SET_REGISTER_KEY);

            // The key is stamped with DateTime.Now, which is local time rather than UTC.
            cmd.Key = new PublicRegistrationKey(
                new KeyInfo()
                {
                    Device = device.DeviceId,
                    DeviceSerialNo = device.BluetoothService.ServiceState.Data.SerialNumber.DeviceSerialNo
                }, DateTime.Now, publicKey);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        /// <summary>
        /// Builds a RegisterKey rather than the PublicRegistrationKey used by the public
        /// RegisterKey factory. It also sends the root access key along as the command data.
        /// </summary>
        internal static DeviceCommand RegisterKeyForDerivedRoot(IDevice device, byte[] publicKey, RootAccessKey rootAccessKey, Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.SET_REGISTER_KEY);

            cmd.Key = new RegisterKey(
                new KeyInfo()
                {
                    Device = device.DeviceId,
                    DeviceSerialNo = device.BluetoothService.ServiceState.Data.SerialNumber.DeviceSerialNo
                }, DateTime.Now, publicKey);
            // The setter is private, but this static method belongs to the same class, so it can
            // assign the payload after construction.
            cmd.DeviceCommandData = rootAccessKey;

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        public static DeviceCommand BeginInitialStartUp(Action<DeviceCommand> callback = null, Action<ErrorEventArgs> errorCallback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.BLUECONTROL_START_INITIAL_START_UP);

            if (callback != null) _addCallback(cmd, callback);
            if (errorCallback != null) _addErrorCallback(cmd, errorCallback);

            return cmd;
        }

        public static DeviceCommand FinishInitialStartUp(Action<DeviceCommand> callback = null, Action<ErrorEventArgs> errorCallback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.BLUECONTROL_STOP_INITIAL_START_UP);

            if (callback != null) _addCallback(cmd, callback);
            if (errorCallback != null) _addErrorCallback(cmd, errorCallback);

            return cmd;
        }

        public static DeviceCommand ContinueInitialStartUp(Action<DeviceCommand> callback = null, Action<ErrorEventArgs> errorCallback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.BLUECONTROL_CONTINUE_INITIAL_START_UP);

            if (callback != null) _addCallback(cmd, callback);
            if (errorCallback != null) _addErrorCallback(cmd, errorCallback);

            return cmd;
        }

        /// <summary>
        /// The id is boxed as a uint, so a consumer must unbox it as uint. Unboxing it as int
        /// throws InvalidCastException.
        /// </summary>
        public static DeviceCommand BeginServiceMaintenance(uint blueControlId, Action<DeviceCommand> callback = null, Action<ErrorEventArgs> errorCallback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.BLUECONTROL_START_SERVICE_MAINTENANCE, blueControlId);

            if (callback != null) _addCallback(cmd, callback);
            if (errorCallback != null) _addErrorCallback(cmd, errorCallback);

            return cmd;
        }

        public static DeviceCommand FinishServiceMaintenance(uint blueControlId, Action<DeviceCommand> callback = null, Action<ErrorEventArgs> errorCallback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.BLUECONTROL_STOP_SERVICE_MAINTENANCE, blueControlId);

            if (callback != null) _addCallback(cmd, callback);
            if (errorCallback != null) _addErrorCallback(cmd, errorCallback);

            return cmd;
        }

        public static DeviceCommand StartLearningTrip(byte menuGroupNumber, short menuValue, Action<DeviceCommand> callback = null, Action<ErrorEventArgs> errorCallback = null)
        {
            // Packs both values into one tuple. For example, group 3 and value 120 give Item1 = 3
            // and Item2 = 120.
            DeviceCommand cmd = new DeviceCommand(DeviceAction.BLUECONTROL_START_SEQUENCE_EVENT, new Tuple<byte, short>(menuGroupNumber, menuValue));

            if (callback != null) _addCallback(cmd, callback);
            if (errorCallback != null) _addErrorCallback(cmd, errorCallback);

            return cmd;
        }

        public static DeviceCommand LearningTripState(Action<DeviceCommand> callback = null, Action<ErrorEventArgs> errorCallback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.BLUECONTROL_LEARNING_TRIP_STATE);

            if (callback != null) _addCallback(cmd, callback);
            if (errorCallback != null) _addErrorCallback(cmd, errorCallback);

            return cmd;
        }

        public static DeviceCommand RegisterRoot(Action<DeviceCommand> callback = null)
        {
            DeviceCommand cmd = new DeviceCommand(DeviceAction.REGISTER_ROOT);

            if (callback != null) _addCallback(cmd, callback);

            return cmd;
        }

        private static void _addCallback(DeviceCommand cmd, Action<DeviceCommand> callback) {
            // Assigned null first so that the lambda below can refer to itself when it
            // unsubscribes.
            EventHandler completeHandler = null;
            completeHandler = (sender, e) =>
            {
                // Detaching before invoking the callback makes it run once. A later dispatch, or
                // one triggered from inside the callback, then reaches only the other handlers.
                cmd.OnComplete -= completeHandler;
                callback(cmd);
            };
            cmd.OnComplete += completeHandler;
        }

        private static void _addErrorCallback(DeviceCommand cmd, Action<ErrorEventArgs> errorCallback) {
            EventHandler<DeviceCommandErrorEventArgs> errorEventHandler = null;
            errorEventHandler = (sender, e) =>
            {
                cmd.OnCommandFailed -= errorEventHandler;
                // The cast always succeeds because DeviceCommandErrorEventArgs derives from
                // ErrorEventArgs. The callback loses typed access to Command, but it can still
                // cast back.
                errorCallback((ErrorEventArgs)e);
            };
            cmd.OnCommandFailed += errorEventHandler;
        }


        internal void dispatchComandComplete()
        {
            Log.Debug("OnCommandComplete");
            // Handlers run synchronously on the calling thread, in subscription order. Each
            // one-shot callback removes itself while this call is in progress.
            OnComplete(this, EventArgs.Empty);
        }

        internal void dispatchCommandFailed(ErrorReport error)
        {
            Log.Debug("OnCommandComplete");
            // Wraps the report together with this command, so a handler can tell which command
            // failed.
            OnCommandFailed(this, new DeviceCommandErrorEventArgs(error, this));
        }


    }

    /// <summary>
    /// Adds the failing command to the error details held by the base ErrorEventArgs.
    /// </summary>
    public class DeviceCommandErrorEventArgs : ErrorEventArgs
    {
        public DeviceCommand Command { get; private set; }

        internal DeviceCommandErrorEventArgs(ErrorReport error, DeviceCommand cmd) : base(error)
        {
            this.Command = cmd;
        }

        /// <summary>
        /// Overload for an IStateReport, for callers that hold a state report rather than an
        /// ErrorReport.
        /// </summary>
        internal DeviceCommandErrorEventArgs(IStateReport error, DeviceCommand cmd) : base(error)
        {
            this.Command = cmd;
        }
    }

    /// <summary>
    /// Event data that carries a single device reference, set once at construction.
    /// </summary>
    public class DeviceEventArgs : EventArgs
    {
        public IDevice Device { get; private set; }

        public DeviceEventArgs(IDevice device)
        {
            this.Device = device;
        }
    }
}
