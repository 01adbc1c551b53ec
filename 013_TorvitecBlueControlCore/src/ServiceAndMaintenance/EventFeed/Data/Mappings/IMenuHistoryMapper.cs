/*
 * Maps an external service property history object to MenuHistoryInformation for the event feed.
 */
using Torvitec.BlueControl.Core.Device.Api.Data;

using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Mappings
{
	public interface IMenuHistoryMapper
	{
		MenuHistoryInformation Map(IServicePropertyHistory menuHistory);
	}
}
