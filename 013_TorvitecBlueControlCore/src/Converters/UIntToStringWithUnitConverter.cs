/*
 * Formats an unsigned integer followed by a space and a unit symbol, taking the unit from the
 * binding parameter or the Unit property.
 */
using Torvitec.BlueControl.Core.Converters.Specifiers;
using Torvitec.Core;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Torvitec.BlueControl.Core.Converters
{
    public class UIntToStringWithUnitConverter : MvxValueConverter<uint, string>
    {
        public UIntToStringWithUnitConverter() { }

        public UIntToStringWithUnitConverter(Unit unit)
        {
            Guard.NotNull(unit, nameof(unit));
            Unit = unit;
        }

        public Unit Unit { get; set; }

        /// <summary>
        /// A Unit passed as the converter parameter overrides the property, and when neither is set
        /// the conversion throws. For example, 8 with Unit.Hours yields "8 h".
        /// </summary>
        protected override string Convert(uint value, Type targetType, object parameter, CultureInfo culture)
        {
            var unit = parameter as Unit;

            if (unit == null)
                unit = Unit;

            if (unit == null)
                throw new InvalidOperationException("Can't convert without unit. Pass one to the constructor or as a command parameter");

            return $"{value} {unit.Value}";
        }
    }
}
