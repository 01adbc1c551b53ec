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

		public override string Text { get; }

		public override EventType EventType => EventType.DailyRide;

		/// <summary>
		/// Any direction not listed, including Unknown, falls back to the unknown text.
		/// </summary>
		private static string TextForDriveDirection(DriveDirection driveDirection)
		{
			switch (driveDirection)
			{
				case DriveDirection.Stop:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesStop;
				case DriveDirection.Open:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesOpen;
				case DriveDirection.Close:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesClose;
				case DriveDirection.PositionSpecific:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesPartial;
				case DriveDirection.Rwa:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesRwa;
				case DriveDirection.Ventilation:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesVentilation;
				case DriveDirection.Unknown:
				default:
					return Strings.ServiceAndMaintenanceEventfeedDailyRidesUnknown;
			}
		}
	}
}
