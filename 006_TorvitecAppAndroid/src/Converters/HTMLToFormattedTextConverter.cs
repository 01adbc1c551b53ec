/*
 * Converts an HTML string into Android styled text for binding, parsing it with Html.FromHtml in
 * legacy mode.
 */
using System;
using System.Globalization;
using Android.Text;
using MvvmCross.Converters;

namespace Torvitec.App.Android.Converters
{
    public class HTMLToFormattedTextConverter : MvxValueConverter<string, ISpanned>
    {
        protected override ISpanned Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return Html.FromHtml(value, FromHtmlOptions.ModeLegacy);
        }
    }
}
