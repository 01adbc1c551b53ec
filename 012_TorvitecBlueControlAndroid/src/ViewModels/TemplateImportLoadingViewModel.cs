/*
 * Imports a template from a stream on a loading page and then closes that page. Callers run the
 * ImportTemplate command with the stream. The command awaits the import service, logs the returned
 * status at debug level, waits half a second and then asks the navigation service to close this
 * view model.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Torvitec.App.Core.Extensions.Platform;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.Templating;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Android.ViewModels
{
    public class TemplateImportLoadingViewModel : 
        App.Core.ViewModels.PageViewModel
    {
        private readonly ITemplateImportService _templateImportService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IMvxLog _logger;

        private IMvxAsyncCommand<Stream> _importTemplate;

        public TemplateImportLoadingViewModel(
            ITemplateImportService templateImportService, 
            IMvxNavigationService navigationService)
        {
            _templateImportService = templateImportService;
            _navigationService = navigationService;
            _logger = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor(this);
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public IMvxAsyncCommand<Stream> ImportTemplate =>
                _importTemplate ?? (_importTemplate = new MvxAsyncCommand<Stream>(ImportTemplateAsync));

        private async Task ImportTemplateAsync(
            Stream input)
        {
            // The status is only logged, and the page closes whatever it is, but an exception from
            // the import skips the close.
            var status = await _templateImportService.ImportTemplateAsync(input).ConfigureAwait(false);
            _logger.Debug($"Finished Template Import with status: {status}");
            await Task.Delay(500).ConfigureAwait(false);
            await _navigationService.Close(this).ConfigureAwait(false);
        }
    }
}
