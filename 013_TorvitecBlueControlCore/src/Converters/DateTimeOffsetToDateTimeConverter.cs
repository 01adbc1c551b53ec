/*
 * Converts between DateTimeOffset and DateTime in both directions for bindings.
 */
using System;
using Torvitec.Core;
using MvvmCross.Converters;

namespace Torvitec.BlueControl.Core.Converters
{
    public class DateTimeOffsetToDateTimeConverter : MvxValueConverter<DateTimeOffset, DateTime>
    {
        protected override DateTime Convert(DateTimeOffset value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Guard.NotNull(value, nameof(value));

            // Keeps the clock time and drops the offset, so the result's Kind is Unspecified.
            return value.DateTime;
        }

        protected override DateTimeOffset ConvertBack(DateTime value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Guard.NotNull(value, nameof(value));

            // An Unspecified or Local value gets the device's local offset, so an offset different
            // from the local one is not restored on the way back.
            return new DateTimeOffset(value);
        }
    }
}
