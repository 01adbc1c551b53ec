/*
 * Closed set of unit symbols, with Hours as the only instance, because the constructor is private.
 * Two units are equal when their symbol text matches ordinally.
 */
using Torvitec.Core;
namespace Torvitec.BlueControl.Core.Converters.Specifiers
{
    public class Unit
    {
        public static readonly Unit Hours = new Unit("h");

        private Unit(string unit)
        {
            Guard.NotNull(unit, nameof(unit));
            Value = unit;
        }

        public string Value { get; }

        public override bool Equals(object obj)
        {
            var unit = obj as Unit;
            return unit != null && Value.Equals(unit.Value, System.StringComparison.Ordinal);
        }

        public override int GetHashCode() => Value.GetHashCode();
    }
}
