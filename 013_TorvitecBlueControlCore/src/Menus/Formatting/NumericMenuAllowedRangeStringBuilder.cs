/*
 * Builds a range hint from the provider's current constraint as minimum, unit, separator, maximum,
 * unit. With minimum 5, maximum 60 and unit "s" the result is "5s - 60s", with no space before the
 * unit. The constraint is read anew on every get, so the text follows any change in what the
 * provider returns.
 */
using System.Text;
using Torvitec.BlueControl.Core.Menus.Conditions.Visitors;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Formatting
{
    public class NumericMenuAllowedRangeStringBuilder
    {
        private const string RangeSeparator = " - ";

        private readonly INumericMenuConstraintProvider _constraint;
        
        public NumericMenuAllowedRangeStringBuilder(INumericMenuConstraintProvider constraint)
        {
            Guard.NotNull(constraint, nameof(constraint));

            _constraint = constraint;
        }

        public string Instruction
        {
            get
            {
                var numericMenu = _constraint.Constraint;
                var unit = numericMenu.Unit;
                var minimum = numericMenu.AllowedRange.Minimum;
                var maximum = numericMenu.AllowedRange.Maximum;

                return new StringBuilder()
                    .Append(minimum)
                    .Append(unit)
                    .Append(RangeSeparator)
                    .Append(maximum)
                    .Append(unit)
                    .ToString();
            }
        }
    }

}
