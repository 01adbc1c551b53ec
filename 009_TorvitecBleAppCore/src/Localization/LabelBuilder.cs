using Torvitec.App.Core.Converters;
using Torvitec.Core;
using MvvmCross.Localization;
using System;

namespace Torvitec.BleApp.Core.Localization
{
    /// <summary>
    /// Provides a centralized way building translation keys for typed objects.
    /// </summary>
    public class LabelBuilder : IMvxLanguageBinder
    {
        private readonly IMvxLanguageBinder _languageBinder;
        private readonly string _prefix;

        public LabelBuilder(IMvxLanguageBinder languageBinder, string prefix)
        {
            Guard.NotNull(languageBinder, nameof(languageBinder));
            Guard.NotNull(prefix, nameof(prefix));

            _languageBinder = languageBinder;
            _prefix = prefix;
        }

        /// <summary>
        /// Gets a localized string for a specific type.
        /// </summary>
        public string For(Type type)
        {
            Guard.NotNull(type, nameof(type));

            string key = TypeKey(type);
            return GetText(key);
        }

        /// <summary>
        /// Gets a localized string for a specific value.
        /// This method will use the value's runtime type and the provided value.
        /// Be aware that the method uses the current value and will not update, 
        /// if the value changes.
        /// </summary>
        public string For(object value)
        {
            Guard.NotNull(value, nameof(value));

            // Key is the type key plus the lowercased value text, e.g. prefix "label" and an enum
            // value Color.Red give "label_color_red". The text comes from ToString() at call time,
            // and a null ToString() fails the guard.
            string key = StringKey.Combine(TypeKey(value.GetType()), Normalize(value.ToString()));
            return GetText(key);
        }

        private string TypeKey(Type type)
        {
            Guard.NotNull(type, nameof(type));
            // Only the short type name is used, so same-named types in different namespaces share
            // one key.
            return StringKey.Combine(_prefix, Normalize(type.Name));
        }

        private string Normalize(string value)
        {
            Guard.NotNull(value, nameof(value));
            return value.ToLowerInvariant();
        }

        /// <summary>
        /// Creates a value translator converter for the specified type.
        /// </summary>
        public TranslateConverter ValueTranslatorFor(Type type)
        {
            Guard.NotNull(type, nameof(type));

            // The converter receives the same key that For(Type) looks up.
            return new TranslateConverter(_languageBinder, TypeKey(type));
        }

        #region IMvxLanguageBinder

        /// <summary>
        /// The key is forwarded unchanged; the prefix applies only to the For overloads.
        /// </summary>
        public string GetText(string entryKey)
        {
            return _languageBinder.GetText(entryKey);
        }

        public string GetText(string entryKey, params object[] args)
        {
            return _languageBinder.GetText(entryKey, args);
        }

        #endregion IMvxLanguageBinder
    }
}
