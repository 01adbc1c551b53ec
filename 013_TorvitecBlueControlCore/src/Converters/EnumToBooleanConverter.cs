/*
 * Converts an enum value to true when it is one of a fixed set of values given at construction,
 * and to false otherwise.
 */
using System;
using System.Globalization;
using Torvitec.Core;
using MvvmCross.Converters;

namespace Torvitec.BlueControl.Core.Converters
{
    public class EnumToBooleanConverter<T> : MvxValueConverter<T, bool>
        where T : Enum
    {
        private readonly T[] _trueValues;

        /// <summary>
        /// A call with exactly one argument binds to this overload rather than the params one.
        /// </summary>
        public EnumToBooleanConverter(T trueValue)
        {
            _trueValues = new[] { trueValue };
        }

        public EnumToBooleanConverter(params T[] trueValues)
        {
            Guard.NotNull(trueValues, nameof(trueValues));
            _trueValues = trueValues;
        }

        protected override bool Convert(T value, Type targetType, object parameter, CultureInfo culture)
        {
            // Uses default equality for each element; an empty set always yields false.
            return Array.IndexOf(_trueValues, value) != -1;
        }
    }
}
