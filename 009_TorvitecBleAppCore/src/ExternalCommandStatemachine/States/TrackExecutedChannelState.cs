/*
 * State that records the channel just executed, through Context.TrackExecutedChannel, after a
 * successful send. Its only transition, "TrackChannelFinished", leads to FinalState. It holds a
 * watchdog timer built like SendingState's, which once started fires that trigger on completion;
 * Exit always tears the watchdog down.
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
    public class TrackExecutedChannelState : StateBase<ExternalCommandContextBase>
    {
        #region Static Fields
        public static readonly SendingState Instance = new SendingState();
        #endregion

        #region Static Fields
        protected static readonly Transition<ExternalCommandContextBase> TRANSITION_FINAL = new Transition<ExternalCommandContextBase>(new FinalState(), "TrackChannelFinished");
        #endregion

        #region Fields
        protected Timer SendTimer = Timer.Empty;
        protected EventHandler _timeoutHandler;
        #endregion

        protected override Transition<ExternalCommandContextBase>[] Transitions
        {
            get { return new[] { TRANSITION_FINAL }; }
        }

        public override void Enter(ExternalCommandContextBase Context)
        {
            Log.Debug("TrackingState >> Enter");
            Context.TrackExecutedChannel();
        }

        public override void Exit(ExternalCommandContextBase Context)
        {

            // When initWatchdog never ran, this acts on Timer.Empty, the field's initial value.
            disposeWatchdog();
        }
        /// <summary>
        /// Once the timer is started, its completion unsubscribes and disposes it, then fires
        /// TrackChannelFinished, the one trigger this state accepts.
        /// </summary>
        protected virtual void initWatchdog(ExternalCommandContextBase context)
        {
            SendTimer = new Timer(1000, 1);
            _timeoutHandler = (sender, e) =>
            {
                SendTimer.OnComplete -= _timeoutHandler;
                SendTimer.Stop();
                SendTimer.Dispose();

                context.Trigger("TrackChannelFinished");
            };

            SendTimer.OnComplete += _timeoutHandler;
            SendTimer.Start();
           
        }
        private void disposeWatchdog()
        {
            SendTimer.OnComplete -= _timeoutHandler;
            SendTimer.Stop();
            SendTimer.Dispose();
            SendTimer = Timer.Empty;
        }
    }
}
