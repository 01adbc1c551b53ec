/*
 * Exposes a timestamp mediator through a property with a getter and a setter.
 */
namespace Torvitec.BlueControl.Core.Menus.Timing
{
	public interface IHasTimestampMediator
	{
		ITimestampMediator TimestampMediator { get; set; }
	}
}
