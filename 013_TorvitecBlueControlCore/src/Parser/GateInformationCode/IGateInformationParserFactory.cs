using Torvitec.BlueControl.Core.Device;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode
{
	/// <summary>
	/// Picks the parsing strategy that matches the device.
	/// </summary>
	public interface IGateInformationParserFactory
	{
		/// <summary>
		/// Creates a parser for the specified device.
		/// </summary>
		/// <param name="device">Device to determine the correct strategy.</param>
		/// <returns></returns>
		IGateInformationParser ParserForDevice(DeviceIdentifier device);
	}
}
