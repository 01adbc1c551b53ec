using System;
using System.Globalization;
using Torvitec.BlueControl.Core.Device.Api.Warnings;
using MvvmCross.Converters;

namespace Torvitec.BlueControl.Android.Converters
{
    public class WarningPriorityToDrawableIdConverter : MvxValueConverter<WarningPriority, int>
    {
        protected override int Convert(WarningPriority value, Type targetType, object parameter, CultureInfo culture)
        {
            // High gives the red rectangle and Low the orange one; any other priority throws
            // during binding.
            switch (value)
            {
                case WarningPriority.High:
                    return Resource.Drawable.red_rectangle;
                case WarningPriority.Low:
                    return Resource.Drawable.orange_rectangle;
                default:
                    throw new ArgumentException($"Can't convert unknown priority {value} to drawable id");
            }
        }
    }
}
