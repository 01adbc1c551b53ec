/*
 * Subclass of ServiceErrorData whose two constructors pass every argument to the base unchanged.
 * Its only own behavior is CreateTimeStamp, which hands the raw uint and the last-month flag to
 * TorvitecDateTime.FromTorvitecTimeStamp. Unlike ServiceData, it adds no daylight saving hour.
 */
using System;
using SAL.BlueConnect.API.Devices.Info;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using UTIL.Helper;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.ServiceError
{
	/// <summary>
	/// Error entry whose raw timestamp is decoded with the Torvitec format.
	/// </summary>
	public class IndustrieServiceErrorData : ServiceErrorData
	{
		protected internal IndustrieServiceErrorData(ServiceErrorStorage serviceErrorStorage, ServiceErrorCategory errorCategory, DateTime timeStamp, bool isLastMonthError = false) : base(serviceErrorStorage, errorCategory, timeStamp, isLastMonthError) { }

		protected internal IndustrieServiceErrorData(ServiceErrorStorage serviceErrorStorage, byte productClass, bool isLastMonthError = false) : base(serviceErrorStorage, productClass, isLastMonthError) { }

		protected override DateTime CreateTimeStamp(uint timeStamp, bool isLastMonthError = false)
		{
			return UTIL.Helper.TorvitecDateTime.FromTorvitecTimeStamp(timeStamp, isLastMonthError);
		}
	}
}
