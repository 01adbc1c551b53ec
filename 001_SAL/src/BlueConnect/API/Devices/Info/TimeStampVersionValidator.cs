/*
 * Tells whether a device's timestamps need last-month decoding: true for class 1 and for class 2
 * below ID 2.
 */
using System;

namespace SAL.BlueConnect.API.Devices.Info
{
	internal static class TimeStampVersionValidator
	{
		public static bool IsTimeStampWithLastMonthError(byte productClass, byte productID)
		{
			switch (productClass)
			{
				case 1:
					return true;
				case 3:
					return false;
				case 2:
					// For example, ID 1 compares as -1 and gives true, while ID 2 or higher gives
					// false.
					switch (Math.Sign(productID.CompareTo((byte)2)))
					{
						case 1:
						case 0:
							return false;
						case -1:
							return true;
						default:
							return false;
					}

				default:
					return false;
			}
		}
	}
}
