/*
 * Outcome of a single menu change, as returned by IMenuLifecycle operations.
 */
namespace Torvitec.BlueControl.Core.Menus.Journaling
{
	public enum MenuChangeResult
	{
		New,

		Reverted,

		Ignored
	}
}
