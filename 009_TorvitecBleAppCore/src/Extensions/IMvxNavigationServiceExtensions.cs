/*
 * Pops MvvmCross navigation back to the given view model type through a pop presentation hint,
 * then disposes an optional object.
 */
using System;
using System.Threading.Tasks;
using Torvitec.Core;
using MvvmCross.Navigation;
using MvvmCross.Presenters.Hints;

namespace Torvitec.BleApp.Core.Extensions
{
    public static class IMvxNavigationServiceExtensions
    {
        public static async Task PopTo(this IMvxNavigationService navigationService, Type viewModelType, IDisposable disposable = null, bool animate = true)
        {
            Guard.NotNull(viewModelType, nameof(viewModelType));
            Guard.NotNull(navigationService, nameof(navigationService));

            MvxPopPresentationHint hint = new MvxPopPresentationHint(viewModelType, animate);
            await navigationService.ChangePresentation(hint).ConfigureAwait(false);

            // Runs only after ChangePresentation completes, so if it throws, the disposable is not
            // disposed; a null disposable is skipped.
            disposable?.Dispose();
        }
    }
}
