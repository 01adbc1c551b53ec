/*
 * Imports menu templates from XML text or a stream. The XML is decoded and migrated, and each
 * configuration is paired with the latest known menu concept for its engine and version. If the
 * user does not yet hold the Service role, they are asked to log in. Then an import screen is
 * shown: one for a single template, or a selection screen for several. Decoding and concept
 * lookups run inside a caching scope from the menu concept provider. Decode and version failures
 * alert the user and come back as a Failure status. A user who was not already a service user is
 * warned and logged out of that role after the screen's navigation returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Navigation;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.Filter;
using Torvitec.BlueControl.Core.Menus.Concept.Migration;
using Torvitec.BlueControl.Core.Sharing.Exceptions;
using Torvitec.BlueControl.Core.Sharing.Templates;
using Torvitec.BlueControl.Core.Templating.Exceptions;
using Torvitec.BlueControl.Core.Templating.Navigation;
using Torvitec.BlueControl.Core.Templating.ViewModels;
using Torvitec.Core;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core.Templating
{
    public class TemplateImportService : ITemplateImportService
    {
        private readonly IMvxIoCProvider _ioCProvider;
        private readonly IUserDialogs _userDialogs;
        private readonly ITemplateService _templateService;
        private readonly IMenuConceptProviderService _menuConceptProvider;
        private readonly IContextFactory _contextFactory;
        private readonly IMvxNavigationService _navigationService;
        private readonly IAuthorizationService _authorizationService;
        private readonly ITemplateMigrationService _templateMigrationService;
        /// <summary>
        /// Logger created for this instance; it is used only to record decode failures before the
        /// user is told about them.
        /// </summary>
        private readonly IMvxLog _log;

        public TemplateImportService(
            IMvxIoCProvider ioCProvider,
            IUserDialogs userDialogs,
            ITemplateService templateService,
            IMenuConceptProviderService menuConceptProvider,
            IContextFactory contextFactory,
            IMvxNavigationService navigationService,
            IAuthorizationService authorizationService,
            ITemplateMigrationService templateMigrationService,
            IMvxLogProvider logProvider)
        {
            Guard.NotNull(ioCProvider, nameof(ioCProvider));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(templateService, nameof(templateService));
            Guard.NotNull(menuConceptProvider, nameof(menuConceptProvider));
            Guard.NotNull(contextFactory, nameof(contextFactory));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(authorizationService, nameof(authorizationService));
            Guard.NotNull(templateMigrationService, nameof(templateMigrationService));
            Guard.NotNull(logProvider, nameof(logProvider));

            _ioCProvider = ioCProvider;
            _userDialogs = userDialogs;
            _templateService = templateService;
            _menuConceptProvider = menuConceptProvider;
            _contextFactory = contextFactory;
            _navigationService = navigationService;
            _authorizationService = authorizationService;
            _templateMigrationService = templateMigrationService;
            _log = logProvider.GetLogFor(this);
        }

        /// <summary>
        /// Encodes the text as UTF-8 into a memory stream and delegates to the stream overload. The
        /// await inside the using keeps the stream open until the whole import, including any
        /// dialogs and screens, has completed.
        /// </summary>
        public async Task<TemplateImportStatus> ImportTemplateAsync(string xmlTemplate)
        {
            Stream encodedTemplateStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlTemplate));
            using (encodedTemplateStream)
            {
                return await ImportTemplateAsync(encodedTemplateStream).ConfigureAwait(false);
            }
        }

        public async Task<TemplateImportStatus> ImportTemplateAsync(Stream xmlTemplate)
        {
            // Captured before any login prompt. The logout at the end then happens only when this
            // import itself obtained the Service role, and never to a user who was already logged
            // in as service.
            var wasAuthorizedAsService = _authorizationService.CurrentContext.IsGranted(Role.Service);

            ICollection<TemplateImportItem> templateImportItems;
            // The caching scope spans decoding, migration and every concept lookup, and is
            // disposed when leaving the block, including through the early return on failure.
            using (_menuConceptProvider.RequestCaching())
            {
                try
                {
                    var items = await DecodeAndValidateTemplates(xmlTemplate).ConfigureAwait(false);
                    templateImportItems = items.ToList();
                }
                catch (TemplateImportFailedException)
                {
                    // The decode step and the concept lookup each show their own dialog before
                    // throwing this exception, so no further message is raised here.
                    return TemplateImportStatus.Failure;
                }
            }

            // Reached when decoding succeeded but produced no configurations. The user is told
            // here before any login is asked for, and no import screen is opened.
            if (!templateImportItems.Any())
            {
                await _userDialogs
                      .AlertAsync(new AlertConfig
                      {
                          Title = Strings.TemplateImportMultipleEmptyDialogTitle,
                          Message = Strings.TemplateImportMultipleEmptyDialogMessage,
                      })
                      .ConfigureAwait(false);
                return TemplateImportStatus.Failure;
            }

            // Login is requested only after the templates decoded and matched. A declined or
            // failed login returns LoginCancelled without opening any import screen.
            if (!await CheckIfAuthorized().ConfigureAwait(false))
            {
                return TemplateImportStatus.LoginCancelled;
            }

            var shownViewModel = await ShowSuitableTemplateImportScreen(templateImportItems).ConfigureAwait(false);

            // Runs after the import screen's navigation has returned, so the temporary service
            // login lasts for the whole import interaction.
            if (!wasAuthorizedAsService)
            {
                await _userDialogs
                      .AlertAsync(new AlertConfig
                      {
                          Title = Strings.TemplateImportLoginResetTitle,
                          Message = Strings.TemplateImportLoginResetMessage,
                          OkText = Strings.CommonOk,
                      })
                      .ConfigureAwait(false);

                await CommandFactory.Default
                                    .Create<LogoutCommand>()
                                    .ExecuteAsync(Role.Service)
                                    .ConfigureAwait(false);
            }

            // The import view model is closed explicitly once its navigation result has come back.
            if (shownViewModel != null)
            {
                await _navigationService.Close(shownViewModel)
                                        .ConfigureAwait(false);
            }
            return TemplateImportStatus.Success;
        }

        /// <summary>
        /// Concept lookups for all configurations run concurrently, and the results keep the order
        /// of the decoded configurations. If any lookup throws, awaiting Task.WhenAll rethrows, and
        /// every mismatching lookup may already have shown its own alert.
        /// </summary>
        private async Task<IEnumerable<TemplateImportItem>> DecodeAndValidateTemplates(Stream xmlTemplate)
        {
            var templateConfigurations = await DecodeTemplateConfigurationAsync(xmlTemplate).ConfigureAwait(false);
            if (templateConfigurations == null)
            {
                throw new TemplateImportFailedException();
            }

            var options = await Task.WhenAll(templateConfigurations.Select(async configuration =>
            {
                var selectedConcept = await FindMenuConceptForTemplateConfigurationAsync(configuration).ConfigureAwait(false);
                return new TemplateImportItem(configuration, selectedConcept);
            })).ConfigureAwait(false);

            return options;
        }

        /// <summary>
        /// The empty case is handled by the caller, so a count of 1 selects the single-template
        /// screen and 2 or more select the selection screen.
        /// </summary>
        private Task<IMvxViewModel> ShowSuitableTemplateImportScreen(ICollection<TemplateImportItem> items)
        {
            return items.Count == 1
                ? ShowSingleTemplateImportScreen(items)
                : ShowMultiTemplateImportScreen(items);
        }

        /// <summary>
        /// A new template is created from the matched concept, the imported menu values and the
        /// imported name. It is then wrapped in a template creation context for the import screen.
        /// </summary>
        private async Task<IMvxViewModel> ShowSingleTemplateImportScreen(IEnumerable<TemplateImportItem> items)
        {
            var option = items.First();

            var template = await _templateService.CreateTemplate(option.Concept, option.Configuration.MenuValues, option.Configuration.TemplateName)
                                          .ConfigureAwait(false);

            var context = _contextFactory.MakeTemplateCreationContext(template, option.Concept);

            // The view model is constructed here and not by the navigation service, so that the
            // same instance can be returned and later closed by ImportTemplateAsync.
            var templateImportViewModel = _ioCProvider.IoCConstruct<TemplateImportViewModel>();
            await _navigationService.Navigate<TemplateCreationContext, TemplateImportResult>(templateImportViewModel, context).ConfigureAwait(false);
            return templateImportViewModel;
        }

        private async Task<IMvxViewModel> ShowMultiTemplateImportScreen(IEnumerable<TemplateImportItem> items)
        {
            var navigationParameter = new TemplateImportSelectionNavigationParameter(items);

            var templateImportSelectionViewModel = _ioCProvider.IoCConstruct<TemplateImportSelectionViewModel>();

            await _navigationService.Navigate<TemplateImportSelectionNavigationParameter,TemplateImportResult>(templateImportSelectionViewModel, navigationParameter).ConfigureAwait(false);

            return templateImportSelectionViewModel;
        }

        /// <summary>
        /// Decodes the XML, then passes the result through template migration. Any exception from
        /// either step, or a null migration result, is logged and shown to the user. It is then
        /// rethrown wrapped in TemplateImportFailedException, so a successful call never returns
        /// null.
        /// </summary>
        private async Task<IList<TemplateConfiguration>> DecodeTemplateConfigurationAsync(Stream encodedTemplate)
        {
            try
            {
                var templateConfigurations = TemplateXmlDecoder.Decode(encodedTemplate);
                templateConfigurations = await _templateMigrationService.UpdateAsync(templateConfigurations).ConfigureAwait(false);

                if (templateConfigurations == null)
                {
                    throw new ParseTemplateException();
                }
                return templateConfigurations.ToList();
            }
            catch (Exception exception)
            {
                _log.Error($"Failed to decode template xml: {exception.FullMessage()}");

                // In the confirm dialog the accept button reads as the detailed-information title
                // and the cancel button as OK. Choosing details therefore returns true and shows
                // the full exception message in a second alert.
                var requestDetailedInformation = await _userDialogs.ConfirmAsync(Strings.TemplateImportFailedNotReadable, Strings.TemplateImportFailedTitle,Strings.WarningsDetailedInformationTitle, Strings.CommonOk).ConfigureAwait(false);
                if (requestDetailedInformation)
                {
                    await _userDialogs.AlertAsync(exception.FullMessage(), Strings.TemplateImportFailedTitle).ConfigureAwait(false);
                }
                throw new TemplateImportFailedException("Failed to decode template", exception);
            }
        }

        /// <summary>
        /// Looks up the latest menu concept for the configuration's engine and version. An unknown
        /// concept is treated like no match. The import is rejected when nothing is found or when
        /// the configuration is newer than the concept found; for example, configuration version 3
        /// against found version 2 alerts the user and throws.
        /// </summary>
        private async Task<MenuConcept> FindMenuConceptForTemplateConfigurationAsync(TemplateConfiguration configuration)
        {
            MenuConcept corespondingConceptVersion;
            try
            {
                corespondingConceptVersion = await _menuConceptProvider.FindLatestAsync(new MenuConceptQuery()
                                                                                        .ForEngine(configuration.Engine)
                                                                                        .ForMenuConceptVersion(configuration.Version))
                                                                       .ConfigureAwait(false);
            }
            catch (UnknownMenuConceptException)
            {
                corespondingConceptVersion = null;
            }

            if (corespondingConceptVersion == null || configuration.Version > corespondingConceptVersion.Version)
            {
                await _userDialogs.AlertAsync(Strings.TemplateImportFailedVersionMismatch, Strings.TemplateImportFailedTitle).ConfigureAwait(false);
                throw new TemplateImportFailedException();
            }

            return corespondingConceptVersion;
        }

        /// <summary>
        /// A user who already holds the Service role passes with no dialog. Otherwise the user must
        /// both accept the prompt and then log in successfully. Declining either step shows a
        /// cancellation toast and returns false.
        /// </summary>
        private async Task<bool> CheckIfAuthorized()
        {
            if (_authorizationService.CurrentContext.IsGranted(Role.Service))
            {
                return true;
            }

            var continueAuthorization = await _userDialogs.ConfirmAsync(Strings.TemplateImportLoginInfo, Strings.TemplateImport, Strings.Login, Strings.CommonCancel).ConfigureAwait(false);
            if (continueAuthorization)
            {
                continueAuthorization = await Authorize().ConfigureAwait(false);
            }

            if (continueAuthorization)
            {
                return true;
            }

            _userDialogs.Toast(Strings.TemplateImportCancelled);
            return false;
        }

        /// <summary>
        /// Opens the password entry screen with the template-import cancel behaviour and waits for
        /// its result. It then closes that screen explicitly before reporting whether authorization
        /// succeeded.
        /// </summary>
        private async Task<bool> Authorize()
        {
            var loginViewModel = _ioCProvider.IoCConstruct<PasswordEntryViewModel>();
            var parameters = new PasswordEntryViewModelParams(_ioCProvider.IoCConstruct<TemplateImportPasswordCancelBehaviour>(), false);

            var result = await _navigationService.Navigate<PasswordEntryViewModelParams, PasswordEntryResult>(loginViewModel, parameters).ConfigureAwait(false);

            await _navigationService.Close(loginViewModel).ConfigureAwait(false);

            return result.AuthorizationSucceeded;
        }
    }
}
