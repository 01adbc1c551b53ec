/*
 * Base page for editing a template. It receives a TemplateCreationContext in Prepare, listens for
 * dependent menu changes, takes a restore point and starts the menu lifecycle with the template.
 * It then exposes searchable menus plus commands to scan gate info, share, delete, save and
 * discard. Outcomes go back to the caller as a TemplateImportResult through SetResult. Subclasses
 * supply ButtonText and HeaderViewModel and can extend OnContextInitialized, OnCreateTemplate and
 * OnTemplateCreated. Menu values changed as a side effect are only stored when the event fires,
 * and they are handled the next time the view appears.
 */
using Acr.UserDialogs;
using Torvitec.App.Core;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Filters;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.BlueControl.Core.Menus.Search;
using Torvitec.BlueControl.Core.Navigation.Results;
using Torvitec.App.Core.Input;
using Torvitec.BlueControl.Core.Sharing;
using Torvitec.BlueControl.Core.Storage.Restoration;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.BlueControl.Core.Views;
using Torvitec.Core;
using Torvitec.Core.Linq;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Templating.Navigation;
using MvvmCross.Commands;

namespace Torvitec.BlueControl.Core.Templating.ViewModels
{
    public abstract class TemplateBaseViewModel : PageViewModel<TemplateCreationContext, TemplateImportResult>, IHeaderSupporting<TemplateConfigurationHeaderViewModel>
    {
        private readonly IMvxLog _logger;
        private readonly IMvxIoCProvider _ioCProvider;
        private readonly ITemplateExportService _templateExportService;

        private IMvxAsyncCommand _openDataCodeScannerCommand;
        private IMvxAsyncCommand _createTemplateCommand;
        private IMvxAsyncCommand _discardChangesCommand;
        private IMvxAsyncCommand _deleteTemplateCommand;
        private IMvxAsyncCommand<SharingApp> _shareTemplateCommand;

        private string _searchQuery;
        /// <summary>
        /// Holds only the most recent change event; a later event overwrites one that has not been
        /// handled yet.
        /// </summary>
        private MenuValuesChangedEventArgs _changedMenus;
        /// <summary>
        /// Taken when the context is initialized and cleared after a restore, so a second discard
        /// does not restore again.
        /// </summary>
        private IRestorePoint _restorePoint;

        protected IMvxNavigationService NavigationService { get; }
        protected ITemplateService TemplateService { get; }
        protected IUserDialogs UserDialogs { get; }
        /// <summary>
        /// Captured once from the configuration at context initialization, so later edits do not
        /// change how discard behaves.
        /// </summary>
        protected bool IsNewlyCreatedTemplate { get; private set; }
        protected TemplateCreationContext Context { get; private set; }

        public abstract string ButtonText { get; }

        protected TemplateBaseViewModel(IMvxNavigationService navigationService,
            IMvxLogProvider logProvider,
            IUserDialogs userDialogs,
            IMvxIoCProvider ioCProvider,
            ITemplateService templateService,
            ITemplateExportService templateExportService,
            IMenuConceptIndex menuConceptIndex)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(logProvider, nameof(logProvider));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(ioCProvider, nameof(ioCProvider));
            Guard.NotNull(templateService, nameof(templateService));
            Guard.NotNull(templateExportService, nameof(templateExportService));
            Guard.NotNull(menuConceptIndex, nameof(menuConceptIndex));

            _logger = logProvider.GetLogFor(this);

            NavigationService = navigationService;
            UserDialogs = userDialogs;
            _ioCProvider = ioCProvider;
            TemplateService = templateService;
            _templateExportService = templateExportService;
        }

        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                SetProperty(ref _searchQuery, value);
                // Menus depends on the query, so bound lists are told to re-read it; this is
                // raised even when the value is unchanged.
                RaisePropertyChanged(() => Menus);
            }
        }

        public IEnumerable<MenuBaseViewModel> Menus
        {
            get
            {
                // Recomputed on every read, so each access filters the context's menus again.
                var menuItems = Context.MenuItemsForFilter(MenuBaseViewModelFilters.TemplateConfiguration);
                // A null or empty query returns the full template configuration menu list
                // unfiltered.
                var hasFilter = SearchQuery != null && !SearchQuery.IsEmpty();

                if (hasFilter)
                {
                    var searchVisitor = new MenuSearchVisitor(SearchQuery, Context.Lifecycle);
                    // Only menus that the search visitor matched for the query and current
                    // lifecycle pass the whitelist.
                    var searchFilter = new WhitelistFilter(searchVisitor.MenusForQuery);

                    return searchFilter.ToViewModelFilter().Filter(menuItems);
                }

                return menuItems;
            }
        }

        /// <summary>
        /// Reads Context, so this is only valid after Prepare has run.
        /// </summary>
        public bool CanDeleteTemplate => !Context.TemplateConfiguration.IsNewTemplate;
        /// <summary>
        /// Gate info scanning is not offered for Ladebrückensteuerung560.
        /// </summary>
        public bool CanScanGateInfo => Context.Lifecycle.MenuConcept.Control != WellknownControl.Ladebrückensteuerung560;

        public IMvxAsyncCommand OpenGateInfoCodeScannerCommand =>
            _openDataCodeScannerCommand ?? (_openDataCodeScannerCommand = new MvxAsyncCommand(OnOpenDataCodeScanner));

        public IMvxAsyncCommand CreateTemplateCommand =>
            _createTemplateCommand ?? (_createTemplateCommand = new MvxAsyncCommand(OnCreateTemplate));

        public IMvxAsyncCommand DiscardChangesCommand =>
            _discardChangesCommand ?? (_discardChangesCommand = new MvxAsyncCommand(OnDiscardChanges));

        public IMvxAsyncCommand<SharingApp> ShareTemplateCommand =>
            _shareTemplateCommand ?? (_shareTemplateCommand = new MvxAsyncCommand<SharingApp>(OnShareTemplate));

        public IMvxAsyncCommand DeleteTemplateCommand =>
            _deleteTemplateCommand ?? (_deleteTemplateCommand = new MvxAsyncCommand(OnDeleteTemplate));

        /// <summary>
        /// OnContextInitialized writes into this header, so a subclass must assign it before
        /// Prepare runs.
        /// </summary>
        public TemplateConfigurationHeaderViewModel HeaderViewModel { get; protected set; }
        public virtual bool ButtonVisibility => true;

        private bool IsCreationContext => Context != null;


