/*
 * One selectable value of a menu, with display text, an optional condition, an action and flags.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept
{
    using Conditions;
    using System.Globalization;

    public class Parameter : IConditionable
    {
        private string _representation = string.Empty;

        public short Value { get; }

        public string Representation
        {
            get
            {
                // An explicitly set representation wins; assigning null or an empty string goes
                // back to formatting Value.
                if (!string.IsNullOrEmpty(_representation))
                {
                    return _representation;
                }

                if (Value < 0)
                {
                    return Value.ToString("D", CultureInfo.InvariantCulture);
                }

                // Non-negative values are padded to at least two digits: 5 gives "05" and 123
                // gives "123", while -3 gives "-3" through the branch above.
                return Value.ToString("D2", CultureInfo.InvariantCulture);
            }
            set { _representation = value; }
        }

        public string Text { get; set; }

        public ICondition Condition { get; set; }

        public ControlAction Action { get; set; }

        public ParameterFunctionalType FunctionalType { get; set; }

        public bool IsFactorySetting { get; set; }

        public Parameter(short value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return $"Parameter #{Value} {Text}";
        }
    }
}
