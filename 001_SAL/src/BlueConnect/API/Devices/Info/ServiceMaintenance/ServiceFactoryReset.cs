/*
 * Holds a factory reset as a door cycle count and the time of the reset, neither changeable after
 * construction. The constructor decodes the raw timestamp once with TorvitecDateTime, passing the
 * last-month flag. Unlike ServiceData, it has no special case for any raw value.
 */
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using System;
using UTIL.Extensions;
using UTIL.Helper;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance
{
	/// <summary>
	/// Service factory reset.
	/// </summary>
	public class ServiceFactoryReset : IServiceFactoryReset
	{
		#region Private Members

		DateTime _timeStamp;
		uint _doorCycles;

		#endregion

		#region ctor

		public ServiceFactoryReset(uint doorCycles, uint timesTamp, bool isLastMonthError = false)
		{
			_doorCycles = doorCycles;
			_timeStamp = TorvitecDateTime.FromTorvitecTimeStamp(timesTamp, isLastMonthError);
		}

		#endregion

		#region Interface Implementation IServiceMaintenanceData

		public DateTime Timestamp
		{
			get { return _timeStamp; }
		}

		public uint DoorCycles
		{
			get { return _doorCycles; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// String representation
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			// Prints the time in the current culture's general format, then the door cycles.
			return Timestamp.ToString("G") + ": " + DoorCycles;
		}

		#endregion
	}
}
