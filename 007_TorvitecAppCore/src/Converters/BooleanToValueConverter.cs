/*
 * The generic form of the bool converter: true maps to TrueValue and false maps to FalseValue, and
 * both can be changed after construction.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace Torvitec.App.Core.Converters
{
    public class BooleanToValueConverter<T> : MvxValueConverter<bool, T>
    {
        public T TrueValue { get; set; }
        public T FalseValue { get; set; }

        public BooleanToValueConverter(T trueValue, T falseValue)
        {
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        protected override T Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == false)
                return FalseValue;

            return TrueValue;
        }

        /// <summary>
        /// Returns true only when TrueValue.Equals(value) holds. A null TrueValue makes every back
        /// conversion false, even for a null value.
        /// </summary>
        protected override bool ConvertBack(T value, Type targetType, object parameter, CultureInfo culture)
        {
            if (TrueValue == null)
                return false;

            return TrueValue.Equals(value);
        }
    }
}
