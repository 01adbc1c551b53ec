/*
 * State of the external-command state machine that starts a device scan and waits for a result.
 * Enter starts scanning, then arms a 2000 ms System.Timers.Timer stored per context in
 * _contextTimers. A "Found" trigger moves to SendingState and fires "SendAction", while expiry of
 * the timer fires "NotFound" and leads to ReScanningState. Exit removes the context's timer, tears
 * it down and stops scanning; if the timeout already removed the timer, Exit does none of this.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using UTIL.Logging;
using UTIL.StateMachine;

namespace Torvitec.BleApp.Core.ExternalCommandStatemachine.States
{
    public class ScanningState : StateBase<ExternalCommandContextBase>
    {
        #region Static Fields
        private static readonly Transition<ExternalCommandContextBase> TRANSITION_DEVICE_FOUND     = new Transition<ExternalCommandContextBase>(
                                                                                                          new SendingState(),
                                                                                                          "Found",
                                                                                                          condition: null, action: (context) => { context.Trigger("SendAction"); });

        private static readonly Transition<ExternalCommandContextBase> TRANSITION_DEVICE_NOT_FOUND = new Transition<ExternalCommandContextBase>(new ReScanningState(), "NotFound");
        #endregion

        #region Fields
        protected Timer _timer;
        protected ElapsedEventHandler _timeoutHandler;
        /// <summary>
        /// Keyed by context, so one state object can time several contexts at once. Each value
        /// pairs a timer with the handler subscribed to it, so that the handler can be unsubscribed
        /// later.
        /// </summary>
        private readonly ConcurrentDictionary<ExternalCommandContextBase, Tuple<Timer, ElapsedEventHandler>> _contextTimers = new ConcurrentDictionary<ExternalCommandContextBase, Tuple<Timer, ElapsedEventHandler>>();
        #endregion

        #region Properties

        protected override Transition<ExternalCommandContextBase>[] Transitions
        {
            get { return new[] {TRANSITION_DEVICE_FOUND, TRANSITION_DEVICE_NOT_FOUND}; }
        }
        #endregion

        public override void Enter(ExternalCommandContextBase Context)
        {
            Log.Error("test", "ScanningState >> Enter");
            base.Enter(Context);
            Task.Delay(300);
            
            try
            {
                Context.StartScanning();
            }
            catch (Exception e)
            {
            }
            var timer = new Timer(2000);
            ElapsedEventHandler timeoutHandler = null;
            Tuple<Timer, ElapsedEventHandler> entry = null;
            // System.Timers.Timer repeats by default, so the handler stops the timer on its first
            // tick. The handler runs on a thread-pool thread, not on the caller's thread.
            timeoutHandler = (sender, e) =>
            {
                timer.Stop();
                timer.Elapsed -= timeoutHandler;
                TimeoutTrigger(Context);
                Log.Error("test",$"{GetHashCode()}ScanningState -- ScanningTimeout Received");
               
                // Removes the pair only if the stored value is still this entry, so a newer timer
                // registered for the same context by a later Enter stays in place.
                timer.Dispose();
                ((ICollection<KeyValuePair<ExternalCommandContextBase, Tuple<Timer, ElapsedEventHandler>>>)_contextTimers)
                    .Remove(new KeyValuePair<ExternalCommandContextBase, Tuple<Timer, ElapsedEventHandler>>(Context, entry));
                
            };
            // entry is assigned before the timer starts, so the handler's closure always sees it
            // when the handler fires.
            entry = Tuple.Create(timer, timeoutHandler);
            _contextTimers[Context] = entry;
            timer.Elapsed += timeoutHandler;
            Log.Error("test", "Add TimeoutHandler");
            timer.Start();
        }

        public override void Exit(ExternalCommandContextBase context)
        {
            base.Exit(context);
           
            // After a timeout the handler has already removed this context's timer, so on that path Exit
            // neither disposes again nor calls StopScanning.
            Tuple<Timer, ElapsedEventHandler> entry;
            if(_contextTimers.TryRemove(context, out entry))
            {
                entry.Item1.Stop();
                entry.Item1.Elapsed -= entry.Item2;
                entry.Item1.Dispose();
                context.StopScanning();
                Log.Error("test", "Remove TimeoutHandler");
            }
        }

        /// <summary>
        /// Virtual so that subclasses can react to the timeout differently; here it fires the
        /// NotFound transition.
        /// </summary>
        protected virtual void TimeoutTrigger(ExternalCommandContextBase context)
        {
            context.Trigger("NotFound");
        }
    }
}
