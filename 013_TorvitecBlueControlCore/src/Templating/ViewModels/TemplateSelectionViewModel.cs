/*
 * View model for the template selection page. It loads every stored template into item view models
 * and lists the subset that the navigation parameter's filter lets through, in descending order. A
 * tap returns the loaded template to the caller, opens it for editing, or, in editing mode,
 * toggles its selection for export or deletion. Prepare must run first because the parameter
 * drives titles, permissions and the filter. Once the view has appeared, outdated templates are
 * migrated and the list is reloaded on the main thread.
 */
using Acr.UserDialogs;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Extensions.MvvmCross.LanguageBinder;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.Filter;
using Torvitec.BlueControl.Core.Menus.Concept.Migration;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.BlueControl.Core.Sharing;
using Torvitec.BlueControl.Core.Templating.Navigation;
using Torvitec.BlueControl.Core.Templating.Storage;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Templating.ViewModels
{
    public class TemplateSelectionViewModel : PageViewModel<TemplateSelectionNavigationParameter, Template>
    {
        /// <summary>
        /// Holds all stored templates, unfiltered. Editing and selection flags are set on this
        /// list, so they also reach items the filter hides.
        /// </summary>
        private readonly List<TemplateItemViewModel> _templates = new List<TemplateItemViewModel>();

        private readonly ITemplateRepository _repository;

        private readonly IMvxNavigationService _navigationService;

        private readonly IContextFactory _contextFactory;

        private readonly ITemplateService _templateService;

        private readonly IUserDialogs _userDialogs;

        private readonly IMenuConceptProviderService _menuConceptProvider;

        private readonly IMvxLanguageBinder _languageBinder;

        private readonly ITemplateExportService _templateExportService;

        private readonly IMvxMainThreadAsyncDispatcher _mainThreadDispatcher;

        private readonly ITemplateMigrationService _templateMigrationService;

        /// <summary>
        /// Replaced by a new list on each filter pass rather than changed in place, which is why
        /// the change for FilteredTemplates is raised after every rebuild.
        /// </summary>
        private List<TemplateItemViewModel> _filteredTemplates = new List<TemplateItemViewModel>();

        /// <summary>
        /// Snapshot of the selected items, rebuilt by UpdateSelectedTemplates; export and delete
        /// work from it.
        /// </summary>
        private List<TemplateItemViewModel> _selectedTemplates = new List<TemplateItemViewModel>();

        private IMvxAsyncCommand _openNewTemplateViewCommand;

        private IMvxAsyncCommand _deleteSelectedTemplatesCommand;

        private IMvxAsyncCommand<SharingApp> _exportSelectedTemplatesCommand;

        private IMvxCommand _startEditingModeCommand;

        private IMvxCommand _abortEditingModeCommand;

        private IMvxAsyncCommand<TemplateItemViewModel> _itemClickResultCommand;

        /// <summary>
        /// Set in Prepare and read without null checks by the flags, the filter and the title.
        /// </summary>
        private TemplateSelectionNavigationParameter _selectionSettings;

        /// <summary>
        /// Records that a template was handed back, so ViewDestroy does not complete the close
        /// source a second time with null.
        /// </summary>
        private bool _hasResult;

        private bool _isEditingMode;

        public TemplateSelectionViewModel(ITemplateRepository repository, IMvxNavigationService navigationService, IContextFactory contextFactory, ITemplateService templateService, IUserDialogs userDialogs, IMenuConceptProviderService menuConceptProvider, IMvxLanguageBinder languageBinder, ITemplateExportService templateExportService, IMvxMainThreadAsyncDispatcher mainThreadDispatcher, ITemplateMigrationService templateMigrationService)
        {
            Guard.NotNull(repository, nameof(repository));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(contextFactory, nameof(contextFactory));
            Guard.NotNull(templateService, nameof(templateService));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(menuConceptProvider, nameof(menuConceptProvider));
            Guard.NotNull(languageBinder, nameof(languageBinder));
            Guard.NotNull(templateExportService, nameof(templateExportService));
            Guard.NotNull(mainThreadDispatcher, nameof(mainThreadDispatcher));
            Guard.NotNull(templateMigrationService, nameof(templateMigrationService));

            this._repository = repository;
            this._navigationService = navigationService;
            this._contextFactory = contextFactory;
            this._templateService = templateService;
            this._userDialogs = userDialogs;
            this._menuConceptProvider = menuConceptProvider;
            this._languageBinder = languageBinder;
            this._templateExportService = templateExportService;
            this._mainThreadDispatcher = mainThreadDispatcher;
            this._templateMigrationService = templateMigrationService;
        }

        public override void Prepare(TemplateSelectionNavigationParameter parameter)
        {
            base.Prepare(parameter);

            Guard.NotNull(parameter, nameof(parameter));

            this._selectionSettings = parameter;

            // The header is copied once, so later changes to the parameter's Header are not picked
            // up.
            this.HeaderViewModel = this._selectionSettings.Header;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Runs on every appearance, so templates added or changed on pages opened from here
            // show up on return.
            this.LoadTemplates();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Waits 500 ms and then starts the migration on the continuation's thread. The task
            // goes through InterceptFailures and is not awaited, so this method returns at once.
            Task.Delay(500).ContinueWith(_ => UpdateTemplatesToNewestVersionAsync().InterceptFailures());
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // When the view finishes without a picked template, the caller's wait completes with
            // null. With viewFinishing false the completion source stays open.
            if (viewFinishing && !this._hasResult)
            {
                this.CloseCompletionSource?.TrySetResult(null);
            }

            base.ViewDestroy(viewFinishing);
        }

        public HeaderViewModel HeaderViewModel { get; private set; }

        public IMvxAsyncCommand OpenNewTemplateViewCommand => this._openNewTemplateViewCommand ??= new MvxAsyncCommand(this.TriggerOpenNewTemplateView);

        public IList<TemplateItemViewModel> FilteredTemplates => this._filteredTemplates;

        public IMvxAsyncCommand<TemplateItemViewModel> ItemClickResultCommand => this._itemClickResultCommand ??= new MvxAsyncCommand<TemplateItemViewModel>(this.TriggerItemClickResult);

        /// <summary>
        /// Both commands call the same toggle, so each one flips the mode whatever its current
        /// state.
        /// </summary>
        public IMvxCommand StartEditingModeCommand => this._startEditingModeCommand ??= new MvxCommand(this.ToggleEditingMode);

        public IMvxCommand AbortEditingModeCommand => this._abortEditingModeCommand ??= new MvxCommand(this.ToggleEditingMode);

        public IMvxAsyncCommand<SharingApp> ExportSelectedTemplatesCommand => this._exportSelectedTemplatesCommand ??= new MvxAsyncCommand<SharingApp>(this.ExportSelectedTemplates);

        public IMvxAsyncCommand DeleteSelectedTemplatesCommand => this._deleteSelectedTemplatesCommand ??= new MvxAsyncCommand(this.DeleteSelectedTemplates);

        /// <summary>
        /// CanEditTemplates and CanDeleteTemplates check all templates, while HasContent and
        /// IsEmpty check only the filtered ones.
        /// </summary>
        public bool ClosesOnResult => this._selectionSettings.OpenForResult;

        public bool CanCreateTemplate => !this.IsEditingMode && this._selectionSettings.CanCreateTemplate;

        public bool CanEditTemplates => this._selectionSettings.CanCreateTemplate && this._templates.Any();

        public bool CanDeleteTemplates => this.IsEditingMode && this._selectionSettings.CanCreateTemplate && this._templates.Any();

        public bool HasContent => this.FilteredTemplates.Any();

        public bool IsEmpty => !this.FilteredTemplates.Any();

        public bool ShowContextMenu => this.IsEditingMode && this._selectedTemplates.Count > 0;

        public bool IsEditingMode
        {
            get => this._isEditingMode;
            private set
            {
                // CanCreateTemplate depends on the editing mode, so its change is announced
                // together with the mode's.
                this.SetProperty(ref this._isEditingMode, value);
                this.RaisePropertyChanged(() => this.CanCreateTemplate);
            }
        }

        public bool HasSelectedTemplates => this._selectedTemplates.Any();

        public event EventHandler<bool> EditingModeChanged;

        public event EventHandler<int> SelectedItemsChanged;

        private IFilter<TemplateConfiguration> Filter => this._selectionSettings.Filter;

        /// <summary>
        /// New item view models are built from the repository, so flags set on earlier items are
        /// dropped. The filtered list and the selection snapshot are then rebuilt from the new
        /// items.
        /// </summary>
        private void LoadTemplates()
        {
            this._templates.Clear();
            IEnumerable<TemplateItemViewModel> templates = this._repository.GetAll().Select(c => new TemplateItemViewModel(c));
            this._templates.AddRange(templates);
            this.UpdateFilteredItems();
            this.UpdateSelectedTemplates();
        }

        private void UpdateFilteredItems()
        {
            // The selector hands the filter each item's Model, while the result stays a sequence
            // of item view models.
            IEnumerable<TemplateItemViewModel> items = this.Filter != null
                ? this.Filter.Filter(this._templates, t => t.Model)
                : this._templates;

            // Descending order uses the item view model's default comparison. The flags that read
            // the new list are announced afterwards.
            this._filteredTemplates = items.OrderByDescending(t => t).ToList();
            this.RaisePropertyChanged(() => this.FilteredTemplates);
            this.RaisePropertyChanged(() => this.HasContent);
            this.RaisePropertyChanged(() => this.IsEmpty);
            this.RaisePropertyChanged(() => this.CanEditTemplates);
        }

        private Task TriggerOpenNewTemplateView()
        {
            return this._navigationService.Navigate<ControlSelectionViewModel>();
        }

        /// <summary>
        /// In editing mode a tap only toggles the item's selection. Otherwise the template is
        /// loaded. When the page was opened for a result, the template goes to the caller and
        /// nothing else happens. If not, the latest matching menu concept is fetched, a creation
        /// context is built, and the configuration page opens.
        /// </summary>
        private async Task TriggerItemClickResult(TemplateItemViewModel item)
        {
            if (this.IsEditingMode)
            {
                this.ToggleSelection(item);
                return;
            }

            var template = await this._templateService.LoadTemplate(item.Model).ConfigureAwait(false);

            if (this.ClosesOnResult)
            {
                this.CloseCompletionSource?.TrySetResult(template);
                this._hasResult = true;
                return;
            }

            // Marks the loaded template as an existing one, because it is being edited rather than
            // created.
            template.Configuration.IsNewTemplate = false;

            var menuConceptTask = this._menuConceptProvider.FindLatestAsync(new MenuConceptQuery().ForEngine(template.Engine).ForMenuConceptVersion(template.Configuration.Version));
            TemplateCreationContext context;
            // The loading dialog appears only if the menu concept lookup is still pending at this
            // point.
            using (this._userDialogs.LoadingIf(!menuConceptTask.IsCompleted, Strings.CommonLoading))
            {
                var menuConcept = await menuConceptTask.ConfigureAwait(false);
                context = this._contextFactory.MakeTemplateCreationContext(template, menuConcept);
            }

            await this._navigationService.Navigate<TemplateConfigurationViewModel, TemplateCreationContext>(context).ConfigureAwait(false);
        }


        private void ToggleSelection(TemplateItemViewModel item)
        {
            item.IsSelected = !item.IsSelected;
            this.UpdateSelectedTemplates();
        }

        /// <summary>
        /// Flips the mode and copies it to every item. Leaving the mode clears all selections. The
        /// title is then refreshed and listeners are notified.
        /// </summary>
        private void ToggleEditingMode()
        {
            this.IsEditingMode = !this.IsEditingMode;
            this._templates.ForEach(vm => vm.EditingMode = this.IsEditingMode);

            if (!this.IsEditingMode)
            {
                this.UnselectAllTemplates();
            }

            this.UpdateTitle();

            this.EditingModeChanged?.Invoke(this, this.IsEditingMode);
            this.RaisePropertyChanged(() => this.HasSelectedTemplates);
        }

        private void UnselectAllTemplates()
        {
            this._templates.ForEach(t => t.IsSelected = false);
            this.UpdateSelectedTemplates();
        }

        /// <summary>
        /// Rebuilds the snapshot from the IsSelected flags, reports its count, and refreshes
        /// HasSelectedTemplates and the title.
        /// </summary>
        private void UpdateSelectedTemplates()
        {
            this._selectedTemplates = this._templates.Where(t => t.IsSelected).ToList();
            this.SelectedItemsChanged?.Invoke(this, this._selectedTemplates.Count);
            this.RaisePropertyChanged(() => this.HasSelectedTemplates);
            this.UpdateTitle();
        }

        private void UpdateTitle()
        {
            if (this.IsEditingMode)
            {
                // With 3 selected items, for example, the localized text
                // select_template_selection_count is formatted with 3.
                this.Title = this._languageBinder.GetText("select_template_selection_count", this._selectedTemplates.Count);
            }
            else
            {
                // Outside editing mode the title comes straight from the navigation parameter.
                this.Title = this._selectionSettings.Title;
            }
        }

        /// <summary>
        /// Shares the selected configurations with the chosen app, with a loading dialog only while
        /// the share is pending, and then leaves editing mode.
        /// </summary>
        private async Task ExportSelectedTemplates(SharingApp targetApp)
        {
            var templates = this._selectedTemplates.Select(t => t.Model);
            var exportTask = this._templateExportService.ShareAsync(templates, targetApp);
            using (this._userDialogs.LoadingIf(!exportTask.IsCompleted, Strings.CommonLoading))
            {
                // ConfigureAwait(true) resumes on the captured context, so the later
                // ToggleEditingMode runs there.
                await exportTask.ConfigureAwait(true);
            }

            this.ToggleEditingMode();
        }

        private async Task DeleteSelectedTemplates()
        {
            // ToList fixes the selection before any await, so the count and the items stay the
            // same through confirmation, deletion and the toast.
            var selectedConfigurations = this._selectedTemplates.Select(t => t.Model).ToList();

            // The count chooses between the one-template and many-template message keys.
            var alertMessage = Strings.LanguageBinder.GetPluralizedText(selectedConfigurations.Count, new PluralisationSettings { Singular = "template_delete_multiple_alert_message_one", Many = "template_delete_multiple_alert_message_many" });
            var delete = await this._userDialogs.ConfirmAsync(new ConfirmConfig
            {
                Title = Strings.TemplateDeleteMultipleAlertTitle,
                Message = alertMessage,
                OkText = Strings.TemplateDeleteAlertOk,
                CancelText = Strings.TemplateDeleteAlertCancel
            }).ConfigureAwait(false);
            // If the user declines, editing mode and the selection stay as they were.
            if (!delete)
            {
                return;
            }

            using (this._userDialogs.Loading(Strings.CommonLoading))
            {
                await this._templateService.Delete(selectedConfigurations).ConfigureAwait(false);
            }

            // ConfigureAwait(false) above means execution may now be off the main thread, so the
            // toast, the mode change and the reload are dispatched to it.
            await this._mainThreadDispatcher.ExecuteOnMainThreadAsync(() =>
            {
                var toast = this._languageBinder.GetPluralizedText(selectedConfigurations.Count, new PluralisationSettings { Singular = "template_delete_multiple_toast_message_one", Many = "template_delete_multiple_toast_message_many" });
                this._userDialogs.Toast(new ToastConfig(toast));
                // Editing mode is left before the reload, so the new item view models are created
                // while the mode flag is already false.
                this.ToggleEditingMode();
                this.LoadTemplates();
            }, true).ConfigureAwait(false);
        }

        private async Task UpdateTemplatesToNewestVersionAsync()
        {
            // The migration takes a snapshot of every stored template's configuration, not only
            // the filtered ones.
            var templateConfigurations = this._templates.Select(t => t.Model).ToList();

            // When the migration service reports that no update is possible, nothing is shown or
            // saved.
            if (!this._templateMigrationService.CanUpdate(templateConfigurations))
            {
                return;
            }

            IEnumerable<TemplateConfiguration> updatedConfigurations;
            using (this._userDialogs.Loading(Strings.TemplateMigrationProgress))
            {
                updatedConfigurations = await this._templateMigrationService.UpdateAsync(templateConfigurations).ConfigureAwait(false);
            }

            // Every configuration updated in one run gets the same LastChanged timestamp and is
            // saved through the repository.
            var updateTimestamp = DateTimeOffset.Now;
            foreach (var configuration in updatedConfigurations)
            {
                configuration.LastChanged = updateTimestamp;
                this._repository.Update(configuration);
            }

            // Reloads so the list reflects the migrated configurations. The reload is dispatched
            // to the main thread because this runs on the continuation thread.
            await this._mainThreadDispatcher.ExecuteOnMainThreadAsync(() => this.LoadTemplates(), true).ConfigureAwait(false);
        }
    }
}
