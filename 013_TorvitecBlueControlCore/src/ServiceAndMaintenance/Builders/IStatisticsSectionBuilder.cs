/*
 * Turns device statistics into a read-only list of item view models; Culture is a settable builder
 * property, not a Build argument.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Device.Api.Data;

using System.Collections.Generic;
using System.Globalization;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Builders
{
	public interface IStatisticsSectionBuilder
	{
		CultureInfo Culture { get; set; }

		IReadOnlyList<BaseItemViewModel> Build(IAsyncDevice device, DeviceStatistics deviceStatistics);
	}
}
