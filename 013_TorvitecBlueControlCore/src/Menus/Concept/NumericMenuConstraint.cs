/*
 * Describes one allowed numeric range for a numeric menu, with a default value, a unit text and an
 * optional condition for when it applies.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept
{
    using Conditions;
    using Torvitec.Core;
    using ToBeMovedToAppCore;

    public class NumericMenuConstraint : IConditionable
    {
        /// <summary>
        /// One shared instance used by every parameterless NumericMenu; its Condition is settable,
        /// so assigning it affects all of them.
        /// </summary>
        public static readonly NumericMenuConstraint Default = new NumericMenuConstraint();

        public ICondition Condition { get; set; }

        public Range<short> AllowedRange { get; }

        public short DefaultValue { get; }

        public string Unit { get; }

        /// <summary>
        /// With no arguments the range runs from the default minimum to the default maximum, the
        /// default value is the minimum, the unit is empty and there is no condition.
        /// </summary>
        public NumericMenuConstraint(
            short minimum = NumericMenu.DefaultAllowedRangeMinimum,
            short maximum = NumericMenu.DefaultAllowedRangeMaximum,
            short defaultValue = NumericMenu.DefaultAllowedRangeMinimum,
            string unit = "",
            ICondition condition = null)
        {
            Guard.NotNull(unit, nameof(unit));

            AllowedRange = new Range<short>(minimum, maximum);
            DefaultValue = defaultValue;
            Unit = unit;
            Condition = condition;
        }

        public override string ToString()
        {
            return $"{GetType().Name} with value {AllowedRange}, default={DefaultValue} {Unit}, {Condition}";
        }
    }
}
