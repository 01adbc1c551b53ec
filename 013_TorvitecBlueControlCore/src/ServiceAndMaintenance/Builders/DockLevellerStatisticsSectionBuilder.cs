/*
 * Fills the statistics section for the dock-leveller product with four rows. Complete door cycles,
 * operating hours and running time each show the total since initial commissioning next to the
 * count since last maintenance. Power-on count is a single-value row. Cycle counts use the
 * builder's Culture, hours get the localized suffix, and running times are rendered by
 * FormatToHoursAndMinutes.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Builders
{
	using Device.Api.Data;
	using Extensions;
	using Torvitec.Core;
	using Localization;
	using SAL.BlueConnect.API.Devices.Info;

	[ControlTypeDependent(Product.ST_560_DOCK_LEVELLER)]
	public class DockLevellerStatisticsSectionBuilder : BaseStatisticsSectionBuilder
	{
		protected override void BuildItems(DeviceStatistics deviceStatistics)
		{
			// Build has already checked this; the guard only matters if BuildItems is reached
			// another way.
			Guard.NotNull(deviceStatistics, nameof(deviceStatistics));

			AddValueMaintenanceInfo(
				Strings.ServiceAndMaintenanceHeaderRowDocklevellerOperatingCycles,
				deviceStatistics.CompleteDoorCycles.SinceInitialCommissioning.ToString(Culture),
				deviceStatistics.CompleteDoorCycles.SinceLastMaintenance.ToString(Culture)
			);

			AddValueMaintenanceInfo(
				Strings.ServiceAndMaintenanceOverviewStatisticsOperatingHours,
				WithHoursPostfix(deviceStatistics.OperatingHours.SinceInitialCommissioning),
				WithHoursPostfix(deviceStatistics.OperatingHours.SinceLastMaintenance)
			);

			AddValueMaintenanceInfo(
				Strings.ServiceAndMaintenanceOverviewStatisticsRunningTime,
				deviceStatistics.RunningTime.FormatToHoursAndMinutes(),
				deviceStatistics.RunningTimeSinceMaintenance.FormatToHoursAndMinutes()
			);

			// Power-on count has no since-maintenance reading and is shown as given, without
			// Culture formatting.
			AddValueInfo(
				Strings.ServiceAndMaintenanceOverviewStatisticsPowerOnCount,
				deviceStatistics.PowerOnCount
			);
		}
	}
}
