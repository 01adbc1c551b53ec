/*
 * Mock decoration that leaves the wrapped device unchanged except that it reports its product as
 * value 30.
 */
using SAL.BlueConnect.API.Devices.Info;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceDecorators;

public class Control545Decoration : MockDecoration
{
	public override Product Product => (Product)30;

	public Control545Decoration(IMockDevice device)
		: base(device)
	{
	}
}
