/*
 * Turns an incoming Uri into navigation. IAppLinkService parses the link and maps it to a view
 * model type, the navigation stack is reset to its root, and the link opens with an
 * AppLinkParameter. For in-app message links, messages are first refreshed from the backend. Then
 * the stored message whose title and text hash match the link payload is opened, or the message
 * list if none matches. A NotSupportedException inside this path is logged and shown as an alert;
 * other exceptions reach the caller.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Models.InAppMessage;
using Torvitec.App.Core.Models.ViewModelParameters;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Models.AppLinks;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Presenters.Hints;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Microsoft.Extensions.Logging;
using System.Linq;
using Torvitec.App.Core.ViewModels.InAppMessage;
using UTIL.Extensions;
using System.Threading;

namespace Torvitec.BleApp.Core.Commands
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class HandleAppLinkCommand : AsyncCommand<Uri>
    {
        private readonly IAppLinkService _appLinkService;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly ILogger _logger;
        private readonly IApplicationConfiguration _applicationConfiguration;
        private readonly IInAppMessageService _inAppMessageService;

        public HandleAppLinkCommand(IAppLinkService appLinkService,
                                    IUserDialogs userDialogs,
                                    IMvxExtendedNavigationService navigationService,
                                    ILogger logger,
                                    IApplicationConfiguration applicationConfiguration,
                                    IInAppMessageService inAppMessageService)
        {
            Guard.NotNull(appLinkService, nameof(appLinkService));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
            Guard.NotNull(inAppMessageService, nameof(inAppMessageService));

            _appLinkService = appLinkService;
            _userDialogs = userDialogs;
            _navigationService = navigationService;
            _logger = logger;
            _applicationConfiguration = applicationConfiguration;
            _inAppMessageService = inAppMessageService;
        }

        protected override async Task ExecuteAsyncCore(Uri parameter)
        {
            try
            {
                // Parsing and view model lookup run before any navigation, so if either throws
                // NotSupportedException the current screen stays and only the alert is shown.
                var appLink = _appLinkService.ParseAppLink(parameter);
                var viewModelType = _appLinkService.ResolveViewModelForAppLink(appLink);
                var viewModelParameter = new AppLinkParameter(appLink);

                // Navigate to the main page before firing the app link
                await _navigationService
                      .ChangePresentation(new PopToRootOrClearStackPresentationHint())
                      .ConfigureAwait(false);

                if (appLink.Kind == WellknownAppLinkKind.InAppMessage)
                {
                    // Messages are fetched in the app's language, as the list and its counter fetch
                    // them: another language would clear the stored ones and their read state.
                    await _inAppMessageService
                        .FetchAllInAppMessagesFromBackendAsync(Strings.Id)
                        .ConfigureAwait(false);

                    await Task.Delay(300).ConfigureAwait(false);

                    var inAppMessages = await _inAppMessageService.GetAllInAppMessagesAsync().ConfigureAwait(false);
                    var firebaseMessage = appLink.Payload as FirebaseMessage;

                    // A message matches when its title equals the payload's Title and the MD5 hash
                    // of its text equals the payload's ContentHash. If several match, the last one
                    // in the stored list is opened.
                    var message = inAppMessages.LastOrDefault(x => x.Title == firebaseMessage.Title && x.Text.Md5Hash() == firebaseMessage.ContentHash);

                    if (message is null)
                    {
                        // No stored message matched, so the message list opens instead. It is set
                        // up with this app's package name, the configured message endpoint and the
                        // current language id.
                        var parameters = new InAppMessageListParameter(
                                                CoreProject.Assembly,
                                                Strings.InappmessagesTitle,
                                                OemConfiguration.PackageName,
                                                new Uri(_applicationConfiguration.InAppMessageApiEndpoint),
                                                Strings.Id,
                                                Strings.PurchaseErrorDevelopererror);

                        await _navigationService.Navigate<InAppMessageListParameter>(typeof(InAppMessageListViewModel), parameters).ConfigureAwait(false);
                        return;
                    }

                    var viewModelParams = new InAppMessageParameter(message);

                    // The matched message goes as an InAppMessageParameter to the view model type
                    // resolved for the link; the AppLinkParameter built above is not used on this
                    // path.
                    await _navigationService.Navigate<InAppMessageParameter>(viewModelType, viewModelParams).ConfigureAwait(false);
                    return;
                }

                await _navigationService.Navigate<AppLinkParameter>(viewModelType, viewModelParameter).ConfigureAwait(false);
            }
            catch (NotSupportedException ex)
            {
                // The exception, the Uri and its message are passed to the logger, and the user
                // sees a generic parse failure alert. The command then completes normally.
                _logger.LogError("Failed to handle the incoming uri {0} as an app link: {1} - Exception: {2}", ex, parameter, ex.Message);
                await AlertAsync(Strings.ApplinkParsefailedTitle, Strings.ApplinkParsefailedMessage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Wraps the title and message in an AlertConfig and returns the dialog task, which the
        /// caller awaits.
        /// </summary>
        private Task AlertAsync(string title, string message)
        {
            return _userDialogs.AlertAsync(new AlertConfig { Title = title, Message = message });
        }
    }
}
