using System;
using System.Globalization;
using Torvitec.BleApp.Core.Models;
using MvvmCross.Converters;

namespace Torvitec.BleApp.Android.Converters
{
    /// <summary>
    /// Converter to generate image resource name from received gate type
    /// </summary>
    public class AndroidGateTypeToIconConverter : MvxValueConverter<GateType, string>
    {
        /// <summary>
        /// Maps a gate type to a drawable resource name for binding.
        /// </summary>
        private readonly GateIconMapping _mapping = new GateIconMapping();

        #region implemented abstract members of MvxValueConverter

        /// <summary>
        /// Convert the specified gate type to an image resource name;
        /// </summary>
        protected override string Convert(GateType value, Type targetType, object parameter, CultureInfo culture)
        {
            return _mapping.IconForGateType(value);
        }

        #endregion
    }
}