#pragma warning disable CS4014 // Da dieser Aufruf nicht abgewartet wird, wird die Ausführung der aktuellen Methode vor dem Abschluss des Aufrufs fortgesetzt
        /// <summary>
        /// Subclasses extend OnContextInitialized rather than this method, because Context must be
        /// stored before that hook runs.
        /// </summary>
        public override void Prepare(TemplateCreationContext parameter)
        {
            base.Prepare(parameter);

            Context = parameter;

            OnContextInitialized(Context);
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // The task is not awaited, so ViewAppeared returns before any auto-changed menu
            // handling completes.
            AskNavigateToAutoChangedMenusConfiguration().InterceptFailures();
        }


        private async Task OnOpenDataCodeScanner()
        {
            // The scanner view model is constructed here so that the same instance can be closed
            // after its result arrives.
            var scanViewModel = _ioCProvider.IoCConstruct<ScanGateInfoDataCodeViewModel>();
            var identifier = new DeviceIdentifier(Context.Template.Control, Context.Template.Engine);
            var scanPayload = await NavigationService.Navigate<DeviceIdentifier, PayloadResult>(scanViewModel, identifier).ConfigureAwait(false);
            await NavigationService.Close(scanViewModel).ConfigureAwait(false);

            // If the payload is not a GateInfoResult, the method logs and returns without touching
            // the template.
            if (!scanPayload.TryGetValueAs<GateInfoResult>(out var gateInfoResult))
            {
                _logger.Info("Failed to read QR-Scan result.");
                return;
            }

            if (gateInfoResult.Canceled)
            {
                return;
            }

            // A cancelled scan leaves values unchanged; otherwise the scanned values are applied
            // before the count is logged.
            await ApplyParsedMenus(gateInfoResult.Values).ConfigureAwait(false);

            _logger.Info("Scanned {0} menus.", gateInfoResult.ValueCount);
        }

        private async Task OnShareTemplate(SharingApp targetApp)
        {
            await _templateExportService.ShareAsync(Context.Template, targetApp).ConfigureAwait(false);
        }

        private async Task OnDeleteTemplate()
        {
            var templateName = Context.TemplateConfiguration.TemplateName;
            // ConfirmAsync returns true for OK, so the negation marks a cancel.
            var canceled = !await UserDialogs.ConfirmAsync(new ConfirmConfig
            {
                Title = Strings.TemplateDeleteAlertTitle,
                Message = Strings.LanguageBinder.GetText("template_delete_alert_message", templateName),
                CancelText = Strings.TemplateDeleteAlertCancel,
                OkText = Strings.TemplateDeleteAlertOk
            }).ConfigureAwait(false);
            if (canceled)
            {
                return;
            }

            // Delete, result, close and toast run in this order; the name was read beforehand so
            // the toast can still show it after deletion.
            await TemplateService.Delete(Context.TemplateConfiguration).ConfigureAwait(false);
            SetResult(true);
            await NavigationService.Close(this).ConfigureAwait(false);

            UserDialogs.Toast(new ToastConfig(Strings.LanguageBinder.GetText("template_delete_success_message", templateName)));
        }

        private async Task ApplyParsedMenus(IMenuValuesSnapshot parsedMenuValues)
        {
            // Only scanned values whose index exists in the template snapshot are kept. For
            // example, scanned indices 3, 7 and 9 against a snapshot holding 3 and 9 apply two
            // values, and the toast reports 2.
            var menuValuesMatchingTemplate = parsedMenuValues.ApplyFilter(v => Context.Snapshot.HasMenuValueAtIndex(v.Index));

            foreach (var (menuIndex, value) in menuValuesMatchingTemplate)
            {
                // Scanned values are marked as user initiated, unlike the Initial origin used when
                // the lifecycle starts.
                Context.SetMenuValue(menuIndex, value, ValueOrigin.UserInitiated);

                _logger.Info("Successfully applied the the value {0} to menu at index {1}", value, menuIndex);
            }

            var totalImportedCount = menuValuesMatchingTemplate.Count;
            UserDialogs.Toast(Strings.LanguageBinder.GetText("datacode_scan_import_success", totalImportedCount));
        }

        private void OnDependentMenusChanged(object sender, MenuValuesChangedEventArgs e)
        {
            // The event is only stored here; handling waits for the next ViewAppeared.
            _changedMenus = e;
        }

        /// <summary>
        /// Empty hook for subclasses; nothing in this class subscribes it.
        /// </summary>
        protected virtual void OnTemplateTitleChanged(object sender, string e)
        {
        }

        private async Task AskNavigateToAutoChangedMenusConfiguration()
        {
            if (_changedMenus == null)
            {
                return;
            }

            // A child container registers this Context as the IMenuWorkingContext so that the
            // command resolves the page's own context.
            var childIoCProvider = _ioCProvider.CreateChildContainer();
            childIoCProvider.RegisterSingleton<IMenuWorkingContext>(Context);
            var handleMenuValuesCommand = new CommandFactory(childIoCProvider).Create<HandleAutoChangedMenusCommand>();
            await handleMenuValuesCommand.ExecuteAsync(_changedMenus).ConfigureAwait(false);
            // Cleared only after the command completes, so a failed run leaves the event to be
            // retried on the next appearance.
            _changedMenus = null;
        }

        protected virtual void OnContextInitialized(TemplateCreationContext context)
        {
            // The handler is attached here and not detached in this class.
            Context.DependentMenusChanged += OnDependentMenusChanged;
            // The restore point is taken before the lifecycle starts, so a later restore returns
            // to the state at page entry.
            _restorePoint = Context.RestoreManager.CreateRestorePoint();

            var templateConfiguration = context.TemplateConfiguration;

            var deviceName = MenuConceptIndex.DeviceNameFor(templateConfiguration.Control,
                templateConfiguration.Engine,
                verbose: false);

            var captionLabel = string.Format(CultureInfo.CurrentCulture, Strings.TemplateConfigurationHeaderText, deviceName);
            HeaderViewModel.Caption = captionLabel;
            HeaderViewModel.TemplateConfiguration = templateConfiguration;
            IsNewlyCreatedTemplate = templateConfiguration.IsNewTemplate;

            // The template's values enter the lifecycle with the Initial origin.
            context.StartLifecycleWithTemplate(context.Template, ValueOrigin.Initial);

            if (IsNewlyCreatedTemplate)
            {
                // A new template is applied immediately without waiting, so Prepare does not block
                // on storage.
                Context.ApplyAsync().InterceptFailures();
            }

            // Every bound property depends on Context, so all of them are refreshed once it is
            // set.
            RaiseAllPropertiesChanged();
        }

        private void SetResult(bool success)
        {
            // The completion source may be null. TrySetResult keeps only the first result, so
            // later calls have no effect.
            CloseCompletionSource?.TrySetResult(new TemplateImportResult(success));
        }

        /// <summary>
        /// Returns false when saving stops on a name conflict and true after a save, so overrides
        /// can tell the two outcomes apart.
        /// </summary>
        protected virtual async Task<bool> OnCreateTemplate()
        {
            var isTemplateNameUnique = await TemplateService.IsTemplateNameUniqueOf(HeaderViewModel.TemplateConfiguration).ConfigureAwait(false);
            // A duplicate name blocks saving only if the user changed it; keeping the original
            // name always passes.
            if (HeaderViewModel.NameHasChanged && !isTemplateNameUnique)
            {
                var errorText = Strings.TemplateConfigurationTemplateNameAlreadyUsedError;
                UserDialogs.Toast(errorText, ToastLength.Long);
                HeaderViewModel.InvalidTemplateNameErrorString = errorText;

                return false;
            }

            // Changes are applied before the subclass hook runs and before the result is reported.
            await Context.ApplyAsync().ConfigureAwait(false);
            await OnTemplateCreated().ConfigureAwait(false);
            SetResult(true);

            return true;
        }

        protected virtual Task OnTemplateCreated()
        {
            return Task.CompletedTask;
        }

        protected virtual async Task OnDiscardChanges()
        {
            // A new template is deleted outright; an existing one is rolled back to the restore
            // point taken on entry.
            if (IsNewlyCreatedTemplate && IsCreationContext)
            {
                await Context.DeleteTemplate().ConfigureAwait(false);
            }
            else if (_restorePoint != null)
            {
                await Context.RestoreManager.RestoreAsync(_restorePoint).ConfigureAwait(false);
                _restorePoint = null;
            }

            // Discarding also reports true as the result.
            SetResult(true);
        }
    }
}
