/*
 * Pairs a device's control and engine and classifies the control as a door control or a dock
 * leveller. Equals is not overridden, so two identifiers compare by reference even when their
 * parts match.
 */
using SAL.BlueConnect.API.Devices.Info;

namespace Torvitec.BlueControl.Core.Device
{
    public class DeviceIdentifier
    {
        public DeviceIdentifier(Control control, Engine engine)
        {
            Control = control;
            Engine = engine;
        }

        public Control Control { get; }

        public Engine Engine { get; }

        /// <summary>
        /// Together with IsDockLeveller this covers the three products the discovery list accepts
        /// as connectable. Any other product gives false for both.
        /// </summary>
        public bool IsDoorControl => Control.Value is Product.ST_560 or Product.ST_545;

        public bool IsDockLeveller => Control.Value is Product.ST_560_DOCK_LEVELLER;

        public void Deconstruct(out Control control, out Engine engine)
        {
            control = Control;
            engine = Engine;
        }

        public override string ToString()
        {
            return $"{Control} {Engine}";
        }
    }
}
