/*
 * Contract that exposes one numeric menu constraint through a read-only property.
 */
using Torvitec.BlueControl.Core.Menus.Concept;

namespace Torvitec.BlueControl.Core.Menus.Conditions.Visitors
{
	public interface INumericMenuConstraintProvider
	{
		NumericMenuConstraint Constraint { get; }
	}
}
