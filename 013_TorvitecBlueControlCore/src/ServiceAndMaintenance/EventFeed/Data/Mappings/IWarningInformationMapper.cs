/*
 * Asynchronously builds warning information for a control from main and sub group bytes and the
 * time it occurred.
 */
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Device.Api.Warnings;

using System;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Mappings
{
	public interface IWarningInformationMapper
	{
		Task<WarningInformation> MapAsync(Control control, byte mainGroup, byte subGroup, DateTimeOffset occurredAt);
	}
}
