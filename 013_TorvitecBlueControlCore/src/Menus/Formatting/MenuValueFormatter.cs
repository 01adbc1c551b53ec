/*
 * Renders a raw short menu value as display text, choosing the format by the menu's runtime type.
 * The StatefulMenu and MenuValue overloads unwrap to the short and go through the dispatching
 * overload. That overload's switch takes the first matching arm, and a menu type matching no arm
 * gives an empty string.
 */
using System;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Concept;
using System.Globalization;
using Torvitec.BlueControl.Core.Menus.Stateful;
using System.Linq;

namespace Torvitec.BlueControl.Core.Menus.Formatting
{
    public static class MenuValueFormatter
    {
        public static string Format(StatefulMenu statefulMenu)
        {
            return Format(statefulMenu.Menu, statefulMenu.Value.Value);
        }
        
        public static string Format(Menu menu, MenuValue value)
        {
            return Format(menu, value.Value);
        }

        public static string Format(Menu menu, short value)
        {
            // Arms are tested top to bottom, so a type deriving from one listed earlier would take
            // that earlier arm.
            return menu switch
            {
                ClockMenu m => Format(m, value),
                DayMonthMenu m => Format(m, value),
                YearMenu m => Format(m, value),
                ListMenu m => Format(m, value),
                NumericMenu m => Format(m, value),
                FunctionalListMenu m => Format(m, value),
                ManualInputMenu m => Format(m, value),
                UnknownMenu m => Format(m, value),
                _ => string.Empty
            };
        }

        public static string Format(ClockMenu menu, short value)
        {
            try
            {
                // The value holds hours times 100 plus minutes, so 1345 shows as "13:45"; 1375 or
                // a negative value gives an out-of-range hour or minute and shows "--".
                var time = new TimeOnly(value / 100, value % 100);
                return time.ToString("HH:mm", CultureInfo.InvariantCulture);
            }
            catch (ArgumentOutOfRangeException)
            {
                return "--";
            }
        }

        public static string Format(DayMonthMenu menu, short value)
        {
            try
            {
                // The value holds day times 100 plus month, so 2412 shows as "24.12."; the leap
                // year 4 is fixed only to form a date, so 29 February shows too, and an invalid
                // day or month shows "--".
                var date = new DateOnly(4, value % 100, value / 100);
                return date.ToString("dd.MM.", CultureInfo.InvariantCulture);
            }
            catch (ArgumentOutOfRangeException)
            {
                return "--";
            }
        }

        public static string Format(YearMenu menu, short value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string Format(ListMenu menu, short value)
        {
            // The first parameter whose value equals the raw value supplies the text; with no
            // match the bare number is shown.
            var parameter = menu.Parameters.FirstOrDefault(p => p.Value == value);
            if (parameter != null)
            {
                return parameter.Text;
            }
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string Format(NumericMenu menu, short value)
        {
            if (menu.Constraints.Count == 0)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }

            // Only the first constraint's unit is used, so value 25 with unit "s" shows as "25 s".
            return string.Format("{0} {1}", value, menu.Constraints[0].Unit);
        }

        public static string Format(FunctionalListMenu menu, short value)
        {
            // Functional list and manual input menus show no value text.
            return string.Empty;
        }

        public static string Format(ManualInputMenu menu, short value)
        {
            return string.Empty;
        }

        public static string Format(UnknownMenu menu, short value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
