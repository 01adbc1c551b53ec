/*
 * State that sends the context's device action over Bluetooth and waits for the outcome. Enter
 * builds the DeviceCommand with the device's most permitted key, starts a watchdog timer and calls
 * ExecuteChannel, whose callbacks go to the context's OnChannelExecuted and OnErrorOccured.
 * "SendSuccess" moves to TrackExecutedChannelState. "SendFailed", raised by the context or by the
 * watchdog, re-enters SendingState while ShouldRetry allows it and otherwise goes to ErrorState.
 * Exit tears down the watchdog.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Extensions.Library;
using Torvitec.BleApp.Core.Services;
using UTIL.StateMachine;
using UTIL.Logging;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Keys;
using UTIL.Extensions;
using UTIL.StateReportHandling;
using UTIL.Timer;
using Timer = UTIL.Timer.Timer;

namespace Torvitec.BleApp.Core.ExternalCommandStatemachine.States
{
    public class SendingState : StateBase<ExternalCommandContextBase>
    {
        #region Static Fields
        public static readonly SendingState Instance = new SendingState();
        #endregion

        #region Static Fields
        protected static readonly Transition<ExternalCommandContextBase> TRANSITION_SUCCESS = new Transition<ExternalCommandContextBase>(new TrackExecutedChannelState(), "SendSuccess");
        protected static readonly Transition<ExternalCommandContextBase> TRANSITION_FAILED_RETRY =
            new
                Transition<ExternalCommandContextBase>(new SendingState(), "SendFailed", ShouldRetry);

        protected static readonly Transition<ExternalCommandContextBase> TRANSITION_FAILED_CANCEL =
            new Transition<ExternalCommandContextBase>(new ErrorState(), "SendFailed", context => !ShouldRetry(context));
        #endregion

        #region Fields
        protected Timer SendTimer = Timer.Empty;
        protected EventHandler _timeoutHandler;
        #endregion

        /// <summary>
        /// Post-increments SendingRetries on every evaluation and returns true only when the value
        /// before the increment was below zero. Both SendFailed conditions call it.
        /// </summary>
        private static bool ShouldRetry(ExternalCommandContextBase context) => context.SendingRetries++ < 0;

        protected override Transition<ExternalCommandContextBase>[] Transitions
        {
            get { return new[] { TRANSITION_SUCCESS, TRANSITION_FAILED_RETRY, TRANSITION_FAILED_CANCEL }; }
        }

        


        public override void Enter(ExternalCommandContextBase Context)
        {
            Log.Debug("SendingState >> Enter");
            
            Context.DeviceCommand = new DeviceCommand(Context.DeviceAction, null);
            AuthenticationKey key = Context.explorer.KeyChain.MostPermittedKeyOfDevice(Context.DeviceId);
            Context.DeviceCommand.Key = key;
            
            // The watchdog starts before ExecuteChannel, so a send whose callbacks never arrive
            // still raises SendFailed once the timer completes.
            initWatchdog(Context);

            Context.Device.BluetoothService.ExecuteChannel(Context.DeviceAction, key,
                                                      obj => { Context.OnChannelExecuted(); },
                                                      (command, report) => { Context.OnErrorOccured(command, report); });
        }

        public override void Exit(ExternalCommandContextBase Context)
        {
            
           disposeWatchdog();
        }
        protected virtual void initWatchdog(ExternalCommandContextBase context)
        {
            // Arguments are passed to UTIL's Timer as they stand; on completion the handler
            // unsubscribes, stops and disposes it before firing SendFailed.
            SendTimer = new Timer(4000, 0);
            _timeoutHandler = (sender, e) =>
            {
                SendTimer.OnComplete -= _timeoutHandler;
                SendTimer.Stop();
                SendTimer.Dispose();
               
            context.Trigger("SendFailed");
            };

            SendTimer.OnComplete+= _timeoutHandler;
            SendTimer.Start();
            
        }
        private void disposeWatchdog()
        {
            SendTimer.OnComplete-= _timeoutHandler;
            SendTimer.Stop();
            SendTimer.Dispose();
            // Resetting to Timer.Empty makes a later disposeWatchdog act on the empty timer
            // instead of the disposed one.
            SendTimer = Timer.Empty;
        }
    }
}
