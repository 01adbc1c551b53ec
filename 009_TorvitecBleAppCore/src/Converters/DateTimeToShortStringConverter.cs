using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Torvitec.BleApp.Core.Converters
{
    public class DateTimeToShortStringConverter : MvxValueConverter<DateTime, string>
	{
		// Short date and short time of the culture, e.g. "6/15/2009 1:45 PM".
		protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
			=> value.ToString("g", culture);
	}
}
