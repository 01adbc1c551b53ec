/*
 * Supplies localized text to MvvmCross by looking up Android string resources by name in the app's
 * own package. When arguments are given, the text is formatted with them in the current culture.
 */
using System.Globalization;
using Android.Content;
using Android.Content.Res;
using Torvitec.Core;

using MvvmCross.Localization;

namespace Torvitec.App.Android.Localization
{
    public class AndroidLanguageBinder : IMvxLanguageBinder
    {
        private readonly Context _context;

        public AndroidLanguageBinder(Context context)
        {
            Guard.NotNull(context, nameof(context));
            _context = context;
        }

        public string GetText(string entryKey)
        {
            return Translate(entryKey);
        }

        public string GetText(string entryKey, params object[] args)
        {
            return Translate(entryKey, args);
        }

        private string Translate(string entryKey, object[] args = null)
        {
            // nameof gives "String", which is lowered to "string", the resource type that
            // GetIdentifier expects.
            string type = nameof(Resource.String).ToLowerInvariant();
            string package = _context.PackageName;
            Resources resources = _context.Resources;
            if (resources == null)
            {
                return $"%{entryKey}%";
            }

            int resourceId = resources.GetIdentifier(entryKey, type, package);
            if (resourceId == 0)
            {
                // An unknown key returns the key wrapped in percent signs, so the key Title gives
                // "%Title%"; GetIdentifier reports a missing resource as 0.
                return $"%{entryKey}%";
            }

            string result = resources.GetString(resourceId);
            // Without args the raw string is returned unformatted, so any braces in it are left as
            // they are.
            if (args == null || result == null)
            {
                return result ?? $"%{entryKey}%";
            }
            return string.Format(CultureInfo.CurrentCulture, result, args);
        }
    }
}
