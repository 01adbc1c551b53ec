/*
 * Maps a warning priority to the drawable id of a coloured rectangle for binding. The converter
 * holds no state. It returns a resource id, so the binding target must accept an integer resource
 * rather than a Drawable object.
 */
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
            // Error gives the red rectangle and Message the orange one; any other priority throws
            // during binding.
            switch (value)
            {
                case WarningPriority.Error:
                    return Resource.Drawable.red_rectangle;
                case WarningPriority.Message:
                    return Resource.Drawable.orange_rectangle;
                default:
                    throw new ArgumentException($"Can't convert unknown priority {value} to drawable id");
            }
        }
    }
}
