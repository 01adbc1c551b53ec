/*
 * Formats a TimeSpan as localized text of hours and minutes. It looks up unit texts through two
 * pluralisation settings, shows only the parts that are not zero, and joins both parts when both
 * are present.
 */
using System;
using Torvitec.BlueControl.Core.Extensions.MvvmCross.LanguageBinder;
using Torvitec.BlueControl.Core.Localization;

namespace Torvitec.BlueControl.Core.Extensions
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Localization keys for the minute unit; they are passed to GetPluralizedText together
        /// with the count.
        /// </summary>
        private static PluralisationSettings MinutePluralization { get; } = new PluralisationSettings
                                                                            {
                                                                                Singular = "service_and_maintenance_overview_unit_minute",
                                                                                Many = "service_and_maintenance_overview_unit_minutes",
                                                                            };

        private static PluralisationSettings HourPluralization { get; } = new PluralisationSettings
                                                                          {
                                                                              Singular = "service_and_maintenance_overview_unit_hour",
                                                                              Many = "service_and_maintenance_overview_unit_hours",
                                                                          };

        public static string FormatToHoursAndMinutes(this TimeSpan timeSpan)
        {
            // Hours and Minutes are components, not totals, so days and seconds are dropped. For
            // example, 1 day 2 h 5 min 30 s gives 2 hours and 5 minutes, and a negative span gives
            // negative components.
            var minutes = timeSpan.Minutes;
            var hours = timeSpan.Hours;

            var minutesUnit = Strings.LanguageBinder.GetPluralizedText(minutes, MinutePluralization, minutes);
            var hourUnit = Strings.LanguageBinder.GetPluralizedText(hours, HourPluralization, hours);

            // With zero hours only the minute text is returned, including for a span under one
            // minute, which yields the minute text for 0.
            if (hours == 0)
            {
                return minutesUnit;
            }

            // Whole hours, for example 3:00, show only the hour text.
            if (minutes == 0)
            {
                return hourUnit;
            }

            // For example, 1:30 gives the hour text for 1, then " + ", then the minute text for
            // 30.
            return $"{hourUnit} + {minutesUnit}";
        }
    }
}
