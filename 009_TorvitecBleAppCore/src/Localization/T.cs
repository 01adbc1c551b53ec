using Strings = Torvitec.BleApp.Core.Strings;

namespace Torvitec.BleApp.Core.Localization
{
    /// <summary>
    /// "Translation" helpers. This class is a semantic wrapper for the
    /// translation.
    /// Using classes that directly implement an underscore method has two
    /// advantages:
    /// 1. Static methods are available which is much easier to use in views
    /// 2. The dependency on a concrete translation service is pushed to the
    ///    App.Core app run time
    /// </summary>
    public static class T
    {
        /// <summary>
        /// Keys are passed unchanged, with no prefix. The static binder is read on every call, so
        /// the binder in place at that moment is used.
        /// </summary>
        public static string _(string entryKey)
        {
            return Strings.LanguageBinder.GetText(entryKey);
        }

        public static string _(string entryKey, params object[] args)
        {
            return Strings.LanguageBinder.GetText(entryKey, args);
        }
    }
}
