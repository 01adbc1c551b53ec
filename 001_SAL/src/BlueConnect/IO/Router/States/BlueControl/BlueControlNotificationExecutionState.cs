/*
 * Reassembles notifications that arrive in chunks on the context's notification queue and routes
 * each complete one to the IO service chosen by its first byte. A single shared instance,
 * GlobalExecutionState, is the target of the chunk transitions in the receiving and
 * sending/receiving states, so the buffer, expected length and completion flag persist between
 * entries. Each Enter handles at most one queued chunk. It then moves back to a receiving state
 * while more bytes are due, or to sending/receiving when the IO service reports the last response,
 * an event or a sequence error.
 */
using System;
using System.IO;
using System.Linq;
using UTIL.Helper;
using UTIL.Logging;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router.States.BlueControl
{
    class BlueControlNotificationExecutionState : ConnectedState
    {
        /// <summary>
        /// Contains next notification ioid
        /// </summary>
        private byte ioId;

        /// <summary>
        /// Contains next notification length
        /// </summary>
        private ushort notificationLength;

        /// <summary>
        /// Indicates whether the buffered notification was completed
        /// </summary>
        private bool _notificationCompleted = true;

        /// <summary>
        /// transition to blue control receiving state
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_RECEIVED_NOTIFICATION = new Transition<IORouterContext>(new BlueControlReceivingState(), "ReceivedNotification_BlueControl");

        /// <summary>
        /// transition to blue control sending / receive state
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_RECEIVED_LAST_NOTIFICATION = new Transition<IORouterContext>(new BlueControlSendingReceivingState(), "ReceivedLastNotification_BlueControl", null, context =>
        {
            // FirstOrDefault and the null-conditional call tolerate an action sequence whose
            // command list is already empty.
            var command = context.ActionSequence.IOCommands.FirstOrDefault();
            command?.TransitionToFinished(); /* set to least restrictive because action will be finished anyway */
        });

        /// <summary>
        /// transition to blue control sending / receive state
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_RECEIVED_ABORT_NOTIFICATION = new Transition<IORouterContext>(new BlueControlSendingReceivingState(), "ReceiveAbort_BlueControl", null, context =>
        {
            context.Result = IORouterResult.FAILED_ACTION_SEQ;
        });

        private static readonly Transition<IORouterContext> TRANSITION_RECEIVED_DISCONNECT = new Transition<IORouterContext>(new BlueControlDisconnectingState(), "Disconnected_BlueControl");

        /// <summary>
        /// transition to send/receive empty state
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_RECEIVED_EVENT_NOTIFICATION = new Transition<IORouterContext>(new BlueControlSendingReceivingState(), "Event Received_BlueControl");

        /// <summary>
        /// transition to restart chunk receiving
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_CHUNK_DETECTED = new Transition<IORouterContext>(new BlueControlReceivingState(), "ReceivedChunk_BlueControl");

        /// <summary>
        /// buffered chunks
        /// </summary>
        private MemoryStream buffer = new MemoryStream();

        /// <summary>
        /// Defines the GlobalExecutionState
        /// </summary>
        public static BlueControlNotificationExecutionState GlobalExecutionState = new BlueControlNotificationExecutionState();

        /// <summary>
        /// Gets the Transitions
        /// </summary>
        protected override Transition<IORouterContext>[] Transitions
        {
            get
            {
                return new[]
                {
                TRANSITION_RECEIVED_NOTIFICATION,
                TRANSITION_RECEIVED_LAST_NOTIFICATION,
                TRANSITION_RECEIVED_ABORT_NOTIFICATION,
                TRANSITION_RECEIVED_DISCONNECT,
                TRANSITION_RECEIVED_EVENT_NOTIFICATION
            };
            }
        }

        /// <summary>
        /// The ReadChunk
        /// </summary>
        /// <param name="context">The context<see cref="IORouterContext"/></param>
        private void ReadChunk(IORouterContext context)
        {
            var queue = context.NotificationQueue;

            // An empty queue means the trigger came without data, so the sequence is aborted
            // through the abort transition and the buffered notification is left untouched.
            if (queue.Count == 0)
            {
                Log.Warn($"RECEIVED_CHUNK transition was triggered but no chunk found!");
                context.Trigger("ReceiveAbort_BlueControl");
                return;
            }

            var stream = queue.Dequeue();

            var reader = new BinaryReader(stream);

            ioId = reader.ReadByte();

            // A header chunk opens a new notification only after the previous one completed. It
            // holds the IO id byte followed by a two-byte total length in BinaryReader's
            // little-endian order.
            if (ioId == IORouter.IO_ID_CONFIGURATION && _notificationCompleted)
            {
                notificationLength = reader.ReadUInt16();
                buffer.SetLength(0);
                stream.Position = 0;
                _notificationCompleted = false;
            }

            // The whole chunk, header included, is appended, because ToArray ignores the stream
            // position. Example: with an announced length of 50 and 20-byte chunks, the buffer
            // grows to 20, 40 and then 60, so the third chunk completes the notification.
            buffer.Write(stream.ToArray(), 0, stream.ToArray().Length);
            Log.Debug($"Buffer Inhalt: {buffer.Length}\tNotificationLength:{notificationLength}");

            // Only an open notification whose buffer has reached the announced length is
            // dispatched. Otherwise control returns to a receiving state to wait for the next
            // chunk.
            if (notificationLength <= buffer.Length && !_notificationCompleted)
            {
                _notificationCompleted = true;
                buffer.Position = 0;
                var bufferReader = new BinaryReader(buffer);

                ioId = bufferReader.ReadByte();

                buffer.Position = 0;

                var io = context.Router.IoServiceById(ioId);

                if (Log.CanLog(LogLevel.VERBOSE))
                {
                    var temp = new byte[buffer.Length];
                    buffer.Read(temp, 0, (int)buffer.Length);
                    Log.Verbose($"Received [Notification: IO_Id='0x{ioId.ToString("X2")}' Length='{notificationLength.ToString("D")} Bytes']");
                    Log.Verbose($"\tRouting To: '{io.GetType().Name}' - Data: {ByteArrayHelper.ToDebugString(temp)}");

                    // Rewinds again because the verbose dump consumed the buffer before the IO
                    // service reads it.
                    buffer.Position = 0;
                }

                var responseState = io.ReadPackage(context.ActionSequence.Device, buffer);

                if (responseState.LastResponsePackageReceived && !responseState.SequenceErrorReceived)
                {
                    Log.Debug($"ActionSequence:{context.ActionSequence.ToString()}");
                    context.Trigger("ReceivedLastNotification_BlueControl");
                    notificationLength = 0;
                    ioId = 0;
                }
                else if (responseState.SequenceErrorReceived)
                {
                    Log.Debug($"ActionSequence will be cancelled");
                    // The device's error is passed into the cancellation here, so the abort
                    // transition itself only sets the router result.
                    context.ActionSequence.CancelActionSequence(IORouterResult.FAILED_ACTION_SEQ, responseState.ResponseError);
                    context.Trigger("ReceiveAbort_BlueControl");
                    notificationLength = 0;
                    ioId = 0;
                }
                else if (responseState.IsEventNotification)
                {
                    Log.Debug($"Event Received");
                    context.Trigger("Event Received_BlueControl");
                    notificationLength = 0;
                    ioId = 0;
                }
                else
                {
                    // Length and id are left as they are here. The flag is already true, so the
                    // next header chunk starts a fresh notification.
                    Log.Debug($"ReadChunk >> Starting Timer");
                    context.Trigger("ReceivedNotification_BlueControl");
                }
            }
            else
            {
                context.Trigger("ReceivedNotification_BlueControl");
            }

            // The dequeued chunk is closed only after its bytes are copied and the next transition
            // has been triggered.
            stream?.Close();
            stream?.Dispose();
            stream = null;
        }

        /// <summary>
        /// The Enter
        /// </summary>
        /// <param name="Context">The Context<see cref="IORouterContext"/></param>
        public override void Enter(IORouterContext Context)
        {
            Log.Debug("BlueControlNotificationExecutionState >> Enter");
            ReadChunk(Context);
        }

        /// <summary>
        /// The Exit
        /// </summary>
        /// <param name="Context">The Context<see cref="IORouterContext"/></param>
        public override void Exit(IORouterContext Context)
        {
        }
    }
}
