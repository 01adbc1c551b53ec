using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Views.Alert;
using AlertConfig = Torvitec.BlueControl.Core.Views.Alert.AlertConfig;
using Torvitec.Core;
using MvvmCross.Navigation;
using MvvmCross.Presenters.Hints;

namespace Torvitec.BlueControl.Core.Extensions
{
    public static class IMvxNavigationServiceExtensions
    {
        /// <summary>
        /// Key of the pop hint's body entry that asks the presenter to remove the matching page too.
        /// </summary>
        public const string RemoveTopOnMatch = "removeTopOnMatch";

        /// <summary>
        /// Pops the navigation stack back to the given view model, then disposes the optional
        /// handle, for example to close a loading dialog. With removeTopOnMatch the page of the
        /// given view model goes as well.
        /// </summary>
        public static async Task PopTo(this IMvxNavigationService navigationService, Type viewModelType,
            IDisposable disposable = null, bool animate = true, bool removeTopOnMatch = false)
        {
            Guard.NotNull(viewModelType, nameof(viewModelType));
            Guard.NotNull(navigationService, nameof(navigationService));

            var closePresentationHint = new MvxPopPresentationHint(viewModelType, animate);
            if (removeTopOnMatch)
                closePresentationHint.Body.Data[RemoveTopOnMatch] = bool.TrueString;

            await navigationService.ChangePresentation(closePresentationHint)
                                   .ConfigureAwait(false);

            disposable?.Dispose();
        }

        public static IDisposable ShowAlert(this IMvxNavigationService navigationService, string title, string message)
        {
            var config = new AlertConfig
                         {
                             Title   = title,
                             Message = message
                         };

            var viewModel = new AlertViewModel(navigationService);
            viewModel.Prepare(config);

            navigationService.Navigate(viewModel);

            // Disposing the returned handle closes the alert; Navigate is not awaited.
            return new DisposableAction(() => navigationService.Close(viewModel));
        }
    }
}
