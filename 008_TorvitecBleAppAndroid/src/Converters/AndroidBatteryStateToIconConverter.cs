using System;
using System.Globalization;
using Torvitec.BleApp.Core.Models;
using MvvmCross.Converters;

namespace Torvitec.BleApp.Android.Converters
{
    /// <summary>
    /// Converter to generate image resource name from received battery state representation
    /// </summary>
    public class AndroidBatteryStateToIconConverter :
        MvxValueConverter<BatteryRepresentation, string>
    {
        /// <summary>
        /// Maps a battery representation to a drawable resource name.
        /// </summary>
        private BatteryIconMapping _mapping = new BatteryIconMapping();

        protected override string Convert(BatteryRepresentation value, Type targetType, object parameter, CultureInfo culture)
        {
            return _mapping.IconForBatteryRepresentation(value);
        }
    }
}
