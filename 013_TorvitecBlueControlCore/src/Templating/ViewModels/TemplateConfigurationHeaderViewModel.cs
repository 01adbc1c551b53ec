/*
 * Holds the editable template name shown in the template configuration header. It checks that the
 * name is not empty, copies valid names into the bound TemplateConfiguration and raises
 * TemplateTitleChanged whenever the name changes. Assigning a configuration loads its name and
 * records it as the original, which NameHasChanged compares against.
 */
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using System;

namespace Torvitec.BlueControl.Core.Templating.ViewModels
{
    public class TemplateConfigurationHeaderViewModel : HeaderViewModel
    {
        private string _originalName;
        /// <summary>
        /// Starts empty, so IsTemplateNameInvalid is true until a name or configuration is
        /// assigned.
        /// </summary>
        private string _templateName = string.Empty;
        private TemplateConfiguration _templateConfiguration;
        private string _errorString;

        public event EventHandler<string> TemplateTitleChanged;

        public TemplateConfigurationHeaderViewModel(string textInputHint) : this(textInputHint, string.Empty)
        {
        }

        public TemplateConfigurationHeaderViewModel(string textInputHint, string caption) : base(textInputHint, caption)
        {
        }

        public string TemplateName
        {
            get => _templateName;
            set
            {
                // An unchanged value returns early, without validation or a title event.
                if (!SetProperty(ref _templateName, value))
                {
                    return;
                }

                var errorString = default(string);

                // A null or empty name is invalid and is not copied, so the configuration keeps
                // its last valid name.
                if (IsTemplateNameInvalid)
                {
                    errorString = Strings.TemplateConfigurationTemplateNameError;
                }
                else
                {
                    TemplateConfiguration.IfNotNull(it => it.TemplateName = value);
                }

                // A valid name sets the error to null, which clears any earlier error text.
                InvalidTemplateNameErrorString = errorString;
                RaisePropertyChanged(() => IsTemplateNameInvalid);
                RaiseTemplateTitleChanged();
            }
        }

        public TemplateConfiguration TemplateConfiguration
        {
            get => _templateConfiguration;
            set
            {
                if (!SetProperty(ref _templateConfiguration, value))
                {
                    return;
                }

                if (_templateConfiguration != null)
                {
                    TemplateName = _templateConfiguration.TemplateName;
                    // The original is recorded after the name is loaded. For example, a
                    // configuration named A with the user typing B gives NameHasChanged as true,
                    // and typing A again gives false.
                    _originalName = TemplateName;
                }
                else
                {
                    // Clearing the configuration empties the name, which makes it invalid, and
                    // leaves _originalName as it was.
                    TemplateName = string.Empty;
                }
            }
        }

        public bool IsTemplateNameInvalid => string.IsNullOrEmpty(_templateName);

        public string InvalidTemplateNameErrorString
        {
            get => _errorString;
            set => SetProperty(ref _errorString, value);
        }

        public bool NameHasChanged => _originalName != TemplateName;

        private void RaiseTemplateTitleChanged()
        {
            // Raised after validation, so the new name is reported whether or not it is valid.
            TemplateTitleChanged?.Invoke(this, TemplateName);
        }
    }
}
