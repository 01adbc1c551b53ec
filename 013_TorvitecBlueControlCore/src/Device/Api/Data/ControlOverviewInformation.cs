/*
 * Immutable snapshot of a controller's overview data: door cycle counts, maintenance and
 * commissioning dates, one menu value, and the engine and control taken from a device identifier.
 */
using System;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Device.Api.Data
{
    public class ControlOverviewInformation
    {
        public ControlOverviewInformation(DoorOperatingCyclesInformation incompleteDoorOperatingCycles, DoorOperatingCyclesInformation completeDoorOperatingCycles, DateOnly? dateOfLastMaintenance, MenuValue menuValueKraftbegrenzungTorAuf, DateOnly dateOfInitialCommissioning, DeviceIdentifier deviceIdentifier)
        {
            // Engine and Control are read from the identifier below, and the identifier itself is
            // not kept.
            Guard.NotNull(deviceIdentifier, nameof(deviceIdentifier));

            IncompleteDoorOperatingCycles = incompleteDoorOperatingCycles;
            CompleteDoorOperatingCycles = completeDoorOperatingCycles;
            DateOfLastMaintenance = dateOfLastMaintenance;
            MenuValueKraftbegrenzungTorAuf = menuValueKraftbegrenzungTorAuf;
            DateOfInitialCommissioning = dateOfInitialCommissioning;
            Engine = deviceIdentifier.Engine;
            Control = deviceIdentifier.Control;
        }

        public DoorOperatingCyclesInformation IncompleteDoorOperatingCycles { get; }
        public DoorOperatingCyclesInformation CompleteDoorOperatingCycles { get; }
        /// <summary>
        /// Null when no maintenance date is known, whereas the commissioning date is always
        /// present.
        /// </summary>
        public DateOnly? DateOfLastMaintenance { get; }
        public MenuValue MenuValueKraftbegrenzungTorAuf { get; }
        public DateOnly DateOfInitialCommissioning { get; }
        public Engine Engine { get; }
        public Control Control { get; }
    }
}
