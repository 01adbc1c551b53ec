/*
 * Menu whose parameter list is always sorted ascending by value, negatives included. ListMenu, by
 * contrast, keeps the given order when any value is negative.
 */
using System.Collections.Generic;
using Torvitec.Core;
using System.Linq;

namespace Torvitec.BlueControl.Core.Menus.Concept
{
	public class FunctionalListMenu : Menu, IParameteredMenu
	{
		public List<Parameter> Parameters { get; }

		public Parameter ParameterWithValue(short value)
		{
			// Returns null when no parameter has the value. With duplicate values, the first in
			// the stable sorted order wins.
			return Parameters.FirstOrDefault(p => p.Value == value);
		}

		public FunctionalListMenu(IEnumerable<Parameter> parameters)
		{
			IEnumerable<Parameter> parametersChecked = Guard.ItemsNotNull(parameters, nameof(parameters));

			Parameters = parametersChecked.OrderBy(p => p.Value).ToList();
		}
	}
}
