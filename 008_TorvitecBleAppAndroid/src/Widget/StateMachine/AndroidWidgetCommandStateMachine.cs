/*
 * State machine that runs one device command started from a widget. Each constructor wraps the
 * Android context in an AndroidWidgetContext, links the context back to the machine and stores the
 * device id and the action. It then sets up Bluetooth, wires the context's triggers into the
 * machine and starts it. The first constructor begins in InitialState, the second in the state it
 * is given.
 */
using System;
using UTIL.StateMachine;
using Torvitec.BleApp.Core.ExternalCommandStatemachine;
using Torvitec.BleApp.Core.ExternalCommandStatemachine.States;
using SAL.BlueConnect.API.Devices;
using Android.Runtime;
using Android.Content;

namespace Torvitec.BleApp.Android.Widget.StateMachine
{
    public class AndroidWidgetCommandStateMachine : ExternalCommandStateMachineBase
    {
        public static bool ENABLE_LOG = false;
        private AndroidWidgetContext _context;
        /// <summary>
        /// Exposes the widget context under the base context type that the base class works with.
        /// </summary>
        protected override ExternalCommandContextBase Context => _context;

        internal AndroidWidgetCommandStateMachine(Guid deviceId, DeviceAction action , Context context)
            : base(InitialState.Instance)
        {
            // Has to run before any use of Context, which only returns this field.
            _context = new AndroidWidgetContext(context);

            Context.externalCommandStateMachineBase = this;

            Context.DeviceId = deviceId;
            Context.DeviceAction = action;
            Context.InitializeBLE();
            global::Android.Util.Log.Error("test", "Init StateMachine");

            // Subscribed before Run, so triggers raised once the machine starts are passed to
            // SetTrigger and processed at once.
            Context.OnTrigger += (sender, trigger) =>

            {

                SetTrigger(trigger);
                ProcessTrigger();

            };
            Run();
        }

        internal AndroidWidgetCommandStateMachine(Guid deviceId, DeviceAction action, Context context , StateBase<ExternalCommandContextBase> state) : base(state)
        {
            _context = new AndroidWidgetContext(context);

            Context.externalCommandStateMachineBase = this;

            Context.DeviceId = deviceId;
            Context.DeviceAction = action;
            Context.InitializeBLE();
            global::Android.Util.Log.Error("test", "Init StateMachine");

            Context.OnTrigger += (sender, trigger) =>

            {

                SetTrigger(trigger);
                ProcessTrigger();

            };
            Run();
        }
    }

}
