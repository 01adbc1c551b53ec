using System;
using System.Globalization;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed;
using MvvmCross.Converters;

namespace Torvitec.BlueControl.Android.Converters
{
    /// <summary>
    /// Shows the connector below an event only for the Start and Middle positions; every other
    /// position hides it.
    /// </summary>
    public class EventConnectorBottomConverter : MvxValueConverter<Position, bool>
    {
        protected override bool Convert(Position value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case Position.Start:
                case Position.Middle:
                    return true;
                default:
                    return false;
            }
        }
    }
}
