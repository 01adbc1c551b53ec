/*
 * Reads all service counters from the device and indexes them by service type. It packs them into
 * a DeviceStatistics, which the injected builder turns into the statistics section's items.
 * Door-cycle counters are read with the indexer and must be present. Text values fall back to the
 * unknown string, and running times fall back to zero. LoadAsync performs the device read and then
 * the build.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Builders;
using Torvitec.BlueControl.Core.Device.Api.Data;
using Torvitec.Core;
using IServiceData = SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.IServiceData;
using ServiceType = SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.ServiceType;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview.Loading
{
	public class StatisticsLoadJob : ContentLoadJob<OverviewType, BaseItemViewModel>
	{
		private readonly IStatisticsSectionBuilder _builder;

		public StatisticsLoadJob(IAsyncDevice device, IStatisticsSectionBuilder builder)
			: base(device)
		{
			Guard.NotNull(builder, nameof(builder));
			_builder = builder;
		}

		protected override OverviewType LoadedType => OverviewType.Statistics;

		/// <summary>
		/// uint.MaxValue is shown as the unknown text. Other values are printed with the invariant
		/// culture, so 1500 becomes "1500" with no group separator.
		/// </summary>
		private static string CheckForMaxInteger(uint value)
			=> value != uint.MaxValue ? value.ToString(CultureInfo.InvariantCulture) : Strings.CommonUnknownValue;

		/// <summary>
		/// An absent entry and a MaxValue entry give the same unknown text.
		/// </summary>
		private static string TryGetStringOrDefault(
			IDictionary<ServiceType, IServiceData> data,
			ServiceType type)
		{
			Guard.NotNull(data, nameof(data));

			if (!data.TryGetValue(type, out var value))
			{
				return Strings.CommonUnknownValue;
			}

			return CheckForMaxInteger(value.Value);
		}

		/// <summary>
		/// An absent entry becomes 0, not unknown, so a missing runtime appears as a zero duration.
		/// </summary>
		private static uint TryGetValueOrDefault(
			IDictionary<ServiceType, IServiceData> data,
			ServiceType type)
		{
			Guard.NotNull(data, nameof(data));
			return data.TryGetValue(type, out var value) ? value.Value : 0;
		}

		/// <inheritdoc/>
		public override async Task<IReadOnlyList<BaseItemViewModel>> LoadAsync(
			CancellationToken cancellationToken = default)
		{
			var statistics = await LoadFromDeviceAsync().ConfigureAwait(false);
			return _builder.Build(Device, statistics);
		}

		private async Task<DeviceStatistics> LoadFromDeviceAsync()
		{
			// ToDictionary throws if the device reports the same service type twice.
			var serviceData = (await Device.GetServiceDataAsync()
				.ConfigureAwait(false))
				.ToDictionary(sd => sd.ServiceType, sd => sd);

			// The indexer throws KeyNotFoundException if any door-cycle counter is missing, which
			// fails the whole load.
			var incompleteDoorCycles = new DoorOperatingCyclesInformation(
				serviceData[ServiceType.INCOMPLETE_DOOR_CYCLES].Value,
				serviceData[ServiceType.INCOMPLETE_DOOR_CYCLES_SINCE_MAINTENANCE].Value);

			var completeDoorCycles = new DoorOperatingCyclesInformation(
				serviceData[ServiceType.COMPLETE_DOOR_CYCLES].Value,
				serviceData[ServiceType.COMPLETE_DOOR_CYCLES_SINCE_MAINTENANCE].Value);

			var operatingHours = new OperatingHoursInformation(
				TryGetStringOrDefault(serviceData, ServiceType.OPERATING_HOURS),
				TryGetStringOrDefault(serviceData, ServiceType.OPERATING_HOURS_SINCE_MAINTENANCE));

			// A missing runtime yields 0, which becomes TimeSpan.Zero below.
			uint runningTime = TryGetValueOrDefault(serviceData, ServiceType.ENGINE_RUNTIME);
			uint runningTimeSinceMaintenance = TryGetValueOrDefault(serviceData, ServiceType.ENGINE_RUNTIME_MAINTENANCE);
			// Running times are seconds; for example 86400 becomes one day.
			var runningTimeSpan = System.TimeSpan.FromSeconds(runningTime);
			var runningTimeSinceMaintenanceSpan = System.TimeSpan.FromSeconds(runningTimeSinceMaintenance);

			string powerOnCount = TryGetStringOrDefault(serviceData, ServiceType.POWER_ON_COUNTER);
			string reLearningTripForce = TryGetStringOrDefault(serviceData, ServiceType.RE_LEARNING_TRIP_FORCE_DOOR_CYCLES);
			string reLearningTripPosition = TryGetStringOrDefault(serviceData, ServiceType.RE_LEARNING_TRIP_POSITION_DOOR_CYCLES);
			string counterDriveInstructions = TryGetStringOrDefault(serviceData, ServiceType.COUNTER_DRIVE_INSTRUCTIONS);
			string counterReverseDrives = TryGetStringOrDefault(serviceData, ServiceType.COUNTER_REVERSE_DRIVES);

			// Complete cycles are passed before incomplete ones, although the incomplete cycles
			// were read first.
			return new DeviceStatistics(
				completeDoorCycles,
				incompleteDoorCycles,
				operatingHours,
				runningTimeSpan,
				runningTimeSinceMaintenanceSpan,
				powerOnCount,
				reLearningTripForce,
				reLearningTripPosition,
				counterDriveInstructions,
				counterReverseDrives);
		}
	}
}
