/*
 * Fills the statistics section for the ST_545 and ST_560 door controls. The first four rows pair
 * the total since initial commissioning with the count since last maintenance: incomplete cycles,
 * complete cycles, operating hours and running time. Five single-value rows follow: power-on
 * count, relearning-trip force and position, drive instructions, and reverse drives. Cycle counts
 * are formatted with the builder's Culture, hours carry the localized suffix, running times go
 * through FormatToHoursAndMinutes, and the single values are shown as the statistics supply them.
 * The row order here is the order shown to the user.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Builders
{
	using Device.Api.Data;
	using Extensions;
	using Torvitec.Core;
	using Localization;
	using SAL.BlueConnect.API.Devices.Info;

	[ControlTypeDependent(Product.ST_545, Product.ST_560)]
	public class DoorControlStatisticsSectionBuilder : BaseStatisticsSectionBuilder
	{
		protected override void BuildItems(DeviceStatistics deviceStatistics)
		{
			Guard.NotNull(deviceStatistics, nameof(deviceStatistics));

			// Incomplete cycles come first, ahead of complete cycles.
			AddValueMaintenanceInfo(
				Strings.ServiceAndMaintenanceOverviewStatisticsIncompleteDoorCycles,
				deviceStatistics.IncompleteDoorCycles.SinceInitialCommissioning.ToString(Culture),
				deviceStatistics.IncompleteDoorCycles.SinceLastMaintenance.ToString(Culture)
			);

			AddValueMaintenanceInfo(
				Strings.ServiceAndMaintenanceOverviewStatisticsCompleteDoorCycles,
				deviceStatistics.CompleteDoorCycles.SinceInitialCommissioning.ToString(Culture),
				deviceStatistics.CompleteDoorCycles.SinceLastMaintenance.ToString(Culture)
			);

			// Operating hours are already strings and only get the localized unit wrapped around
			// them, so Culture does not apply.
			AddValueMaintenanceInfo(
				Strings.ServiceAndMaintenanceOverviewStatisticsOperatingHours,
				WithHoursPostfix(deviceStatistics.OperatingHours.SinceInitialCommissioning),
				WithHoursPostfix(deviceStatistics.OperatingHours.SinceLastMaintenance)
			);

			// The two running times come from separate properties rather than from a
			// since-commissioning/since-maintenance pair.
			AddValueMaintenanceInfo(
				Strings.ServiceAndMaintenanceOverviewStatisticsRunningTime,
				deviceStatistics.RunningTime.FormatToHoursAndMinutes(),
				deviceStatistics.RunningTimeSinceMaintenance.FormatToHoursAndMinutes()
			);

			// From here on, each row carries a single value with no since-maintenance reading, and
			// is passed through without formatting.
			AddValueInfo(
				Strings.ServiceAndMaintenanceOverviewStatisticsPowerOnCount,
				deviceStatistics.PowerOnCount
			);

			AddValueInfo(
				Strings.ServiceAndMaintenanceOverviewStatisticsRelearningTripForce,
				deviceStatistics.ReLearningTripForce
			);

			AddValueInfo(
				Strings.ServiceAndMaintenanceOverviewStatisticsRelearningTripPosition,
				deviceStatistics.ReLearningTripPosition
			);

			AddValueInfo(
				Strings.ServiceAndMaintenanceOverviewStatisticsCounterDrive,
				deviceStatistics.CounterDriveInstructions
			);

			AddValueInfo(
				Strings.ServiceAndMaintenanceOverviewStatisticsCounterReverseDrive,
				deviceStatistics.CounterReverseDrives
			);
		}
	}
}
