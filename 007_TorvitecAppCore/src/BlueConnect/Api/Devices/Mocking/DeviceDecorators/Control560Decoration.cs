/*
 * Mock decoration that leaves the wrapped device unchanged except that it reports its product as
 * value 10.
 */
using SAL.BlueConnect.API.Devices.Info;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceDecorators;

public class Control560Decoration : MockDecoration
{
	public override Product Product => (Product)10;

	public Control560Decoration(IMockDevice device)
		: base(device)
	{
	}
}
