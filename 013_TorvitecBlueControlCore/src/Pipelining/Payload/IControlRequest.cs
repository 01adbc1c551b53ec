namespace Torvitec.BlueControl.Core.Pipelining.Payload
{
	/// <summary>
	/// A request that a <see cref="DevicePayload"/> carries to the device stage handling its type.
	/// </summary>
	public interface IControlRequest
	{
	}
}
