/*
 * Turns a raw service code and its 32-bit value from a device into a typed entry with an optional
 * timestamp. CreateServiceData picks ST560ServiceData for product class 3 and ServiceData
 * otherwise, and asks TimeStampVersionValidator whether timestamps use last-month decoding. The
 * constructor first maps the code with CreateServiceType and then calls CreateTimeStamp. Both are
 * virtual, so a subclass decides the mapping and the decoding during base construction.
 * UInt32.MaxValue marks an undefined value throughout.
 */
using System;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using UTIL.Extensions;
using UTIL.Helper;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance
{

	/// <summary>
	/// Service data.
	/// </summary>
	public class ServiceData : IServiceData
	{
		#region Private Members

		ServiceType _serviceType;
		uint _value;

		#endregion

		#region factory
		public static IServiceData CreateServiceData(byte serviceType, uint value, byte productClass, byte productId)
		{
			// For class 3 the validator returns false, so ST560 entries built here never use
			// last-month decoding.
			if (productClass == 3)
				return new ST560ServiceData(serviceType, value, TimeStampVersionValidator.IsTimeStampWithLastMonthError(productClass, productId));

			return new ServiceData(serviceType, value, TimeStampVersionValidator.IsTimeStampWithLastMonthError(productClass, productId));
		}

		/// <summary>
		/// Takes an already typed ServiceType and ignores ProductId. Timestamps are decoded with
		/// the last-month flag at false.
		/// </summary>
		public static IServiceData CreateServiceDataFactory(ServiceType serviceType, uint value, byte productClass, byte ProductId)
		{
			if (productClass == 3)
				return new ST560ServiceData(serviceType, value);

			return new ServiceData(serviceType, value);
		}
		#endregion

		#region ctor

		/// <summary>
		/// isLastMonthError is forwarded to CreateTimeStamp, which uses it to decode the
		/// timestamp.
		/// </summary>
		protected ServiceData(byte serviceType, uint value, bool isLastMonthError = false)
		{
			// Must run before CreateTimeStamp, which reads the ServiceType property rather than
			// its parameter.
			_serviceType = CreateServiceType(serviceType);
			_value = value;

			CreateTimeStamp(this.ServiceType, this.Value, isLastMonthError);
		}

		protected ServiceData(ServiceType serviceType, uint value) : this((byte)serviceType, value) { }
		#endregion

		#region Interface implementation IServiceData

		public ServiceType ServiceType
		{
			get { return _serviceType; }
		}

		public uint Value
		{
			get { return _value; }
		}

		public DateTime Timestamp
		{
			get;
			protected set;
		}

		protected virtual void CreateTimeStamp(ServiceType serviceType, uint value, bool isLastMonthError = false)
		{
			if (ServiceType.ToString().Contains("TIMESTAMP") && value != UInt32.MaxValue)
			{
				Timestamp = TorvitecDateTime.FromTorvitecTimeStamp(value, isLastMonthError);

				// Checks the decoded time against the current time zone's daylight saving rules
				// and adds one hour inside that period. For example, a decoded 10:00 that falls in
				// daylight saving time becomes 11:00.
				if (Timestamp.IsDaylightSavingTime())
					Timestamp = Timestamp.AddHours(1);
			}
			else
				Timestamp = DateTime.MinValue;
		}

		/// <summary>
		/// Code 17 maps to ELEMENTS_COUNTER here, unlike in ST560ServiceData, and any code above 17
		/// becomes UNKNOWN.
		/// </summary>
		protected virtual ServiceType CreateServiceType(byte serviceType) => serviceType switch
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
			17 => Interfaces.ServiceType.ELEMENTS_COUNTER,
			_ => Interfaces.ServiceType.UNKNOWN
		};

		#endregion

		#region Public Methods

		/// <summary>
		/// String representation
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			// Timestamp types report their time, or UNDEFINED when it is MinValue. Other types
			// report Value, for example "description: 1234", or UNDEFINED for UInt32.MaxValue.
			if (_serviceType.ToString().Contains("TIMESTAMP"))
			{
				if (Timestamp == DateTime.MinValue)
					return _serviceType.GetDescription() + ": UNDEFINED";
				return _serviceType.GetDescription() + ": " + Timestamp.ToString("G");
			}
			if (Value == UInt32.MaxValue)
				return _serviceType.GetDescription() + ": UNDEFINED";
			return _serviceType.GetDescription() + ": " + Value;
		}

		#endregion
	}
}
