/*
 * Asynchronously loads a read-only list of menu infos for one control.
 */
using Torvitec.BlueControl.Core.Device;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Menus.Info
{
	public interface IMenuInfoProvider
	{
		Task<IReadOnlyList<MenuInfo>> MenuInfosForControlAsync(Control control);
	}
}
