/*
 * Builds the item view models of a control information section from a device and its overview
 * information.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Device.Api.Data;

using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Builders
{
	public interface IControlInformationSectionBuilder
	{
		IReadOnlyList<BaseItemViewModel> Build(IAsyncDevice device, ControlOverviewInformation controlInformation);
	}
}
