/*
 * Concrete Menu subclass with no members beyond those it inherits.
 */
using Torvitec.BlueControl.Core.Menus.Conditions;

namespace Torvitec.BlueControl.Core.Menus.Concept
{
	public class ManualInputMenu : Menu
	{
		public ManualInputMenu()
		{
		}
	}
}
