/*
 * Import page for a single template that reuses the shared template flow of the base class. It
 * supplies its own title, header and button text. After creating or discarding it stays on the
 * page and reports the outcome with a toast rather than navigating away. Unlike the configuration
 * page, discarding always asks for confirmation, whatever has changed.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Core.Templating.ViewModels
{
    public class TemplateImportViewModel : TemplateBaseViewModel
    {
        #region ctor

        public TemplateImportViewModel( IMvxNavigationService navigationService,
                                        IMvxLogProvider        logProvider,
                                        IUserDialogs           userDialogs,
                                        IMvxIoCProvider        ioCProvider,
                                        ITemplateService       templateService,
                                        ITemplateExportService templateExportService,
                                        IMenuConceptIndex      menuConceptIndex )
        : base( navigationService,
                logProvider,
                userDialogs,
                ioCProvider,
                templateService,
                templateExportService,
                menuConceptIndex )
        {
            Title         = Strings.TemplateImport;

            string subtitle = "?";

            // Strings.TemplateConfigurationHeaderText is used as a composite format string, and
            // its {0} receives the subtitle.
            string defaultText = string.Format(Strings.TemplateConfigurationHeaderText, subtitle);

            HeaderViewModel = new TemplateConfigurationHeaderViewModel
            (
                textInputHint: Strings.TemplateConfigurationHeaderTitle,
                caption: defaultText
            );
        }

        #endregion


        #region public properties

        /// <summary>
        /// Only the button text is replaced here; whether the button is visible stays with the base
        /// class.
        /// </summary>
        public override string ButtonText => Strings.TemplateImport;

        #endregion


        #region protected methods

        protected override Task OnTemplateCreated()
        {
            // The saved template's name is formatted into the localized "template_import_saved"
            // text.
            UserDialogs.Toast( Strings.LanguageBinder.GetText( "template_import_saved",
                                                               Context.Template.Name));
            return Task.CompletedTask;
        }

        protected override async Task OnDiscardChanges()
        {
            // The confirmation is asked unconditionally, even when nothing has been changed.
            var confirmCancel = await UserDialogs.ConfirmAsync( message:    Strings.TemplateConfigurationCancelMessage,
                                                                title:      Strings.TemplateImportCancelTitle,
                                                                okText:     Strings.CommonYes,
                                                                cancelText: Strings.CommonNo ).ConfigureAwait( false );

            if ( confirmCancel == false )
                return;

            // Runs only after the user confirms, and is followed by the cancellation toast.
            await base.OnDiscardChanges().ConfigureAwait( false );

            UserDialogs.Toast( Strings.TemplateImportCancelled );
        }

        #endregion
    }
}
