/*
 * Builds the list of row view models for a device-statistics section. It uses the same fresh-list,
 * fill, hand-back-and-clear cycle as the control-information builder, with rows added through
 * AddValueInfo and AddValueMaintenanceInfo. Numbers are formatted by subclasses with the settable
 * Culture, and hour values are wrapped in a localized hours text.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Builders
{
	using System.Collections.Generic;
	using System.Globalization;
	using App.Core.BlueConnect.Api.Devices;
	using App.Core.ViewModels;
	using Device.Api.Data;
	using Extensions;
	using Torvitec.Core;
	using Localization;

	public abstract class BaseStatisticsSectionBuilder : IStatisticsSectionBuilder
	{
		/// <summary>
		/// Defaults to the culture current when the builder is created; the setter rejects null.
		/// </summary>
		private CultureInfo _culture = CultureInfo.CurrentCulture;
		/// <summary>
		/// Holds the rows only during Build and is null otherwise.
		/// </summary>
		private List<BaseItemViewModel> _result;

		public CultureInfo Culture
		{
			get => _culture;
			set
			{
				Guard.NotNull(value, nameof(value));
				_culture = value;
			}
		}

		#region - IStatisticsSectionBuilder -

		public IReadOnlyList<BaseItemViewModel> Build(
			IAsyncDevice device,
			DeviceStatistics deviceStatistics)
		{
			Guard.NotNull(device, nameof(device));
			Guard.NotNull(deviceStatistics, nameof(deviceStatistics));

			PrepareResultList();

			BuildItems(deviceStatistics);

			return FinalizeResultList();
		}

		#endregion

		private void PrepareResultList() => _result = new List<BaseItemViewModel>();

		/// <summary>
		/// Inserts the value into the localized text for the hours unit key; the value is passed
		/// through as given, not formatted with Culture.
		/// </summary>
		protected static string WithHoursPostfix(string value) =>
			Strings.LanguageBinder.GetText("service_and_maintenance_overview_unit_hours", value);

		private IReadOnlyList<BaseItemViewModel> FinalizeResultList()
		{
			var result = _result;

			_result = null;

			return result;
		}

		protected abstract void BuildItems(DeviceStatistics deviceStatistics);

		protected void AddValueInfo(
			string label,
			string value)
		{
			_result.Add(new ValueInfoViewModel(
				label,
				value
			));
		}

		/// <summary>
		/// Adds a row with two readings: the value since initial commissioning, and the value since
		/// the last maintenance.
		/// </summary>
		protected void AddValueMaintenanceInfo(
			string label,
			string value,
			string sinceMaintenanceValue)
		{
			_result.Add(new ValueInfoMaintenanceViewModel(
				label,
				value,
				sinceMaintenanceValue
			));
		}
	}
}
