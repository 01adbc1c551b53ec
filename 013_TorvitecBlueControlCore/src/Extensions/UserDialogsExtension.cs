/*
 * Shows a loading dialog only when the condition holds and otherwise returns a disposable that
 * does nothing, so callers can wrap their work in a using block either way.
 */
using System;
using Acr.UserDialogs;
using Torvitec.Core;
using Nito.Disposables;

namespace Torvitec.BlueControl.Core.Extensions
{
    public static class UserDialogsExtension
    {
        public static IDisposable LoadingIf(this IUserDialogs dialog, bool condition, string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = default(MaskType?))
        {
            if (!condition)
            {
                // The shared no-op instance is returned, so disposing it has no effect.
                return NoopDisposable.Instance;
            }

            return dialog.Loading(title, onCancel, cancelText, show, maskType);
        }
    }
}
