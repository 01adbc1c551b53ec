/*
 * Page showing the supported controls text, taken from an injected service and formatted by
 * SupportedControlsListFormatter.
 */
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Services;

namespace Torvitec.BlueControl.Core.ViewModels
{
    public class SupportedControlsViewModel
        : PageViewModel
    {
        private readonly ISupportedControlsService _supportedControlsService;

        public SupportedControlsViewModel( ISupportedControlsService supportedControlsService )
        {
            Title = Strings.SupportedControls;
            _supportedControlsService = supportedControlsService;
        }

        /// <summary>
        /// Computed on every read, with nothing cached.
        /// </summary>
        public string SupportedControlsText => _supportedControlsService.SupportedControlsText<SupportedControlsListFormatter>();
    }
}
