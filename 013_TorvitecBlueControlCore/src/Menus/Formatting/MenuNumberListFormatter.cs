/*
 * Turns a collection of menu numbers into localized text through the language binder. No numbers
 * give an empty string, and one number fills the singular text with that number. More numbers fill
 * the plural text with all but the last joined by commas, plus the last one.
 */
using System.Collections.Generic;
using Torvitec.Core;
using MvvmCross.Localization;
using Torvitec.App.Core.BlueConnect.Api.Model;
using System.Linq;

namespace Torvitec.BlueControl.Core.Menus.Formatting
{
    public class MenuNumberListFormatter
    {
        private readonly IMvxLanguageBinder _languageBinder;

        private readonly string _singular;

        private readonly string _plural;

        public MenuNumberListFormatter(IMvxLanguageBinder languageBinder, string singular, string plural)
        {
            Guard.NotNull(languageBinder, nameof(languageBinder));
            Guard.NotNull(singular, nameof(singular));
            Guard.NotNull(plural, nameof(plural));

            _languageBinder = languageBinder;
            _singular = singular;
            _plural = plural;
        }

        public string ToString(ICollection<MenuNumber> numbers)
        {
            if (numbers.Count == 0)
            {
                return string.Empty;
            }

            if (numbers.Count == 1)
            {
                return _languageBinder.GetText(_singular, numbers.First());
            }

            var last = numbers.Last();
            // For numbers 3, 7 and 12 this gives rest "3, 7" and last 12, each formatted by
            // MenuNumber's ToString.
            var rest = string.Join(", ", numbers.Take(numbers.Count - 1));

            return _languageBinder.GetText(_plural, rest, last);
        }
    }
}
