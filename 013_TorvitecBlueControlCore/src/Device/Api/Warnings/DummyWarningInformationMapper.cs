/*
 * Returns a fixed sample warning for any control and group numbers, completed synchronously
 * through Task.FromResult. Only the group numbers, the time and the priority change with the
 * input. The texts and the hint stay the same, and the control argument is not read.
 */
using System;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Mappings;

namespace Torvitec.BlueControl.Core.Device.Api.Warnings
{
    public class DummyWarningInformationMapper : IWarningInformationMapper
    {
        public Task<WarningInformation> MapAsync(
            Control control,
            byte mainGroup,
            byte subGroup,
            DateTimeOffset occurredAt)
        {
            // Priority follows the parity of mainGroup: 4 gives Error and 3 gives Message.
            // subGroup has no effect on it.
            return Task.FromResult<WarningInformation>(new WarningInformation(
                new WarningGroupInformation(mainGroup, "Die Kraftbegrenzung Tor-Auf hat angesprochen"),
                new WarningGroupInformation(subGroup, "Nachlassende Federspannung Die Die Die Die Die Die Die Die Die Die Die Die Die Die Die Kraftbegrenzung Tor-Auf hat angesprochen Nachlassende Federspannung Die Kraftbegrenzung Tor-Auf hat angesprochen"),
                occurredAt,
                (mainGroup % 2) == 0 ? WarningPriority.Error : WarningPriority.Message,
                "Unbedingt einen Wartungstermin vereinbaren"));
        }
    }
}
