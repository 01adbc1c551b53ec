/*
 * Formats a bound value with a composite format string, taken from the binding parameter or else
 * from the constructor. Back conversion always throws.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Torvitec.App.Core.Converters
{
    public class StringFormatValueConverter : IMvxValueConverter
    {
        private readonly string _format;

        public StringFormatValueConverter() : this(null)
        { }

        public StringFormatValueConverter(string format)
        {
            _format = format;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a string: a non-null value of any other type makes the cast
            // throw an InvalidCastException.
            if (parameter != null)
            {
                // if a format parameter is used, the parameter wins
                return string.Format(culture, (string)parameter, value);
            }

            // With neither a parameter nor a constructor format there is nothing to apply, so the
            // call throws. For example, format "{0:F1}" with 21.456 gives "21.5" under the
            // invariant culture.
            if (_format == null)
            {
                throw new NotSupportedException($"The {GetType().Name} requires a string format passed into the constructor or as {nameof(parameter)} to the {nameof(Convert)} method");
            }

            return string.Format(culture, _format, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("This converter supports no back conversion");
        }
    }
}
