/*
 * Abstract Menu subclass that adds one settable IsSystemTime flag.
 */
using Torvitec.BlueControl.Core.Menus.Conditions;

namespace Torvitec.BlueControl.Core.Menus.Concept
{
	public abstract class DateTimeMenu : Menu
	{
		public bool IsSystemTime { get; set; }
	}
}
