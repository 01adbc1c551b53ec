/*
 * Drives the configuration page for a template, reusing the shared template flow of the base class
 * and changing only the save button and what happens after create or discard. The save button's
 * visibility is computed on each read from three things: pending menus with a user-initiated
 * origin, a changed name in the header, and whether the template is newly created. Because that
 * value is never stored, the page re-raises it whenever the context reports changed dependent
 * menus or the header reports a new title. These handlers are attached once the context exists and
 * detached on dispose. Creating and discarding both end by navigating back to the template
 * selection page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Stateful;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Acr.UserDialogs;

namespace Torvitec.BlueControl.Core.Templating.ViewModels
{
    public class TemplateConfigurationViewModel: TemplateBaseViewModel
    {
        #region ctor

        public TemplateConfigurationViewModel( IMvxNavigationService navigationService,
                                               IMvxLogProvider logProvider,
                                               IUserDialogs userDialogs,
                                               IMvxIoCProvider ioCProvider,
                                               ITemplateService templateService,
                                               ITemplateExportService templateExportService,
                                               IMenuConceptIndex menuConceptIndex )
        : base( navigationService,
                logProvider,
                userDialogs,
                ioCProvider,
                templateService,
                templateExportService,
                menuConceptIndex )
        {
            // Title and header are created here so the header already exists when
            // OnContextInitialized subscribes to its title event.
            Title = Strings.TemplateConfigurationTitle;
            HeaderViewModel = new TemplateConfigurationHeaderViewModel( Strings.TemplateConfigurationHeaderTitle );
        }

        #endregion


        #region public properties

        public override string ButtonText => Strings.TemplateSave;

        /// <summary>
        /// Computed afresh on each read; bound views only see a new value when one of the two
        /// handlers below raises the change.
        /// </summary>
        public override bool ButtonVisibility => CanSave;

        #endregion


        #region protected methods

        /// <summary>
        /// After the base class has created the template, the page leaves instead of staying open.
        /// </summary>
        protected override async Task OnTemplateCreated()
        {
            await PopToTemplateSelectionViewModel().ConfigureAwait( false );
        }

        protected override async Task OnDiscardChanges()
        {
            // The prompt only appears when user work would be lost; with no such changes,
            // discarding goes ahead without asking.
            if ( HasUserInitiatedChanges )
            {
                var confirmCancel = await UserDialogs.ConfirmAsync( message: Strings.TemplateConfigurationCancelMessage,
                                                                    title:   Strings.TemplateConfigurationCancelTitle,
                                                                    okText:  Strings.CommonYes,
                                                                    cancelText:   Strings.CommonNo ).ConfigureAwait( false );

                // Answering no keeps the page open with its pending state as it was.
                if ( confirmCancel == false )
                    return;
            }

            // The base discard runs before navigating away, so leaving happens only after it has
            // completed.
            await base.OnDiscardChanges().ConfigureAwait( false );
            await PopToTemplateSelectionViewModel().ConfigureAwait( false );
        }

        protected override void OnContextInitialized( TemplateCreationContext context )
        {
            base.OnContextInitialized( context );

            // Context is only usable after base.OnContextInitialized, which is why the
            // subscriptions are made here rather than in the constructor; Dispose removes both.
            Context.DependentMenusChanged                       += OnDependentMenusChanged;
            HeaderViewModel.TemplateTitleChanged                += OnTemplateTitleChanged;
        }

        protected override void Dispose( bool disposing )
        {
            // Detaches the handlers added in OnContextInitialized so the context and header no
            // longer hold references to this page or call into it.
            HeaderViewModel.TemplateTitleChanged                -= OnTemplateTitleChanged;

            Context.DependentMenusChanged                       -= OnDependentMenusChanged;

            base.Dispose( disposing );
        }

        #endregion


        #region private properties

        /// <summary>
        /// Only menus whose origin is UserInitiated count; for example, a single pending menu with
        /// another origin and an unchanged name gives false.
        /// </summary>
        private bool HasUserInitiatedChanges => Context.Lifecycle.PendingMenus.Any( i => i.Origin == ValueOrigin.UserInitiated ) ||
                                                HeaderViewModel.NameHasChanged;

        /// <summary>
        /// For example, a new template with no edits and a valid name can be saved, while an
        /// existing template with user edits but an invalid name cannot.
        /// </summary>
        private bool CanSave => ( HasUserInitiatedChanges || IsNewlyCreatedTemplate ) && HeaderViewModel.IsTemplateNameInvalid == false;

        #endregion


        #region private methods

        private Task PopToTemplateSelectionViewModel()
        {
            // Shared exit path for both create and discard, returning to the template selection
            // page.
            return NavigationService.PopTo( typeof( TemplateSelectionViewModel ), this, true );
        }

        private void OnDependentMenusChanged( object sender, MenuValuesChangedEventArgs e )
        {
            // Da sich das Speichern jetzt aus dem Änderungszustand der Vorhandenen
            // Menüs und der Änderung am Titel ableiten lässt, muss der Speichern Button
            // nun auch hier bei Änderungen neu geprüft werden.
            RaisePropertyChanged( () => ButtonVisibility );
        }

        protected override void OnTemplateTitleChanged( object sender, string e )
        {
            // Da sich das Speichern jetzt aus dem Änderungszustand der Vorhandenen
            // Menüs und der Änderung am Titel ableiten lässt, muss der Speichern Button
            // nun auch hier bei Änderungen neu geprüft werden.
            RaisePropertyChanged( () => ButtonVisibility );
        }

        #endregion
    }
}
