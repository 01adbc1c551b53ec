/*
 * Maps a bound bool to view visibility: true shows the view, and false makes it Invisible, which
 * hides it but keeps its layout space.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using Android.Views;

namespace Torvitec.App.Android.Converters
{
    public class VisibleInvisibleConverter : MvxValueConverter<bool, ViewStates>
    {
        protected override ViewStates Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ? ViewStates.Visible : ViewStates.Invisible;
        }

        /// <summary>
        /// Both Gone and Invisible convert back to false; only Visible gives true.
        /// </summary>
        protected override bool ConvertBack(ViewStates value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == ViewStates.Visible;
        }
    }
}
