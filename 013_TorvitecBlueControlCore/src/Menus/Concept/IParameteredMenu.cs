using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Menus.Concept
{
	/// <summary>
	/// A menu whose value is chosen from a fixed list of parameters.
	/// </summary>
	public interface IParameteredMenu
	{
		/// <summary>
		/// Contained parameters/options of the menu.
		/// </summary>
		List<Parameter> Parameters { get; }

		/// <summary>
		/// Gets the parameter set on gate or control with the given value.
		/// </summary>
		/// <param name="value">Parameter value.</param>
		/// <returns>Parameter with matching value.</returns>
		Parameter ParameterWithValue(short value);
	}
}
