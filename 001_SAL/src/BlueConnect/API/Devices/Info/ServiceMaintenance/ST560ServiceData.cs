/*
 * Decodes service counters for devices of product class 3, which ServiceData.CreateServiceData
 * routes here, by overriding the two hooks that the base constructor calls. CreateServiceType maps
 * codes 0 to 16 as ServiceData does, but maps 17 and 18 to the engine runtime types and moves
 * ELEMENTS_COUNTER to 19. CreateTimeStamp decodes the same timestamp types as the base but adds no
 * daylight saving hour.
 */
using System;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using UTIL.Extensions;
using UTIL.Helper;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance
{

	/// <summary>
	/// ST560 service data.
	/// </summary>
	public class ST560ServiceData : ServiceData
	{
		#region ctor

		/// <summary>
		/// Reached through the base constructor, which passes isLastMonthError on to
		/// CreateTimeStamp.
		/// </summary>
		protected internal ST560ServiceData(byte serviceType, uint value, bool isLastMonthError = false) : base(serviceType, value, isLastMonthError) { }

		/// <summary>
		/// The enum is cast back to a byte and mapped again through CreateServiceType, with the
		/// last-month flag left at false.
		/// </summary>
		protected internal ST560ServiceData(ServiceType serviceType, uint value) : this((byte)serviceType, value) { }
		#endregion

		#region Virtual Implementation

		protected override ServiceType CreateServiceType(byte serviceType) => serviceType switch
		{
			0 => Interfaces.ServiceType.POWER_ON_COUNTER,
			1 => Interfaces.ServiceType.OPERATING_HOURS,
			2 => Interfaces.ServiceType.OPERATING_HOURS_SINCE_MAINTENANCE,
			3 => Interfaces.ServiceType.MAINTENANCE_COUNTER,
			4 => Interfaces.ServiceType.COMPLETE_DOOR_CYCLES_SINCE_MAINTENANCE,
			5 => Interfaces.ServiceType.INCOMPLETE_DOOR_CYCLES_SINCE_MAINTENANCE,
			6 => Interfaces.ServiceType.INITIAL_START_UP_TIMESTAMP,
			7 => Interfaces.ServiceType.COMPLETE_DOOR_CYCLES,
			8 => Interfaces.ServiceType.INCOMPLETE_DOOR_CYCLES,
			9 => Interfaces.ServiceType.FACTORY_RESET_TIMESTAMP,
			10 => Interfaces.ServiceType.FACTORY_RESET_COUNTER,
			11 => Interfaces.ServiceType.RE_LEARNING_TRIP_FORCE_TIMESTAMP,
			12 => Interfaces.ServiceType.RE_LEARNING_TRIP_POSITION_TIMESTAMP,
			13 => Interfaces.ServiceType.RE_LEARNING_TRIP_FORCE_DOOR_CYCLES,
			14 => Interfaces.ServiceType.RE_LEARNING_TRIP_POSITION_DOOR_CYCLES,
			15 => Interfaces.ServiceType.COUNTER_DRIVE_INSTRUCTIONS,
			16 => Interfaces.ServiceType.COUNTER_REVERSE_DRIVES,
			17 => Interfaces.ServiceType.ENGINE_RUNTIME,
			18 => Interfaces.ServiceType.ENGINE_RUNTIME_MAINTENANCE,
			19 => Interfaces.ServiceType.ELEMENTS_COUNTER,
			_ => Interfaces.ServiceType.UNKNOWN
		};

		/// <summary>
		/// Runs inside the base constructor, before any constructor body of this class, so it reads
		/// the ServiceType property that the base has already set.
		/// </summary>
		protected override void CreateTimeStamp(ServiceType serviceType, uint value, bool isLastMonthError = false)
		{
			// Only types whose name contains TIMESTAMP are decoded. UInt32.MaxValue leaves
			// Timestamp at DateTime.MinValue, which ToString reports as UNDEFINED.
			if (ServiceType.ToString().Contains("TIMESTAMP") && value != UInt32.MaxValue)
			{
				Timestamp = TorvitecDateTime.FromTorvitecTimeStamp(value, isLastMonthError);
				return;
			}

			Timestamp = DateTime.MinValue;
		}

		#endregion
	}
}
