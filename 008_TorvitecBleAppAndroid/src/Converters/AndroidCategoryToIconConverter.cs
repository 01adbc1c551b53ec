using System;
using System.Globalization;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.BleApp.Core.Models;
using MvvmCross.Converters;

namespace Torvitec.BleApp.Android.Converters
{
    /// <summary>
    /// Converter to generate image resource name from received channel category
    /// </summary>
    public class AndroidCategoryToIconConverter : MvxValueConverter<ChannelCategory, string>
    {
        /// <summary>
        /// Both flags are false with the parameterless constructor. They pick the icon variant the
        /// mapping returns.
        /// </summary>
        private readonly bool _isLarge;
        private readonly bool _isParcelPosition;
        private readonly CategoryToIconMapping _mapping = new CategoryToIconMapping();

        public AndroidCategoryToIconConverter()
        {
        }

        /// <summary>
        /// isLarge selects the large icon set. isParcelPosition selects the parcel-position
        /// variant.
        /// </summary>
        public AndroidCategoryToIconConverter(bool isLarge, bool isParcelPosition = false)
        {
            _isLarge = isLarge;
            _isParcelPosition = isParcelPosition;
        }

        #region implemented abstract members of MvxValueConverter

        /// <summary>
        /// Convert the specified channel category to an image resource name;
        /// </summary>
        protected override string Convert(ChannelCategory value, Type targetType, object parameter, CultureInfo culture)
        {
            return _mapping.IconForCategory(value, _isLarge, _isParcelPosition);
        }

        #endregion
    }
}
