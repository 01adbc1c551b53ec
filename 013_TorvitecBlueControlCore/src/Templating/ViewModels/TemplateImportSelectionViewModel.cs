/*
 * Lets the user choose which of several incoming templates to import and then creates them.
 * Prepare must run first: it stores the import items and builds one preselected, editing-mode row
 * per item. Taps toggle a row's selection, and the selection snapshot is then rebuilt so that
 * CanImportTemplates updates. Import maps the selected rows back to their import items, creates
 * all of them concurrently through the template service, and completes the page's close result
 * with true. Abort asks for confirmation first and then completes it with false. Either outcome is
 * followed by a toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Templating.Navigation;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.Core;
using Torvitec.Core.Linq;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using Acr.UserDialogs;

namespace Torvitec.BlueControl.Core.Templating.ViewModels
{
    public class TemplateImportSelectionViewModel : PageViewModel<TemplateImportSelectionNavigationParameter, TemplateImportResult>, IHeaderSupporting<HeaderViewModel>
    {
        #region private members

        private readonly ITemplateService                                 _templateService;
        private readonly IUserDialogs                                     _userDialogs;
        private readonly IMvxLanguageBinder                               _languageBinder;
        /// <summary>
        /// Snapshot of the rows that are currently selected. It is rebuilt rather than edited in
        /// place and starts empty, so CanImportTemplates is false before Prepare.
        /// </summary>
        private          List<TemplateItemViewModel>                      _selectedTemplates = new List<TemplateItemViewModel>();

        /// <summary>
        /// The three commands are created on first access and then cached in these fields.
        /// </summary>
        private          MvxAsyncCommand                                  _abortCommand;
        private          MvxAsyncCommand                                  _importTemplatesCommand;
        private          MvxCommand<TemplateItemViewModel>                _itemClickResultCommand;

        private readonly List<TemplateItemViewModel>                      _templateItemViewModels = new List<TemplateItemViewModel>();

        /// <summary>
        /// Stays null until Prepare runs; SelectedItems reads from it.
        /// </summary>
        private          List<TemplateImportItem>                         _templateImportItems;
        #endregion
        #region ctor

        public TemplateImportSelectionViewModel( IMvxNavigationService  navigationService,
                                                 ITemplateService       templateService,
                                                 IUserDialogs           userDialogs,
                                                 IMvxLanguageBinder     languageBinder )
        {
            Guard.NotNull( navigationService, nameof( navigationService ) );
            Guard.NotNull( templateService,   nameof( templateService ) );
            Guard.NotNull( userDialogs,       nameof( userDialogs ) );
            Guard.NotNull( languageBinder,    nameof( languageBinder ) );

            _templateService = templateService;
            _userDialogs     = userDialogs;
            _languageBinder  = languageBinder;

            Title            = Strings.TemplateImportMultipleTitle;

            HeaderViewModel  = new HeaderViewModel( title:         Title,
                                                    caption: Strings.TemplateImportMultipleCaption );
        }

        #endregion


        #region public properties

        public HeaderViewModel HeaderViewModel { get; }

        /// <summary>
        /// Bound to enable importing; UpdateSelectedTemplates raises its change after each
        /// selection update.
        /// </summary>
        public bool CanImportTemplates => _selectedTemplates.Count > 0;

        public IList<TemplateItemViewModel> TemplateItemViewModels => _templateItemViewModels;

        #endregion


        #region public commands

        public IMvxAsyncCommand ImportTemplatesCommand => _importTemplatesCommand ?? ( _importTemplatesCommand = new MvxAsyncCommand( ImportTemplatesAsync ));

        public IMvxAsyncCommand AbortCommand => _abortCommand ?? ( _abortCommand = new MvxAsyncCommand( AbortImportAsync ));

        public IMvxCommand<TemplateItemViewModel> ItemClickResultCommand => _itemClickResultCommand ?? ( _itemClickResultCommand = new MvxCommand<TemplateItemViewModel>( TriggerItemClickResult ));

        #endregion


        #region public methods

        public override void Prepare( TemplateImportSelectionNavigationParameter parameter )
        {
            Guard.NotNull( parameter, nameof( parameter ) );

            base.Prepare( parameter );

            // Copied into a list so that later matching does not enumerate parameter.Items again.
            _templateImportItems = parameter.Items.ToList();
            // Clearing first means a repeated Prepare replaces the rows instead of appending
            // duplicates.
            _templateItemViewModels.Clear();
            // Every row starts selected and in editing mode, so importing without any taps takes
            // all of the items.
            IEnumerable<TemplateItemViewModel> items =  from i in parameter.Items
                                                        select new TemplateItemViewModel( i.Configuration, true ) { IsSelected = true };
            _templateItemViewModels.AddRange( items );

            // For example, three incoming items give a snapshot of three and CanImportTemplates
            // true.
            UpdateSelectedTemplates();
        }

        #endregion

        private void SetResult( bool success )
        {
            // Hands the success flag to whoever awaits the page's close result; when there is no
            // completion source, the null-conditional skips the call.
            CloseCompletionSource?.TrySetResult( new TemplateImportResult( success ) );
        }

        #region Click Results and Commands

        private void TriggerItemClickResult( TemplateItemViewModel viewModel )
        {
            // Flips the tapped row and then rebuilds the snapshot, so the import button follows
            // the current selection.
            viewModel.IsSelected = !viewModel.IsSelected;
            UpdateSelectedTemplates();
        }

        private async Task AbortImportAsync()
        {
            var confirmed = await _userDialogs.ConfirmAsync( new ConfirmConfig
            {
                Title      = Strings.TemplateImportMultipleAbortDialogTitle,
                Message    = Strings.TemplateImportMultipleAbortDialogMessage,
                OkText     = Strings.TemplateImportMultipleAbortDialogConfirm,
                CancelText = Strings.TemplateImportMultipleAbortDialogCancel
            } ).ConfigureAwait( false );

            // Declining keeps the page open and leaves the close result untouched.
            if ( confirmed == false )
                return;

            SetResult( false );

            _userDialogs.Toast( Strings.TemplateImportMultipleCancelled );
        }

        private async Task ImportTemplatesAsync()
        {
            IList<TemplateImportItem> selectedItems = SelectedItems();
            // All of the selected items are created concurrently before any dialog is shown.
            var savedTemplates      = await SaveMultipleTemplatesAsync( selectedItems ).ConfigureAwait( false );

            // Task.WhenAll returns one entry per task, so this sequence is empty only when the
            // selection produced no create calls.
            if ( savedTemplates.IsEmpty() )
            {
                await _userDialogs.AlertAsync( new AlertConfig
                {
                    Title   = Strings.TemplateImportMultipleFailedDialogTitle,
                    Message = Strings.TemplateImportMultipleFailedDialogMessage
                } ).ConfigureAwait( false );
            }

            // The result is set to true after the alert path as well as after a normal save.
            SetResult( true );
            // The count in the message comes from the selected items, not from the saved
            // templates; for example, two selected items format the message with 2.
            var text    = _languageBinder.GetText( "template_import_multiple_success_message",
                                                   selectedItems.Count );

            _userDialogs.Toast( text );
        }


        #endregion

        #region private methods
        internal IList<TemplateImportItem> SelectedItems()
        {
            // Rows are matched back to import items through their configuration, using that type's
            // Contains equality. For example, three items with two selected yield those two, in
            // their original order.
            var selectedConfigurations  = _selectedTemplates.Select( t => t.Model ).ToList();
            return _templateImportItems.Where( r => selectedConfigurations.Contains( r.Configuration ) ).ToList();
        }

        private void UpdateSelectedTemplates()
        {
            // Rebuilt from scratch on each call, so the snapshot follows the rows' current
            // IsSelected values.
            _selectedTemplates = ( from item in _templateItemViewModels
                                   where item.IsSelected
                                   select item ).ToList();

            RaisePropertyChanged( () => CanImportTemplates );
        }

        private async Task< IEnumerable < Template > > SaveMultipleTemplatesAsync( IEnumerable< TemplateImportItem > templateImportItems )
        {
            // The query is deferred, and the create calls start when Task.WhenAll enumerates it.
            // Each call passes the item's concept together with its configuration's menu values
            // and template name.
            var tasks = from configuration in templateImportItems
                        select _templateService.CreateTemplate( configuration.Concept, configuration.Configuration.MenuValues, configuration.Configuration.TemplateName );

            // Results keep the input order; if any creation faults, awaiting here throws and no
            // templates are returned.
            IEnumerable < Template > templates = await Task.WhenAll( tasks ).ConfigureAwait( false );
            return templates;
        }

        #endregion
    }
}
