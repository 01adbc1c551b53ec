/*
 * Collects device notifications for the current action sequence and routes each complete one to
 * the IO service named in its header. Each ReceivedChunk runs ReadChunk, which takes one chunk
 * from the receive queue; a notification's first chunk starts with a one-byte IO id and a two-byte
 * length, and payload bytes build up in a shared buffer until the notification is complete. The
 * service's response state then picks one outcome: finish the first command, cancel the sequence,
 * or keep waiting. A receive timer limits the wait.
 */
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.IO.Encrypted;
using UTIL.Helper;
using UTIL.Logging;
using UTIL.StateMachine;
using UTIL.Timer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PAL.RemoteDevices;
using PAL.QueueHandling;

namespace SAL.BlueConnect.IO.Router.States
{
    class ReceivingState : StateBase<IORouterContext>
    {
        /// <summary>
        /// The table is built in the constructor because two transitions point at this very
        /// instance, which a static initializer cannot reference.
        /// </summary>
        private Transition<IORouterContext>[] _Transitions;
        private EventHandler _timeoutHandler;
        protected override Transition<IORouterContext>[] Transitions { get { return _Transitions; } }

        private UTIL.Timer.Timer ReceiveTimer = UTIL.Timer.Timer.Empty;
        /// <summary>
        /// ioId 0 means no notification is in progress; while it is non-zero, each new chunk is
        /// treated as more payload for the length in notificationLength.
        /// </summary>
        MemoryStream buffer = new MemoryStream();
        byte ioId;
        ushort notificationLength;

        public ReceivingState()
        {
            _Transitions = new Transition<IORouterContext>[]
            {
                new Transition<IORouterContext>(this , "ReceivedChunk" , null , (context) =>
                {
                    ReadChunk(context);
                }, true),
                new Transition<IORouterContext>(this, "ReceivedNotification"),
                new Transition<IORouterContext>(new ConnectedState(), "ReceivedLastNotification" , null , context =>
                {
                    // Only the first IO command is finished here; SendingState also works on index
                    // 0 of this list.
                    var ioCommand = context.ActionSequence.IOCommands.FirstOrDefault();
                    if (ioCommand != null)
                        ioCommand.TransitionToFinished();
                }),
                new Transition<IORouterContext>(new DisconnectingState(), "ReceiveTimeout" , null , (context) =>
                {
                    context.Result = IORouterResult.FAILED_REC_TIMEOUT;
                }),
                new Transition<IORouterContext>(new DisconnectingState(), "ReceiveAbort" , null , context => {
                    context.Result = IORouterResult.FAILED_ACTION_SEQ;
                    // The sequence is cancelled here only when no commands remain; ReadChunk's
                    // abort paths cancel it themselves before they trigger ReceiveAbort.
                    if (context.ActionSequence.IOCommands.Count == 0)
                        context.ActionSequence.CancelActionSequence(IORouterResult.FAILED_ACTION_SEQ, new UTIL.StateReportHandling.ErrorReport(200,"FAILED_ACTION_SEQ"));
                }),
                new Transition<IORouterContext>(new ReConnectState(), "Disconnected"),
                new Transition<IORouterContext>(new ReConnectState(), "ReConnect")
            };
        }

        public override void Enter(IORouterContext Context)
        {
            Log.Debug("ReceivingState >> Enter");
            // If REGISTER_ROOT is the first pending command, the timer gets 24000 instead of 5000,
            // nearly five times the wait.
            if( Context.ActionSequence.IOCommands.Count > 0 && Context.ActionSequence.IOCommands.First().Command.Action == DeviceAction.REGISTER_ROOT )
            {
                ReceiveTimer = new UTIL.Timer.Timer(24000, 1);
            }
            else
            {
                ReceiveTimer = new UTIL.Timer.Timer(5000, 1);
            }
            _timeoutHandler = delegate (object sender, EventArgs e)
            {
                ReceiveTimer.Stop();
                ReceiveTimer.OnComplete -= _timeoutHandler;
                ReceiveTimer.Dispose();
                // With more than one command still queued, a timeout is handled as a lost
                // connection through ReConnectState; with one or none, the command is reported
                // failed and the state leaves through ReceiveTimeout.
                if( Context.ActionSequence.IOCommands.Count > 1) {
                    Context.Trigger("ReConnect");
                } else
                {
                    Context.ActionSequence.dispatchCommandFailed(new UTIL.StateReportHandling.ErrorReport(200, "Timeout received"));
                    Context.Trigger("ReceiveTimeout");
                }

            };
            ReceiveTimer.OnComplete += _timeoutHandler;
            ReceiveTimer.Start();
        }

