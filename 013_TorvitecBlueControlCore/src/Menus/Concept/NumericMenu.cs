/*
 * A menu whose numeric input is described by an ordered list of constraints; the parameterless
 * form uses the shared default constraint.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept
{
    using Torvitec.Core;
    using System.Collections.Generic;

    public class NumericMenu : Menu
    {
        public const short DefaultAllowedRangeMinimum = 0x0000;
        public const short DefaultAllowedRangeMaximum = 0x270F;

        public IReadOnlyList<NumericMenuConstraint> Constraints { get; }

        public NumericMenu() : this(NumericMenuConstraint.Default)
        { }

        public NumericMenu(NumericMenuConstraint constraint) : this(new[] { constraint })
        { }

        public NumericMenu(IEnumerable<NumericMenuConstraint> constraints)
        {
            Guard.ItemsNotNull(constraints, nameof(constraints));
            // The constraints are copied into a new list, so later changes to the caller's
            // sequence do not reach this menu.
            Constraints = new List<NumericMenuConstraint>(constraints);
        }
    }
}
