/*
 * Formats a menu number's Id as at least two digits using the invariant culture, so an Id of 5
 * displays as "05".
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Torvitec.BlueControl.Core.Converters
{
    public class MenuNumberToStringConverter : MvxValueConverter<MenuNumber, string>
    {
        protected override string Convert(MenuNumber value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.Id.ToString("D2", CultureInfo.InvariantCulture);
        }
    }
}
