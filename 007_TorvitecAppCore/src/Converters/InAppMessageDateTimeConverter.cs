/*
 * Labels a message date as today, yesterday or a short date string, using localized texts from the
 * MvvmCross language binder resolved on each call.
 */
using System;
using System.Globalization;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Localization;

namespace Torvitec.App.Core.Converters
{
    public class InAppMessageDateTimeConverter : MvxValueConverter<DateTime, string>
    {
        private const string _inAppMessageToday = "inappmessages_date_today";
        private const string _inAppMessageYesterday = "inappmessages_date_yesterday";

        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            var languageBinder = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
            // Only calendar dates are compared: a difference of 0 days gives today, 1 gives
            // yesterday, and 2 or more gives the short date. A future date gives a negative span,
            // so it is also labelled today.
            var timeSpan = DateTime.Now.Date - value.Date;

            if (timeSpan.TotalDays < 1)
                return languageBinder.GetText(_inAppMessageToday);

            if (timeSpan.TotalDays >= 1 && timeSpan.TotalDays < 2)
                return languageBinder.GetText(_inAppMessageYesterday);

            return value.ToShortDateString();
        }
    }
}
