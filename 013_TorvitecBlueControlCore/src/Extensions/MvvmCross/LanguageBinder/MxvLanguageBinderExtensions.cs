/*
 * Looks up a localized text whose key PluralisationSettings chooses by count. The count is passed
 * as the first format argument, so the text uses {0} for it and {1} onward for args.
 */
using System.Linq;
using Torvitec.Core;
using MvvmCross.Localization;

namespace Torvitec.BlueControl.Core.Extensions.MvvmCross.LanguageBinder
{
    public static class MxvLanguageBinderExtensions
    {
        public static string GetPluralizedText(this IMvxLanguageBinder languageBinder, int count, PluralisationSettings settings, params object[] args)
        {
            Guard.NotNull(languageBinder, nameof(languageBinder));
            Guard.NotNull(settings, nameof(settings));

            var key = settings.Evaluate(count);
            var formatArgs = new object[] { count }.Concat(args ?? new object[0]).ToArray();
            return languageBinder.GetText(key, formatArgs);
        }
    }
}
