/*
 * Formats a short with at least two digits in the invariant culture: 7 becomes "07" and -3 becomes
 * "-03".
 */
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Torvitec.BlueControl.Core.Converters
{
    public class ShortToFormattedStringConverter : MvxValueConverter<short, string>
    {
        protected override string Convert(short value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString("D2", CultureInfo.InvariantCulture);
        }
    }
}
