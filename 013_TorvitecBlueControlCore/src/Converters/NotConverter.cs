/*
 * Binding converter that inverts a boolean in both directions: a true source shows as false, and a
 * false target writes back true.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Torvitec.BlueControl.Core.Converters
{
    public class NotConverter : MvxValueConverter<bool, bool>
    {
        protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value;
        }

        protected override bool ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value;
        }
    }
}
