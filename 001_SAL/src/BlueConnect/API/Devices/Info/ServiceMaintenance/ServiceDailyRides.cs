/*
 * Holds one ride as a drive direction and the time it happened, fixed once constructed. The raw
 * constructor casts the byte to DriveDirection and decodes the uint with TorvitecDateTime using
 * the last-month flag, then passes both to the typed constructor.
 */
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using System;
using UTIL.Extensions;
using UTIL.Helper;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance
{
	/// <summary>
	/// Service daily rides.
	/// </summary>
	public class ServiceDailyRides : IDailyRides
	{
		#region Private Members

		DriveDirection _driveDirection;
		DateTime _timeStamp;

		#endregion

		#region Interface Implementation IServiceDailyRides

		public DriveDirection DriveDirection
		{
			get { return _driveDirection; }
		}

		public DateTime Timestamp
		{
			get { return _timeStamp; }
		}

		#endregion

		#region ctor

		public ServiceDailyRides(byte driveDirection, uint timeStamp, bool isLastMonthError = false) : this((DriveDirection)driveDirection, TorvitecDateTime.FromTorvitecTimeStamp(timeStamp, isLastMonthError)) { }

		public ServiceDailyRides(DriveDirection driveDirection, DateTime timeStamp)
		{
			_driveDirection = driveDirection;
			_timeStamp = timeStamp;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// String representation
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			// Prints the time in the current culture's general ("G") format, then the direction's
			// description.
			return Timestamp.ToString("G") + ": " + _driveDirection.GetDescription();
		}

		#endregion
	}
}
