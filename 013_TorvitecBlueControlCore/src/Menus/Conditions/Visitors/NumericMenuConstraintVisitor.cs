/*
 * Reports, through the ConstraintSatisfied event, each constraint of a numeric menu whose
 * condition is absent or holds, in the order of menu.Constraints. Non-numeric menus, and numeric
 * menus whose own condition fails, raise nothing. Results are only passed on through the event and
 * nothing is stored.
 */
using System;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Visitors;

namespace Torvitec.BlueControl.Core.Menus.Conditions.Visitors
{
    public class NumericMenuConstraintVisitor : BaseMenuVisitor
    {
        public event EventHandler<NumericMenuConstraintSatisfiedEventArgs> ConstraintSatisfied;

        public override void Visit(Concept.Menu menu, IMenuLifecycle lifecycle)
        {
            Guard.NotNull(menu, nameof(menu));
            Guard.NotNull(lifecycle, nameof(lifecycle));

            var numericMenu = menu as NumericMenu;
            if (numericMenu != null)
            {
                VisitNumericMenu(numericMenu, lifecycle);
            }
        }

        private void VisitNumericMenu(NumericMenu menu, IMenuLifecycle lifecycle)
        {
            // The menu-level condition gates all of its constraints: if it fails, no event is
            // raised for any of them.
            if (menu.Condition != null && !menu.Condition.IsSatisfied(lifecycle.Values, lifecycle.IdentifierLookup, lifecycle.AvailabilityLookup))
            {
                return;
            }

            foreach (var constraint in menu.Constraints)
            {
                Visit(menu, constraint, lifecycle);
            }
        }

        private void Visit(NumericMenu menu, NumericMenuConstraint constraint, IMenuLifecycle lifecycle)
        {
            if (constraint.Condition == null || constraint.Condition.IsSatisfied(lifecycle.Values, lifecycle.IdentifierLookup, lifecycle.AvailabilityLookup))
            {
                // Raised once per satisfied constraint, so one visit can raise several events;
                // without subscribers nothing happens.
                ConstraintSatisfied?.Invoke(this, new NumericMenuConstraintSatisfiedEventArgs(menu, constraint));
            }
        }
    }
}
