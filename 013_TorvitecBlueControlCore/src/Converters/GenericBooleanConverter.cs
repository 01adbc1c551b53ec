using System;
using MvvmCross.Converters;

namespace Torvitec.BlueControl.Core.Converters
{
    /// <typeparam name="T">Output type.</typeparam>
    public class GenericBooleanConverter<T> : MvxValueConverter<bool, T>
    {
        private readonly T _valueIfTrue;
        private readonly T _valueIfFalse;

        public GenericBooleanConverter(T valueIfTrue, T valueIfFalse)
        {            
            _valueIfTrue = valueIfTrue;
            _valueIfFalse = valueIfFalse;
        }

        protected override T Convert(
            bool value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            return value ? _valueIfTrue : _valueIfFalse;
        }

        /// <summary>
        /// Called only when the ValueConverter is referenced from C# code.
        /// </summary>
        /// <param name="value">Boolean value to convert.</param>
        /// <returns>Converted value of type T.</returns>
        public T Convert(bool value)
        {
            // Passes null for targetType, parameter and culture, which the conversion above
            // ignores.
            return Convert(value, null, null, null);
        }
    }
}
