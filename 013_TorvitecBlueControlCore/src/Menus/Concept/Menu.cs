/*
 * Base menu model identified by both a number and an index, with display text, a startup flag and
 * an optional gating condition.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Conditions;

namespace Torvitec.BlueControl.Core.Menus.Concept
{
	public class Menu : IConditionable
	{
		public MenuNumber Number { get; set; }
		public MenuIndex Index { get; set; }

		public string Text { get; set; }

		public bool InitialStartup { get; set; }

		public ICondition Condition { get; set; }

		public override string ToString()
		{
			// Produces the type name, then the number after '#', the index in parentheses, then
			// the text.
			return string.Format("{0} #{1} (index {2}) {3}", GetType().Name, Number, Index, Text);
		}
	}
}
