/*
 * Provides two Context helpers: a typed system-service lookup that casts the result across the
 * Java bridge, and a keyboard hider built on that lookup through the input method manager.
 */
using Android.Content;
using Android.Views;

using Android.Runtime;
using Android.Views.InputMethods;
using Torvitec.Core;

namespace Torvitec.App.Android.Extensions.Content
{
    public static class ContextExtensions
    {
        public static T GetSystemService<T>(this Context context, string name) where T : class, IJavaObject
        {
            Guard.NotNull(context, nameof(context));
            Guard.NotNull(name, nameof(name));

            // JavaCast turns the Java object returned by the platform into the requested managed
            // wrapper type.
            return context.GetSystemService(name).JavaCast<T>();
        }

        public static void HideKeyboard(this Context context, View view)
        {
            Guard.NotNull(context, nameof(context));
            Guard.NotNull(view, nameof(view));

            InputMethodManager inputMethodManager = context.GetSystemService<InputMethodManager>(Context.InputMethodService);
            if (inputMethodManager != null)
            {
                // The given view's window token tells the input method manager which window's soft
                // keyboard to hide.
                inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }

        }
    }
}
