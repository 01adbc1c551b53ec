/*
 * Builds a daily-ride entry for the event feed from a drive direction and a timestamp. The entry's
 * text is the localized string for that direction, chosen once in the constructor. Its event type
 * is always DailyRide.
 */
using System;
using Torvitec.BlueControl.Core.Localization;
using DriveDirection = SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces.DriveDirection;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels
{
	public class DailyRidesEventViewModel : LabelledEventViewModel
	{
		public DailyRidesEventViewModel(DriveDirection driveDirection, DateTimeOffset timestamp)
			: base(timestamp)
		{
			Text = TextForDriveDirection(driveDirection);
		}

		/// <summary>
		/// Set once in the constructor and never recomputed.
		/// </summary>
		public override string Text { get; }

		public override EventType EventType => EventType.DailyRide;

		/// <summary>
		/// Each listed direction maps to its own string. UNDEFINED and any value not listed fall
		/// through to the unknown text, so a new enum member shows as unknown instead of throwing.
		/// </summary>
		private static string TextForDriveDirection(DriveDirection driveDirection)
		{
			switch (driveDirection)
			{
				case DriveDirection.STOP:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesStop;
				case DriveDirection.OPEN:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesOpen;
				case DriveDirection.CLOSE:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesClose;
				case DriveDirection.PARTIALLY_OPEN:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesPartial;
				case DriveDirection.RWA:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesRwa;
				case DriveDirection.VENTILATION_POSITION:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesVentilation;
				case DriveDirection.UNDEFINED:
				default:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesUnknown;
			}
		}
	}
}
