/*
 * Counts transmitted items against a total that is fixed at construction; with Transmitted 3 and
 * Total 10, ToString gives "3/10".
 */
namespace Torvitec.App.Core.BlueConnect.Api.Devices;

public class PropertyTransmissionProgress : IPropertyTransmissionProgress
{
	public int Transmitted { get; set; }
	public int Total       { get; }

	public PropertyTransmissionProgress(int total)
	{
		Total = total;
	}

	public override string ToString() => $"{Transmitted}/{Total}";
}
