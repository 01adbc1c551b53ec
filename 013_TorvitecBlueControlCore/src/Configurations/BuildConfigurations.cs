/*
 * Holds build-wide static settings: an instant-connect code, the order in which
 * service-and-maintenance categories are shown, and the list of simulated devices offered during
 * discovery. The setters are private, so only this class can replace the values. The mock device
 * list itself stays mutable through IList.
 */
using System;
using System.Collections.Generic;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Discovery;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Configurations
{
    public static class BuildConfigurations
    {
        /// <summary>
        /// Has no initializer, so it stays null unless this class assigns it.
        /// </summary>
        public static String InstantConnectDataCode { get; private set; }

        /// <summary>
        /// Categories are listed in display order: Overview first, then EventFeed, then Settings.
        /// </summary>
        public static IReadOnlyList<ServiceAndMaintenanceCategory> ServiceAndMaintenanceCategoriesOrder { get; private set; }
            = new[] {
                ServiceAndMaintenanceCategory.Overview,
                ServiceAndMaintenanceCategory.EventFeed,
                ServiceAndMaintenanceCategory.Settings
            };

        /// <summary>
        /// Each entry pairs an identifier with a display name. The ":teached" variants pass true as
        /// the third argument to MockDeviceName, which gives each control-and-engine pair a second,
        /// distinct name.
        /// </summary>
        public static IList<DiscoverableMockDevice> DiscoverableMockDevices { get; private set; } = new List<DiscoverableMockDevice>
        {
            new DiscoverableMockDevice("mock:control560:wa500fu:bestcase", Strings.MockDeviceName(WellknownControl.Torsteuerung560, WellknownEngine.WA500FU)),
            new DiscoverableMockDevice("mock:control560:wa500fu:bestcase:teached", Strings.MockDeviceName(WellknownControl.Torsteuerung560, WellknownEngine.WA500FU, true)),
            new DiscoverableMockDevice("mock:control545:wa500fu:bestcase", Strings.MockDeviceName(WellknownControl.Torsteuerung545, WellknownEngine.WA500FU)),
            new DiscoverableMockDevice("mock:control545:wa500fu:bestcase:teached", Strings.MockDeviceName(WellknownControl.Torsteuerung545, WellknownEngine.WA500FU, true)),
            new DiscoverableMockDevice("mock:dockleveller560:bestcase", Strings.MockDeviceName(WellknownControl.Ladebrückensteuerung560, WellknownEngine.Antrieb560T)),
            new DiscoverableMockDevice("mock:dockleveller560:bestcase:teached", Strings.MockDeviceName(WellknownControl.Ladebrückensteuerung560, WellknownEngine.Antrieb560T, true)),
        };
    }
}
