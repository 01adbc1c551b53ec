/*
 * Maps a QR code position type to a drawable id for binding: Device shows the left-side image and
 * Gate shows the right-side one. The converter holds no state, so a single instance can serve any
 * number of bindings.
 */
using System;
using System.Globalization;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using MvvmCross.Converters;

namespace Torvitec.BlueControl.Android.Converters
{
    public class QrCodePositionTypeToImageConverter : MvxValueConverter<QrCodePositionType, int>
    {
        protected override int Convert(QrCodePositionType value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Device and Gate are mapped; any other value throws instead of showing a blank
            // image.
            switch (value)
            {
                case QrCodePositionType.Device:
                    return Resource.Drawable.ic_qrcode_left;
                case QrCodePositionType.Gate:
                    return Resource.Drawable.ic_qrcode_right;
                default:
                    throw new ArgumentException($"Can't convert unknown priority {value} to drawable id");
            }
        }
    }
}
