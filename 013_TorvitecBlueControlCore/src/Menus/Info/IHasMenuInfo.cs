/*
 * Contract for info flags, instruction text and a command that shows menu info.
 */
using System.Windows.Input;

namespace Torvitec.BlueControl.Core.Menus.Info
{
	public interface IHasMenuInfo
	{
		bool HasInfo { get; }

		bool HasInstructions { get; }

		string Instructions { get; }

		ICommand ShowInfoCommand { get; }
	}
}
