/*
 * Concrete DateTimeMenu subclass with no members of its own.
 */
using Torvitec.BlueControl.Core.Menus.Conditions;

namespace Torvitec.BlueControl.Core.Menus.Concept
{
	public class DayMonthMenu : DateTimeMenu
	{
		public DayMonthMenu()
		{
		}
	}
}
