/*
 * Menu holding selectable parameters. They are sorted by value unless some value is negative, in
 * which case the given order is kept.
 */
using System.Collections.Generic;
using Torvitec.Core;
using System.Linq;

namespace Torvitec.BlueControl.Core.Menus.Concept
{
	public class ListMenu : Menu, IParameteredMenu
	{
		public List<Parameter> Parameters { get; private set; }

		public Parameter ParameterWithValue(short value)
		{
			// Returns null when no parameter has this value.
			return Parameters.FirstOrDefault(p => p.Value == value);
		}

		public ListMenu(IEnumerable<Parameter> parameters)
		{
			Guard.NotNull(parameters, nameof(parameters));

			var parametersChecked = Guard.ItemsNotNull(parameters, nameof(parameters));

			SortParameters(parametersChecked.ToList());
		}

		private void SortParameters(IList<Parameter> parameters)
		{
			// Example: values 3, -1, 2 stay in that order; values 3, 1, 2 become 1, 2, 3.
			if (parameters.Any(p => p.Value < 0))
			{
				this.Parameters = parameters.ToList();
				return;
			}

			this.Parameters = parameters.OrderBy(p => p.Value)
				.ToList();
		}
	}
}
