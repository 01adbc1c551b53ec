/*
 * Wraps one serial remote device and runs a request/response exchange with it. Commands are
 * written as text to TxStream, and JSON answers arriving on RxStream are parsed into
 * BiSecur2Response objects. SendCommandsSync and SendCommandsAsync connect first. For door, light,
 * latch and similar actions they then run a sequence: a mode query, an optional mode switch, the
 * action itself and a closing mode change; any other command is sent on its own. Each sequenced
 * step waits on the shared _onCommandSent event, which the response handler signals after updating
 * the cached _mode and clearing the retry state. Error code 5 on the transmit stream resends the
 * last command once before OnConnectionLost is raised.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SAL.BiSecur2Communication.JSON;
using PAL.RemoteDevices;
using PAL.SeriellStream;
using UTIL.Helper;
using UTIL.StateReportHandling;
using UTIL.EventToTaskWrapper;

namespace SAL.BiSecur2Communication
{
    /// <summary>
    /// Response and error handlers are hooked onto the streams in Device_OnRxReady and
    /// Device_OnTxReady, not in the constructor. Each handler detaches the other's subscription
    /// when it fires.
    /// </summary>
    public class BiSecur2Device : IBiSecur2Device, IDisposable
    {
        #region members

        /// <summary>
        /// Number of resends allowed per command after error code 5. With 1, the first error
        /// resends, and a second error for the same command object raises OnConnectionLost.
        /// </summary>
        private const byte MAX_RETRIES = 1;
        /// <summary>
        /// Milliseconds a sequenced send waits for a response before returning false.
        /// </summary>
        private const int WAIT_FOR_USB_ANSWER = 5000;
        /// <summary>
        /// Milliseconds ConnectToDeviceSync waits for the device's OnConnected event.
        /// </summary>
        private const int WAIT_FOR_DEVICE_CONNECTION = 5000;
        /// <summary>
        /// Signalled by RxStream_OnDataReceived for acknowledging response types. It is reset
        /// before every write, so a signal left from an earlier answer is cleared before the next
        /// wait.
        /// </summary>
        private readonly AutoResetEvent _onCommandSent = new AutoResetEvent(false);
        /// <summary>
        /// Set by Device_OnConnected. As an AutoResetEvent, one connection event releases one
        /// WaitOne call.
        /// </summary>
        private readonly AutoResetEvent _onDeviceConnected = new AutoResetEvent(false);
        private string _deviceName;

        private RemoteDevice _remoteDevice;
        private BiSecur2Mode _mode;

        /// <summary>
        /// Command to resend on error; set to null once any response arrives.
        /// </summary>
        private SuperBiSecur2Command _lastCommand;
        /// <summary>
        /// Pairs the command being retried with how many resends it has had; the default (null, 0)
        /// means no command is tracked.
        /// </summary>
        private KeyValuePair<SuperBiSecur2Command, byte> _maxRetriesForCommand;
        private Queue<SuperBiSecur2Command> _commandQueue;
        /// <summary>
        /// Recreated for each SendCommands call and cancelled on every response and every error.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        #endregion members

        #region properties

        public string DeviceName => _deviceName;
        public bool IsConnected { get;private set; }
        /// <summary>
        /// Used by both connect methods; defaults to 115200 and must be set before connecting to
        /// take effect.
        /// </summary>
        public int Baudrate { get; set; }
        public BiSecur2Mode Mode => _mode;

        #endregion

        #region events

        /// <summary>
        /// Each event starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event EventHandler<SuperBiSecur2Command> OnCommandSendSucceeded = (a, b) => { };
        public event EventHandler<BiSecurErrorEventArgs> OnCommandSendFailed = (a, b) => { };
        public event EventHandler<BiSecur2Response> OnCommandReceived = (a, b) => { };
        public event Action OnConnectionLost = () => { };

        #endregion

        /// <summary>
        /// Internal, so instances are created inside this library, as the explorer does for each
        /// device it finds.
        /// </summary>
        internal BiSecur2Device(RemoteDevice device)
        {
            _commandQueue = new Queue<SuperBiSecur2Command>();
            _deviceName = GetDeviceNameFromId(device.Id);
            _remoteDevice = device;
            Baudrate = 115200;
            _mode = BiSecur2Mode.ReceiverMode;
            _remoteDevice.OnRxReady += new EventHandler(Device_OnRxReady);
            _remoteDevice.OnTxReady += new EventHandler(Device_OnTxReady);
            _remoteDevice.OnConnected += new EventHandler(Device_OnConnected);
            _maxRetriesForCommand = new KeyValuePair<SuperBiSecur2Command, byte>();
        }

        private void Device_OnConnected(object sender, EventArgs e)
        {
            _onDeviceConnected.Set();
        }

        /// <summary>
        /// Reads the 16 bytes of the Guid as ASCII text and trims trailing NUL characters, so a
        /// name padded with zero bytes comes back without the padding. Guid.Empty returns a fixed
        /// placeholder instead.
        /// </summary>
        private string GetDeviceNameFromId(Guid remoteId)
        {
            if (remoteId == Guid.Empty)
            {
                return "NOT NAMED";
            }
            return Encoding.ASCII.GetString(remoteId.ToByteArray()).TrimEnd('\0');
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Subscribes to OnConnected, then calls Connect, and completes when the event fires. There
        /// is no timeout or cancellation, and the result is true whenever the await returns.
        /// </summary>
        public async Task<bool> ConnectToDeviceAsync()
        {
            //Warten bis Gerät bereit ist (rot, grün, gelb LED leuchtet)

            await EventTaskWrapperExtension.FromEvent<EventArgs>()
                     .WithHandlerConversion<EventHandler>(handler => new EventHandler(handler.Invoke))
                     .Start(
                         handler => _remoteDevice.OnConnected += handler,
                         () => _remoteDevice.Connect(Baudrate),
                         handler => _remoteDevice.OnConnected -= handler, CancellationToken.None);

            return true;
        }

        /// <summary>
        /// Connect is always called. The result is false if OnConnected does not arrive within
        /// WAIT_FOR_DEVICE_CONNECTION milliseconds.
        /// </summary>
        public bool ConnectToDeviceSync()
        {
            _remoteDevice.Connect(Baudrate);
            return _onDeviceConnected.WaitOne(WAIT_FOR_DEVICE_CONNECTION);
        }

        /// <summary>
        /// The start action only sets the local flag and does not ask the device to disconnect. The
        /// task completes when the remote device raises OnDisconnected on its own, then returns
        /// true.
        /// </summary>
        public async Task<bool> DisConnectToDeviceAsync()
        {
            bool disConnected = false;

            await EventTaskWrapperExtension.FromEvent<EventArgs>()
                     .WithHandlerConversion<EventHandler>(handler => new EventHandler(handler.Invoke))
                     .Start(
                         handler => _remoteDevice.OnDisconnected += handler,
                         () => disConnected = true,
                         handler => _remoteDevice.OnDisconnected -= handler, CancellationToken.None);

            return disConnected;
        }

        /// <summary>
        /// Connects, then sends only the first of the given commands. Returns false if the
        /// connection wait times out or no command was given, otherwise the result of the chosen
        /// send path.
        /// </summary>
        public bool SendCommandsSync(params SuperBiSecur2Command[] commands)
        {
            bool isConnected = ConnectToDeviceSync();

            if (isConnected)
            {
                // The queue is replaced on each call; commands after the first stay in it and are
                // not sent by this method.
                _commandQueue = new Queue<SuperBiSecur2Command>(commands);
                _cancellationTokenSource = new CancellationTokenSource();

                if (_commandQueue.Count > 0)
                {
                    SuperBiSecur2Command command = _commandQueue.Dequeue();
                    // These eleven actions go through the multi-step sequence. Anything else, such
                    // as a plain mode change, is written directly.
                    if (command.BiSecur2Action.Equals(BiSecur2Action.OPEN_DOOR) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.CLOSE_DOOR) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_LIGHT) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_PARTIAL_OPENING) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_VACATION) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.WRITE_MENUE) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.IMPULSE_BS2) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.MULTIPLE_IMPULSES_BS2) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_VENTILATION_POSITION) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.LOCK_LATCH) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.UNLOCK_LATCH))
                    {
                        // Reference comparison. Passing the same command object again, as the
                        // retry in Device_OnError does, keeps its resend count; any other object
                        // starts at zero.
                        if ((object)command != (object)_lastCommand)
                        {
                            _lastCommand = command;
                            _maxRetriesForCommand = new KeyValuePair<SuperBiSecur2Command, byte>(_lastCommand, 0);
                        }

                        return SendMultipleCommandsSync(command);
                    }
                    else
                    {
                        if ((object)command != (object)_lastCommand)
                        {
                            _lastCommand = command;
                            _maxRetriesForCommand = new KeyValuePair<SuperBiSecur2Command, byte>(_lastCommand, 0);
                        }

                        return SendSingleCommandSync(_cancellationTokenSource, command, RxStream_OnDataReceived, Device_OnError);
                    }
                }
            }

            return false;
        }

        public async Task SendCommandsAsync(params SuperBiSecur2Command[] commands)
        {
            bool isConnected = await ConnectToDeviceAsync();

            if (isConnected)
            {
                _commandQueue = new Queue<SuperBiSecur2Command>(commands);
                _cancellationTokenSource = new CancellationTokenSource();

                if (_commandQueue.Count > 0)
                {
                    SuperBiSecur2Command command = _commandQueue.Dequeue();
                    if (command.BiSecur2Action.Equals(BiSecur2Action.OPEN_DOOR) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.CLOSE_DOOR) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_LIGHT) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_PARTIAL_OPENING) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_VACATION) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.WRITE_MENUE) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.IMPULSE_BS2) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.MULTIPLE_IMPULSES_BS2) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_VENTILATION_POSITION) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.LOCK_LATCH) ||
                        command.BiSecur2Action.Equals(BiSecur2Action.UNLOCK_LATCH))
                    {
                        if ((object)command != (object)_lastCommand)
                        {
                            _lastCommand = command;
                            _maxRetriesForCommand = new KeyValuePair<SuperBiSecur2Command, byte>(_lastCommand, 0);
                        }

                        await SendMultipleCommands(command);
                    }
                    else
                    {
                        if ((object)command != (object)_lastCommand)
                        {
                            _lastCommand = command;
                            _maxRetriesForCommand = new KeyValuePair<SuperBiSecur2Command, byte>(_lastCommand, 0);
                        }

                        await SendSingleCommand(_cancellationTokenSource, command, RxStream_OnDataReceived, Device_OnError);
                    }
                }
            }
        }

        /// <summary>
        /// Steps run in order: GET_MODE so the response handler refreshes _mode, CHANGE_MODE if the
        /// device reported sender mode, the action itself, and a final CHANGE_MODE. The result is
        /// false if any checked step fails to get an answer in time.
        /// </summary>
        private bool SendMultipleCommandsSync(SuperBiSecur2Command command)
        {
            bool success = true;

            // The response handler sets _mode before it signals _onCommandSent, so the check below
            // sees the reported mode. If this wait times out, the cached value is used.
            if (!SendSingleCommandSync(_cancellationTokenSource, SuperBiSecur2Command.GetMode(), RxStream_OnDataReceived, Device_OnError))
            {
                success = false;
            }

            if (_mode == BiSecur2Mode.SenderMode)
            {
                if (!SendSingleCommandSync(_cancellationTokenSource, SuperBiSecur2Command.ChangeMode(), RxStream_OnDataReceived, Device_OnError))
                {
                    success = false;
                }
            }

            // WRITE_MENUE commands carry a string/int/string container and are sent through
            // BiSecur2SendData. The cast throws InvalidCastException for any other container type.
            if (command.BiSecur2Action.Equals(BiSecur2Action.WRITE_MENUE))
            {
                Container<string, int, string> container =
                    ((BiSecur2Command<string, int, string>)command).Container;

                if (!SendSingleCommandSync(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendData(
                    container.Instruction, container.MemberNumber, container.Data), RxStream_OnDataReceived,
                    Device_OnError))
                {
                    success = false;
                }
            }
            else if (command.BiSecur2Action.Equals(BiSecur2Action.MULTIPLE_IMPULSES_BS2))
            {
                // Instruction is read as five two-character hex member numbers, and each is sent
                // with control code 05. For example, "0A0B0C0D0E" gives members 10, 11, 12, 13 and
                // 14, and a shorter string makes Substring throw. The results of these five sends
                // are not added to success.
                Container<bool, bool, int, string> parameter =
                        ((BiSecur2Command<bool, bool, int, string>)command).Container;

                SendSingleCommandSync(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendInstruction(
                    parameter.Remote, parameter.Automatic, Convert.ToInt32(parameter.Instruction.Substring(0, 2), 16), "05"),
                    RxStream_OnDataReceived, Device_OnError);
                SendSingleCommandSync(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendInstruction(
                    parameter.Remote, parameter.Automatic, Convert.ToInt32(parameter.Instruction.Substring(2, 2), 16), "05"),
                    RxStream_OnDataReceived, Device_OnError);
                SendSingleCommandSync(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendInstruction(
                    parameter.Remote, parameter.Automatic, Convert.ToInt32(parameter.Instruction.Substring(4, 2), 16), "05"),
                    RxStream_OnDataReceived, Device_OnError);
                SendSingleCommandSync(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendInstruction(
                    parameter.Remote, parameter.Automatic, Convert.ToInt32(parameter.Instruction.Substring(6, 2), 16), "05"),
                    RxStream_OnDataReceived, Device_OnError);
                SendSingleCommandSync(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendInstruction(
                    parameter.Remote, parameter.Automatic, Convert.ToInt32(parameter.Instruction.Substring(8, 2), 16), "05"),
                    RxStream_OnDataReceived, Device_OnError);
            }
            else
            {
                // The remaining actions map to a fixed control code that is sent to the
                // container's MemberNumber. IMPULSE_BS2 uses the same 05 code as each step of the
                // multiple-impulse branch.
                Container<bool, bool, int, string> parameter =
                    ((BiSecur2Command<bool, bool, int, string>)command).Container;

                string controlCode = string.Empty;
                if (command.BiSecur2Action.Equals(BiSecur2Action.CLOSE_DOOR))
                {
                    controlCode = "00";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.OPEN_DOOR))
                {
                    controlCode = "01";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_LIGHT))
                {
                    controlCode = "02";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_VACATION))
                {
                    controlCode = "03";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_PARTIAL_OPENING))
                {
                    controlCode = "04";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.IMPULSE_BS2))
                {
                    controlCode = "05";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_VENTILATION_POSITION))
                {
                    controlCode = "06";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.LOCK_LATCH))
                {
                    controlCode = "A001";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.UNLOCK_LATCH))
                {
                    controlCode = "A000";
                }

                if (!string.IsNullOrEmpty(controlCode))
                {
                    if (
                    !SendSingleCommandSync(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendInstruction(
                        parameter.Remote, parameter.Automatic, parameter.MemberNumber, controlCode),
                        RxStream_OnDataReceived, Device_OnError))
                    {
                        success = false;
                    }
                }
            }

            // Sent even when earlier steps failed, so the sequence still ends with a mode change.
            if (!SendSingleCommandSync(_cancellationTokenSource, SuperBiSecur2Command.ChangeMode(), RxStream_OnDataReceived, Device_OnError))
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Writes the command's string form and flushes it. Only INSTRUCTION, SEND_DATA, GET_MODE,
        /// CHANGE_MODE and GET_DATA wait for an answer; every other action returns true right after
        /// the flush.
        /// </summary>
        public bool SendSingleCommandSync(CancellationTokenSource cancellationTokenSource, SuperBiSecur2Command command, EventHandler<EventArgs> okHandler, EventHandler<ErrorEventArgs> errorEventHandler)
        {
            _onCommandSent.Reset();
            _remoteDevice.TxStream.Write(command.ToString(), null);
            _remoteDevice.TxStream.Flush();

            if (command.BiSecur2Action != BiSecur2Action.INSTRUCTION && command.BiSecur2Action != BiSecur2Action.SEND_DATA && command.BiSecur2Action != BiSecur2Action.GET_MODE && command.BiSecur2Action != BiSecur2Action.CHANGE_MODE && command.BiSecur2Action != BiSecur2Action.GET_DATA) return true;

            // The signal is also set for SEND_ERROR answers, so true means an answer arrived, not
            // that it reported success. False comes back after WAIT_FOR_USB_ANSWER milliseconds.
            return _onCommandSent.WaitOne(WAIT_FOR_USB_ANSWER);
        }

        /// <summary>
        /// Unlike the sync path, this does not query the mode first and relies on the cached _mode.
        /// Five impulses are sent, and the ventilation and latch actions get their control codes.
        /// </summary>
        private async Task SendMultipleCommands(SuperBiSecur2Command command)
        {
            // _mode here is whatever the last GET_MODE or CHANGE_MODE response set, or
            // ReceiverMode from the constructor if none has arrived.
            if (_mode == BiSecur2Mode.SenderMode)
            {
                //set mode to receiver
                await
                    SendSingleCommand(_cancellationTokenSource, SuperBiSecur2Command.ChangeMode(),
                                      RxStream_OnDataReceived, Device_OnError);
            }

            if (command.BiSecur2Action.Equals(BiSecur2Action.WRITE_MENUE))
            {
                Container<string, int, string> container =
                    ((BiSecur2Command<string, int, string>)command).Container;

                await
                    SendSingleCommand(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendData(
                                          container.Instruction, container.MemberNumber, container.Data), RxStream_OnDataReceived,
                                      Device_OnError);
            }
            else if (command.BiSecur2Action.Equals(BiSecur2Action.MULTIPLE_IMPULSES_BS2))
            {
                Container<bool, bool, int, string> parameter =
                    ((BiSecur2Command<bool, bool, int, string>)command).Container;

                await
                    SendSingleCommand(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendInstruction(
                                          parameter.Remote, parameter.Automatic, Convert.ToInt32(parameter.Instruction.Substring(0, 2), 16), "05"),
                                      RxStream_OnDataReceived, Device_OnError);
                await
                    SendSingleCommand(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendInstruction(
                                          parameter.Remote, parameter.Automatic, Convert.ToInt32(parameter.Instruction.Substring(2, 2), 16), "05"),
                                      RxStream_OnDataReceived, Device_OnError);
                await
                    SendSingleCommand(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendInstruction(
                                          parameter.Remote, parameter.Automatic, Convert.ToInt32(parameter.Instruction.Substring(4, 2), 16), "05"),
                                      RxStream_OnDataReceived, Device_OnError);
                await
                    SendSingleCommand(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendInstruction(
                                          parameter.Remote, parameter.Automatic, Convert.ToInt32(parameter.Instruction.Substring(6, 2), 16), "05"),
                                      RxStream_OnDataReceived, Device_OnError);
                await
                    SendSingleCommand(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendInstruction(
                                          parameter.Remote, parameter.Automatic, Convert.ToInt32(parameter.Instruction.Substring(8, 2), 16), "05"),
                                      RxStream_OnDataReceived, Device_OnError);
            }
            else
            {
                Container<bool, bool, int, string> parameter =
                    ((BiSecur2Command<bool, bool, int, string>)command).Container;

                string controlCode = string.Empty;
                if (command.BiSecur2Action.Equals(BiSecur2Action.CLOSE_DOOR))
                {
                    controlCode = "00";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.OPEN_DOOR))
                {
                    controlCode = "01";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_LIGHT))
                {
                    controlCode = "02";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_VACATION))
                {
                    controlCode = "03";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_PARTIAL_OPENING))
                {
                    controlCode = "04";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.IMPULSE_BS2))
                {
                    controlCode = "05";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.SWITCH_VENTILATION_POSITION))
                {
                    controlCode = "06";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.LOCK_LATCH))
                {
                    controlCode = "A001";
                }
                else if (command.BiSecur2Action.Equals(BiSecur2Action.UNLOCK_LATCH))
                {
                    controlCode = "A000";
                }

                if (!string.IsNullOrEmpty(controlCode))
                {
                    await
                        SendSingleCommand(_cancellationTokenSource, SuperBiSecur2Command.BiSecur2SendInstruction(
                                              parameter.Remote, parameter.Automatic, parameter.MemberNumber, controlCode),
                                          RxStream_OnDataReceived, Device_OnError);
                }
            }

            // Ends with a mode change, as the sync sequence does. The results of the awaited sends
            // are discarded, so callers of SendCommandsAsync learn outcomes only through
            // OnCommandReceived.
            await SendSingleCommand(_cancellationTokenSource, SuperBiSecur2Command.ChangeMode(), RxStream_OnDataReceived, Device_OnError);
        }

        /// <summary>
        /// Same steps as SendSingleCommandSync. It contains no await, so WaitOne blocks the calling
        /// thread for up to WAIT_FOR_USB_ANSWER milliseconds and the returned task is already
        /// complete.
        /// </summary>
        public async Task<bool> SendSingleCommand(CancellationTokenSource cancellationTokenSource, SuperBiSecur2Command command, EventHandler<EventArgs> okHandler, EventHandler<ErrorEventArgs> errorEventHandler)
        {
            _onCommandSent.Reset();
            _remoteDevice.TxStream.Write(command.ToString(), null);
            _remoteDevice.TxStream.Flush();

            if (command.BiSecur2Action != BiSecur2Action.INSTRUCTION && command.BiSecur2Action != BiSecur2Action.SEND_DATA && command.BiSecur2Action != BiSecur2Action.GET_MODE && command.BiSecur2Action != BiSecur2Action.CHANGE_MODE && command.BiSecur2Action != BiSecur2Action.GET_DATA) return true;

            return _onCommandSent.WaitOne(WAIT_FOR_USB_ANSWER);
        }

        /// <summary>
        /// Runs for each data arrival on RxStream. It parses one JSON response, updates the cached
        /// mode, releases a waiting send, raises OnCommandReceived and clears the retry state.
        /// </summary>
        private void RxStream_OnDataReceived(object sender, EventArgs e)
        {
            // Detaches the error handler from TxStream; Device_OnTxReady attaches it again.
            _remoteDevice.TxStream.OnError -= Device_OnError;

            // The sender must be a SeriellStreamComExchange, or the cast throws. Disposing the
            // StreamReader also closes that stream by default.
            using (var sr = new System.IO.StreamReader((SeriellStreamComExchange) sender))
            using (JsonReader reader = new JsonTextReader(sr))
            {
                // Because null values are ignored, JSON nulls leave the constructor defaults in
                // place, such as -1 for MemberNumber.
                JsonSerializer serializer = new JsonSerializer() {NullValueHandling = NullValueHandling.Ignore};
                BiSecur2Response response = serializer.Deserialize<BiSecur2Response>(reader);

                if ((response.Action == BiSecur2Action.CHANGE_MODE) || response.Action == BiSecur2Action.GET_MODE)
                {
                    // Any Data value other than "1" is taken as sender mode.
                    if (response.Data == "1")
                    {
                        _mode = BiSecur2Mode.ReceiverMode;
                    }
                    else
                    {
                        _mode = BiSecur2Mode.SenderMode;
                    }
                }

                // These response types release the send waiting in SendSingleCommandSync or
                // SendSingleCommand.
                if (response.Action == BiSecur2Action.GOT_DATA || response.Action == BiSecur2Action.INSTRUCTION_SENT ||
                     response.Action == BiSecur2Action.DATA_SENT || response.Action == BiSecur2Action.CHANGE_MODE ||
                     response.Action == BiSecur2Action.SEND_ERROR || response.Action == BiSecur2Action.GET_MODE)
                {
                    _onCommandSent.Set();
                }

                OnCommandReceived(this, response);

                // Any response, acknowledging or not, ends retry tracking: _lastCommand becomes
                // null and the counter returns to (null, 0).
                _lastCommand = null;
                _maxRetriesForCommand = new KeyValuePair<SuperBiSecur2Command, byte>();
                // Cancels the source created by the current SendCommands call; the next call
                // creates a new one.
                _cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Handles TxStream errors. It detaches the response handler, which Device_OnRxReady
        /// attaches again, and cancels the current token source. For error code 5 it then either
        /// resends the last command or gives up; other codes end here.
        /// </summary>
        private void Device_OnError(object sender, ErrorEventArgs e)
        {
            _remoteDevice.RxStream.OnDataReceived -= RxStream_OnDataReceived;
            _cancellationTokenSource.Cancel();

            if (e.Error.Code == 5)
            {
                // The limit is reached only if the counted command is the same object as
                // _lastCommand; otherwise the count restarts from this command. With no command to
                // resend, the connection counts as lost.
                if (_lastCommand == null || (_maxRetriesForCommand.Key != null && (object)_maxRetriesForCommand.Key == (object)_lastCommand && _maxRetriesForCommand.Value == BiSecur2Device.MAX_RETRIES))
                {
                    OnConnectionLost();
                }
                else
                {
                    // Trace with MAX_RETRIES 1: the first error finds count 0, stores 1 and
                    // resends. SendCommandsAsync sees the same object and keeps the count, so a
                    // second error finds 1 and raises OnConnectionLost.
                    _maxRetriesForCommand = new KeyValuePair<SuperBiSecur2Command, byte>(_lastCommand, ((byte)(_maxRetriesForCommand.Value + 1)));
                    // The resend runs on the thread pool, so this handler returns without waiting
                    // for it. SendCommandsAsync reconnects before sending.
                    Task.Run(() => SendCommandsAsync(_lastCommand));
                }
            }
        }

        /// <summary>
        /// Attached when the device reports its receive stream ready; RxStream_OnDataReceived is
        /// detached again by Device_OnError.
        /// </summary>
        private void Device_OnRxReady(object sender, EventArgs e)
        {
            _remoteDevice.RxStream.OnDataReceived += RxStream_OnDataReceived;
        }

        /// <summary>
        /// Attached when the device reports its transmit stream ready; Device_OnError is detached
        /// again by RxStream_OnDataReceived.
        /// </summary>
        private void Device_OnTxReady(object sender, EventArgs e)
        {
            _remoteDevice.TxStream.OnError += Device_OnError;
        }

        /// <summary>
        /// Maps the cached mode to its attribute type; any other value falls back to the receiver
        /// attribute.
        /// </summary>
        public Type GetAttributeTypeForDeviceMode()
        {
            switch (_mode)
            {
                case BiSecur2Mode.ReceiverMode:
                    return typeof(BiSecurReceiverAttribute);
                case BiSecur2Mode.SenderMode:
                    return typeof(BiSecurSenderAttribute);
                default:
                    return typeof(BiSecurReceiverAttribute);
            }
        }

        /// <summary>
        /// Queues a CHANGE_MODE send on the thread pool and returns at once. CHANGE_MODE is not
        /// among the multi-step actions, so it goes straight through SendSingleCommand. The new
        /// mode reaches _mode and OnCommandReceived through the response handler.
        /// </summary>
        public void ChangeMode(Action<BiSecur2Mode> onModeChanged, Action<ErrorReport> onErrorOccurred)
        {
            Task.Run(() => SendCommandsAsync(SuperBiSecur2Command.ChangeMode()));
        }

        /// <summary>
        /// Delegates to SuperBiSecur2Command.AllCommands.
        /// </summary>
        public MethodInfo[] GetCommands()
        {
            return SuperBiSecur2Command.AllCommands();
        }
    }
}
