/*
 * Holds a maintenance entry as a door cycle count and its time, neither changeable after
 * construction. The raw constructor decodes the uint with TorvitecDateTime and chains to the
 * DateTime constructor, so both paths fill the same two fields. The DateTime overload takes a time
 * that has already been decoded.
 */
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using System;
using UTIL.Extensions;
using UTIL.Helper;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance
{
	/// <summary>
	/// Service maintenance data.
	/// </summary>
	public class ServiceMaintenanceData : IServiceMaintenanceData
	{
		#region Private Members

		uint _doorCycles;
		DateTime _dateTime;

		#endregion


		#region ctor

		public ServiceMaintenanceData(uint doorCycles, uint timeStamp, bool isLastMonthError = false) : this(doorCycles, TorvitecDateTime.FromTorvitecTimeStamp(timeStamp, isLastMonthError)) { }

		public ServiceMaintenanceData(uint doorCycles, DateTime timeStamp)
		{
			_dateTime = timeStamp;
			_doorCycles = doorCycles;
		}

		#endregion

		#region Interface Implementation IServiceMaintenanceData

		public DateTime Timestamp
		{
			get { return _dateTime; }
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
			// Prints the time in the general date-time format of the current culture, then the
			// door cycles.
			return Timestamp.ToString("G") + ": " + DoorCycles;
		}
		#endregion
	}
}
