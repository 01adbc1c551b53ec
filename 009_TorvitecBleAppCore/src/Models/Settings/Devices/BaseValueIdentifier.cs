/*
 * Holds two reserved byte identifiers for channel categories, at the top of the byte range.
 */
namespace Torvitec.BleApp.Core.Models.Settings.Devices
{
	public class BaseValueIdentifier
	{

		public const byte ChannelCategory1 = 254;
		public const byte ChannelCategory2 = 253;
	}
}
