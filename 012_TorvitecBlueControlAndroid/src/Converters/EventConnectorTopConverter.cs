using System;
using System.Globalization;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed;
using MvvmCross.Converters;

namespace Torvitec.BlueControl.Android.Converters
{
    /// <summary>
    /// Shows the connector above an event only for the Middle and End positions, mirroring the
    /// bottom converter.
    /// </summary>
    public class EventConnectorTopConverter : MvxValueConverter<Position, bool>
    {
        protected override bool Convert(Position value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case Position.Middle:
                case Position.End:
                    return true;
                default:
                    return false;
            }
        }
    }
}
