/*
 * Constraint provider that returns the menu's first constraint, ignoring all conditions.
 * FirstSatisfiedNumericMenuConstraint uses it as its fallback.
 */
using Torvitec.Core;
using Torvitec.BlueControl.Core.Menus.Concept;

namespace Torvitec.BlueControl.Core.Menus.Conditions.Visitors
{
    public class FirstNumericMenuConstraint : INumericMenuConstraintProvider
    {
        private readonly NumericMenu _menu;

        public FirstNumericMenuConstraint(NumericMenu menu)
        {
            Guard.NotNull(menu, nameof(menu));

            _menu = menu;
        }

        public NumericMenuConstraint Constraint
        {
            // Requires the menu to have at least one constraint; index 0 is read on every access.
            get { return _menu.Constraints[0]; }
        }
    }
}
