/*
 * Tells automatic execution from manual; Automatic is the zero default.
 */
namespace Torvitec.BlueControl.Core.Pipelining.Payload
{
	public enum ExecutionKind
	{
		Automatic,

		Manual
	}
}