        public override void Exit(IORouterContext Context)
        {
            Log.Debug("ReceivingState >> Exit");
            ReceiveTimer.Stop();
            ReceiveTimer.OnComplete -= _timeoutHandler;
            ReceiveTimer.Dispose();
            ReceiveTimer = UTIL.Timer.Timer.Empty;
            ioId = 0;
            notificationLength = 0;
            buffer.SetLength(0);

        }

        void ReadChunk(IORouterContext context)
        {
            NotifingQueue<MemoryStream> rxQueue = context.ActionSequence.Device.RxQueue; 
            // A trigger with no queued chunk is logged and ignored, and any partial notification
            // stays in the buffer.
            if (rxQueue.Count == 0)
            {
                Log.Warn("RECEIVED_CHUNK transition was triggered but no chunk found!");
                return;
            }
            MemoryStream chunk = rxQueue.Dequeue();
            if( ioId == 0 )
            {
                // The header needs 3 bytes: one for ioId and two for notificationLength, which
                // BinaryReader reads little-endian.
                if (chunk.Length - chunk.Position < 3)
                {
                    AbortInvalidNotification(context, chunk);
                    return;
                }
                BinaryReader reader = new BinaryReader(chunk);
                Log.Debug("Reader: " + reader.AsHex() + String.Format(" at Position:{0}", chunk.Position));
                ioId = reader.ReadByte();
                notificationLength = reader.ReadUInt16();
                // The length includes the 3 header bytes, so a value below 3 cannot be valid.
                if (notificationLength < 3)
                {
                    AbortInvalidNotification(context, chunk);
                    return;
                }
            }
            // CopyTo starts at the chunk's current position, so on a first chunk the header
            // already read is skipped and only payload reaches the buffer.
            chunk.CopyTo(buffer);
            Log.Debug(String.Format("Buffer Inhalt: {0}\nNotificationLength:{1}", buffer.Length, notificationLength));
            // Example: a length of 10 expects 7 payload bytes. A first chunk of 3 header plus 4
            // payload leaves the buffer at 4, so nothing is dispatched until a later chunk adds 3
            // more.
            if (buffer.Length >= notificationLength - 3)
            {
                buffer.Position = 0;
                IO.IOBase ioBase = context.Router.IoServiceById(ioId);
                if (ioBase == null)
                {
                    AbortInvalidNotification(context, chunk);
                    return;
                }
                if (Log.CanLog(LogLevel.VERBOSE))
                {
                    // Reading the payload for the log moves the buffer forward, which is why it is
                    // rewound to 0 afterwards for ReadPackage.
                    byte[] package = new byte[notificationLength - 3];
                    buffer.Read(package, 0, notificationLength - 3);
                    Log.Verbose("Received [Notification: IO_Id='0x" + ioId.ToString("X2") + "' Length='" + notificationLength.ToString("D") + " Bytes']");
                    Log.Verbose("\tRouting To: '" + ioBase.GetType().Name + "' - Data: " + package.ToDebugString());
                    buffer.Position = 0;
                }

                Log.Debug("ReadChunk >> Stopping Timer");
                // The timer is paused while the service handles the package and restarts only when
                // more notifications are expected.
                ReceiveTimer.Stop();

                IO.IOResponseState responseState = ioBase.ReadPackage(context.ActionSequence.Device, buffer);
                // A sequence error wins over the last-package flag: it cancels the sequence with
                // the service's own error and aborts.
                if (responseState.LastResponsePackageReceived && !responseState.SequenceErrorReceived)
                {
                    Log.Debug("ActionSequence:" + context.ActionSequence.ToString());
                    context.Trigger("ReceivedLastNotification");
                }
                else if (responseState.SequenceErrorReceived)
                {
                    Log.Debug("ActionSequence will be cancelled");
                    context.ActionSequence.CancelActionSequence(IORouterResult.FAILED_ACTION_SEQ, responseState.ResponseError);
                    context.Trigger("ReceiveAbort");
                }
                else
                {
                    Log.Debug("ReadChunk >> Starting Timer");
                    context.Trigger("ReceivedNotification");
                    ReceiveTimer.Start();
                }

            }
            chunk?.Close();
            chunk?.Dispose();

        }

        /// <summary>
        /// Disposes the chunk and cancels the sequence with error 200 before ReceiveAbort, whose
        /// action then sets FAILED_ACTION_SEQ on the context.
        /// </summary>
        private void AbortInvalidNotification(IORouterContext context, MemoryStream chunk)
        {
            Log.Warn("Invalid notification received, ActionSequence will be cancelled");
            chunk?.Close();
            chunk?.Dispose();
            context.ActionSequence.CancelActionSequence(IORouterResult.FAILED_ACTION_SEQ, new UTIL.StateReportHandling.ErrorReport(200, "Invalid notification"));
            context.Trigger("ReceiveAbort");
        }
    }
}
