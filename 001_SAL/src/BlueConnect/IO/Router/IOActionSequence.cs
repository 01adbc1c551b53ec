using System;
using System.Collections.Generic;
using System.Linq;
using PAL.RemoteDevices;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Keys;
using UTIL.Logging;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO.Router
{
    /// <summary>
    /// Represents a sequence of DeviceCommands to be send to a DeviceAction.
    /// </summary>
    public class IOActionSequence
    {
        /// <summary>
        /// An empty ActionSequence.
        /// </summary>
        public static readonly IOActionSequence Empty = new IOActionSequence();

        /// <summary>
        /// The device on wich the given commands are to be executed
        /// </summary>
        public RemoteDevice Device = RemoteDevice.Empty;

        /// <summary>
        /// A list of IOActionCommand to be executed.
        /// </summary>
        public List<IOActionCommand> IOCommands = new List<IOActionCommand>();

        /// <summary>
        /// Handles callback invokations from DeviceActiones.<br/>
        /// This will be invoked after a single command was executed.
        /// </summary>
        public event EventHandler<DeviceCommand> OnCommandComplete = (a, b) => { };

        /// <summary>
        /// Handles callback invokations from DeviceActions.<br/>
        /// This will be invoked after all commands in the sequence are executed.<br/>
        /// Meaning a dispatchResult(IO_ACTION_RESULT.OK) was called by an DeviceAction during the execution of the last command in the sequence.
        /// </summary>
        public event EventHandler OnSequenceComplete = (a, b) => { };

        /// <summary>
        /// Handles callback invokations from DeviceActions.<br/>
        /// This will be invoked after all retries to transmit the action sequence failed.
        /// </summary>
        public event EventHandler<IORouterResult> OnSequenceFailed = (a, b) => { };

        /// <summary>
        /// Handles callback invokations from DeviceActions.<br/>
        /// This will be invoked when the execution a command fails and the executiion of the sequence has stopped.
        /// </summary>
        public event EventHandler<DeviceCommandErrorEventArgs> OnCommandFailed = (a, b) => { };

        /// <summary>
        /// Private constructor.<br/>
        /// Use ActionSequence.Empty instead.
        /// </summary>
        private IOActionSequence()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="series"></param>
        public IOActionSequence(IOActionSequence series)
        {
            Device = series.Device;
            // The command list is copied so that prepending or clearing commands on the copy
            // leaves the caller's sequence unchanged; the commands themselves are shared.
            IOCommands = new List<IOActionCommand>(series.IOCommands);
            // Copying the delegate fields carries over every handler subscribed to the source, so
            // callbacks attached to the caller's sequence still fire for the copy.
            OnCommandComplete = series.OnCommandComplete;
            OnSequenceComplete = series.OnSequenceComplete;
            OnSequenceFailed = series.OnSequenceFailed;
            OnCommandFailed = series.OnCommandFailed;
        }

        /// <summary>
        /// Creates an action sequence of DeviceCommands.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="actions"></param>
        public IOActionSequence(RemoteDevice device, params DeviceCommand[] actions) : this(device, (IEnumerable<DeviceCommand>)actions)
        {
        }

        /// <summary>
        /// Creates an action sequence of DeviceCommands.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="commands"></param>
        public IOActionSequence(RemoteDevice device, IEnumerable<DeviceCommand> commands)
        {
            Device = device;
            IOCommands = new List<IOActionCommand>();

            foreach (DeviceCommand command in commands)
            {
                IOCommands.Add(new IOActionCommand(command));
            }
        }

        /// <summary>
        /// Invokes the given callbacks after a sequence is complete.
        /// </summary>
        internal void dispatchSequenceComplete()
        {
            OnSequenceComplete(this, EventArgs.Empty);
        }

        /// <summary>
        /// Invokes the given callbacks after a sequence failed.
        /// </summary>
        /// <param name="result"></param>
        internal void dispatchSequenceFailed(IORouterResult result)
        {
            OnSequenceFailed(this, result);
        }

        /// <summary>
        /// Invokes the given callbacks after a command of a sequence failed.
        /// </summary>
        internal void dispatchCommandFailed(DeviceCommand cmd, IStateReport error)
        {
            OnCommandFailed(this, new DeviceCommandErrorEventArgs(error, cmd));
            // Clearing after the callback means handlers still see the remaining commands, while
            // the router afterwards treats the sequence as having nothing left to send.
            IOCommands.Clear();
        }

        /// <summary>
        /// Invokes the given callbacks after a command of a sequence failed.
        /// </summary>
        /// <param name="error"></param>
        internal void dispatchCommandFailed(ErrorReport error)
        {
            // When the list is empty, FirstOrDefault returns null and the next line throws, so
            // this overload needs at least one pending command.
            IOActionCommand command = IOCommands.FirstOrDefault();
            OnCommandFailed(this, new DeviceCommandErrorEventArgs(error, command.Command));
            IOCommands.Clear();
        }

        /// <summary>
        /// Cancel action sequences.
        /// </summary>
        /// <param name="result">Either the result of the sequence of the first non succeeded command.</param>
        internal void CancelActionSequence(IORouterResult result, IStateReport error)
        {
            // The key state is only marked when a command is still pending; the flag is OR-ed into
            // the first command's key, so earlier flags are kept.
            if (IOCommands.Count > 0)
            {
                switch (error.Code)
                {
                    case 0xFF03:
                    case 0xFFFC:
                        IOCommands[0].Command.Key.State |= KeyState.KEY_BLOCKED_BY_ADMIN_BLOCK;
                        break;
                    case 0xFF04:
                        IOCommands[0].Command.Key.State |= KeyState.KEY_SIGNATURE_INVALID;
                        break;
                }
            }

            // With exactly one command left the failure is reported for that command; with none or
            // several the whole sequence is reported as failed and the list is emptied first.
            if (IOCommands.Count > 1 || IOCommands.Count == 0)
            {
                IOCommands.Clear();
                dispatchSequenceFailed(result);
            }
            else
            {
                dispatchCommandFailed(IOCommands[0].Command, error);
            }
        }

        internal void ReadyForReconnect()
        {
            Log.Debug("ReadyForReconnect called");
            if (IOCommands == null || IOCommands.Count == 0)
                return;

            // Mirrors the prepend done in Send: after a reconnect, notifications are re-enabled
            // before the next command unless that command is AUTHENTICATE.
            IOActionCommand firstCommand = IOCommands.ElementAt(0);
            if (firstCommand != null && firstCommand.Command.Action != DeviceAction.AUTHENTICATE)
            {
                IOCommands.Insert(0, new IOActionCommand(new DeviceCommand(DeviceAction.ENABLE_NOTIFICATIONS)));
            }
        }

        /// <summary>
        /// Print all InputActions as a string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string result = "[IOActionSequence]: ";

            foreach (IOActionCommand action in IOCommands)
            {
                result += "[" + action.Command.Action.ToString() + "] || ";
            }
            if (IOCommands.Count > 0)
            {
                // Removes the trailing " || " separator, which is four characters long; with no
                // commands only the prefix is returned.
                result = result.Substring(0, result.Length - 4);
            }
            return result;
        }

    }
}
