/*
 * True only for the two outcomes that led to a new page; None and NotNavigated give false.
 */
namespace Torvitec.BlueControl.Core.Connection
{
	public static class ConnectToDeviceResultExtensions
	{
		public static bool Navigated(this ConnectToDeviceResult result)
		{
			return result == ConnectToDeviceResult.NavigatedToServiceAndMaintenance ||
				   result == ConnectToDeviceResult.NavigatedToKindOfCommissioningSelection;
		}
	}
}
