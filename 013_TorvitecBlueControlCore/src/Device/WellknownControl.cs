/*
 * Offers the three known controls as shared Control values, and All lists them in the order 545,
 * 560, dock leveller. The alias only shortens the library Product enum.
 */
using System.Collections.Generic;
using DeviceControl = SAL.BlueConnect.API.Devices.Info.Product;

namespace Torvitec.BlueControl.Core.Device
{
    public class WellknownControl
    {
        public static Control Torsteuerung560 { get; } = new Control(DeviceControl.ST_560);
        public static Control Torsteuerung545 { get; } = new Control(DeviceControl.ST_545);
        public static Control Ladebrückensteuerung560 { get; } = new Control(DeviceControl.ST_560_DOCK_LEVELLER);
        public static IEnumerable<Control> All { get; } = new Control[] { Torsteuerung545, Torsteuerung560, Ladebrückensteuerung560 };
    }
}
