/*
 * Enum of functional types for parameters; None is the zero default.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept
{
	public enum ParameterFunctionalType
	{
		None,

		Functional1,

		Functional2,

		Functional3,

		Functional4
	}
}
