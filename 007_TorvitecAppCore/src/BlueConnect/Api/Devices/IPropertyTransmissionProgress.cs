/*
 * Reports the progress of a property transfer as a transmitted count out of a total.
 */
namespace Torvitec.App.Core.BlueConnect.Api.Devices
{
	public interface IPropertyTransmissionProgress
	{
		int Transmitted { get; }
		int Total { get; }
	}
}
