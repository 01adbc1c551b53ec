using Torvitec.BlueControl.Core.ServiceAndMaintenance.Diagnosis;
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
        /// Both gate controllers count as door controls; the dock-leveller controller does not.
        /// </summary>
        public bool IsDoorControl => Control.Value is Product.Torsteuerung560 or Product.Torsteuerung545;

        public bool IsDockLeveller => Control.Value is Product.Ladebrückensteuerung560;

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
