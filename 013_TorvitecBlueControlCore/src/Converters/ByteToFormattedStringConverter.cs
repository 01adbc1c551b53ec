/*
 * Formats a byte as decimal text padded to at least two digits, e.g. 7 becomes "07" and 200 stays
 * "200".
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Torvitec.BlueControl.Core.Converters
{
    public class ByteToFormattedStringConverter : MvxValueConverter<byte, string>
    {
        protected override string Convert(byte value, Type targetType, object parameter, CultureInfo culture) => value.ToString("D2", CultureInfo.InvariantCulture);
    }
}
