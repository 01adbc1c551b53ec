/*
 * Event data pairing a numeric menu with a constraint, both required to be non-null and fixed
 * after construction.
 */
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;
using System;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
    public class NumericMenuConstraintSatisfiedEventArgs : EventArgs
    {
        public NumericMenu Menu { get; }
        public NumericMenuConstraint Constraint { get; }

        public NumericMenuConstraintSatisfiedEventArgs(NumericMenu menu, NumericMenuConstraint constraint)
        {
            Guard.NotNull(menu, nameof(menu));
            Guard.NotNull(constraint, nameof(constraint));

            Menu = menu;
            Constraint = constraint;
        }
    }
}
