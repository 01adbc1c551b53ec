/*
 * Prompts the user to name and save the current menu values as a template, pre-filling a default
 * name. After OK, a name already in use leads to an overwrite flow, an empty name leads to an
 * alert, and any other name creates a new template. The overwrite and alert paths call
 * ShowSaveDialog again, so the flow loops until the user confirms a save or cancels the name
 * prompt. The name-in-use check runs before the empty-name check, so an empty name is first passed
 * to the template service.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.App.Core.Commands;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.App.Core.Calendar;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Templating
{
    public class SaveAsTemplateCommand : AsyncCommand<IMenuValuesSnapshot>
    {
        private readonly IUserDialogs _userDialogs;
        private readonly ITemplateService _templateService;
        private readonly MenuConcept _menuConcept;

        public SaveAsTemplateCommand(IUserDialogs userDialogs, ITemplateService templateService, MenuConcept menuConcept)
        {
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(templateService, nameof(templateService));
            Guard.NotNull(menuConcept, nameof(menuConcept));

            _userDialogs = userDialogs;
            _templateService = templateService;
            _menuConcept = menuConcept;
        }

        /// <summary>
        /// Public awaitable entry that forwards an untyped parameter to the base class's
        /// ExecuteAsyncImpl.
        /// </summary>
        public Task ExecuteAsync(object parameter = null)
        {
            return ExecuteAsyncImpl(parameter);
        }

        /// <summary>
        /// Always available; a null snapshot is rejected only when executing, by the guard in
        /// ExecuteAsyncCore.
        /// </summary>
        protected override bool CanExecuteImpl(object parameter)
        {
            return true;
        }

        protected override async Task ExecuteAsyncCore(IMenuValuesSnapshot parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));

            await ShowSaveDialog(parameter).ConfigureAwait(false);
        }

        /// <summary>
        /// The name argument carries the user's last entry back into the prompt after an overwrite
        /// decline or an engine mismatch; when it is null or empty, a fresh default based on the
        /// current time is used.
        /// </summary>
        private async Task ShowSaveDialog(IMenuValuesSnapshot values, string name = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = DefaultName.ForMenuConcept(_menuConcept, DateTimeReference.Now);
            }

            PromptConfig promptConfig = new PromptConfig
            {
                Placeholder = Strings.TemplateConfigurationHeaderTitle,
                Message = Strings.TemplateSaveMessage,
                CancelText = Strings.CommonCancel,
                Title = Strings.TemplateSave,
                OkText = Strings.CommonSave,
                Text = name
            };

            PromptResult result = await _userDialogs.PromptAsync(promptConfig).ConfigureAwait(false);
            // Cancel ends the whole flow without saving anything.
            if (!result.Ok)
            {
                return;
            }

            name = result.Text;
            if (await _templateService.IsTemplateNameAlreadyUsed(name).ConfigureAwait(false))
            {
                await ShowOverwriteDialog(values, name).ConfigureAwait(false);
            }
            else if (string.IsNullOrEmpty(name))
            {
                await _userDialogs.AlertAsync(Strings.TemplateSaveEmptyNameMessage).ConfigureAwait(false);
                // Re-prompts without a name, so the text field shows a newly generated default
                // instead of the empty entry.
                await ShowSaveDialog(values).ConfigureAwait(false);
            }
            else
            {
                Template template = await _templateService.CreateTemplate(_menuConcept, values).ConfigureAwait(false);
                ApplyNameAndSave(template, name);
            }
        }

        private async Task ShowOverwriteDialog(IMenuValuesSnapshot values, string name)
        {
            Template template = await _templateService.LoadTemplateWithName(name).ConfigureAwait(false);

            if (template.Engine != _menuConcept.Engine)
            {
                await ShowIncompatibleMenuConceptDialog(values, name).ConfigureAwait(false);
                return;
            }

            string message = Strings.LanguageBinder.GetText("template_save_existing_name_message", name);

            if (await _userDialogs.ConfirmAsync(message, null, okText: Strings.CommonYes, cancelText: Strings.CommonCancel).ConfigureAwait(false))
            {
                // Only the menu values are replaced; the existing template keeps its Id, engine
                // and control.
                template.Update(values);
                ApplyNameAndSave(template, name, true);
            }
            else
            {
                // Declining returns to the name prompt with the conflicting name pre-filled so the
                // user can change it.
                await ShowSaveDialog(values, name).ConfigureAwait(false);
            }
        }

        private async Task ShowIncompatibleMenuConceptDialog(IMenuValuesSnapshot values, string name)
        {
            string message = Strings.LanguageBinder.GetText("template_save_existing_incompatible_message", name);

            await _userDialogs.AlertAsync(message).ConfigureAwait(false);
            await ShowSaveDialog(values, name).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the name on the configuration, shows a create or overwrite success toast, then
        /// calls Save; the toast comes before the save is issued.
        /// </summary>
        private void ApplyNameAndSave(Template template, string name, bool overwritten = false)
        {
            template.Name = name;
            string messageKey = overwritten ? "template_save_success_overwrite" : "template_save_success_create";
            string messageText = Strings.LanguageBinder.GetText(messageKey, name);
            _userDialogs.Toast(messageText);

            template.Save();
        }
    }
}
