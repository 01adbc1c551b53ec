/*
 * Finds a localized text for a value by turning the value into a lowercase resource key,
 * optionally shaped by a format and a prefix, then asking the MvvmCross language binder for that
 * key.
 */
using System;
using System.Globalization;
using Torvitec.App.Core.Localization;
using Torvitec.Core;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Localization;

namespace Torvitec.App.Core.Converters
{
    public class TranslateConverter : MvxValueConverter
    {
        private readonly IMvxLanguageBinder _languageBinder;
        private readonly string _prefix;

        public TranslateConverter()
            : this(Mvx.IoCProvider.Resolve<IMvxLanguageBinder>())
        { }

        public TranslateConverter(IMvxLanguageBinder languageBinder)
        {
            Guard.NotNull(languageBinder, nameof(languageBinder));

            _languageBinder = languageBinder;
        }

        public TranslateConverter(IMvxLanguageBinder languageBinder, string prefix) : this(languageBinder)
        {
            _prefix = prefix;
        }

        /// <summary>
        /// The steps run in order: ToString, lowercase in the given or current culture, apply the
        /// format, then join with the prefix through StringKey.Combine. For example, enum value
        /// Open with format "state_{0}" becomes "state_open" before the prefix is added. A null
        /// value returns null without a lookup.
        /// </summary>
        public string Convert(object value, string format = null, CultureInfo culture = null)
        {
            if (value == null)
                return null;

            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            string text = value.ToString().ToLower(culture);

            if (format != null)
                text = string.Format(culture, format, text);

            if (_prefix != null)
                text = StringKey.Combine(_prefix, text);

            return _languageBinder.GetText(text);
        }

        /// <summary>
        /// The binding parameter is used as the format only when it is a string. Any other
        /// parameter means no format is applied.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, parameter as string, culture);
        }
    }
}
