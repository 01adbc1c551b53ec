/*
 * Exposes three cached commands that open the imprint, the license list and the supported-controls
 * page through the MvvmCross navigation service. Each command property creates its MvxAsyncCommand
 * on first read and returns that same instance afterwards. Executing a command runs the matching
 * private method, which awaits the navigation.
 */
namespace Torvitec.BlueControl.Core.Services
{
    using Torvitec.App.Core.ViewModels.ViewModelParameters;
    using Torvitec.App.Core.ViewModels;
    using Torvitec.BlueControl.Core.Localization;
    using Torvitec.BlueControl.Core.ViewModels;
    using Torvitec.Core;
    using MvvmCross.Commands;
    using MvvmCross.Navigation;
    using System.Threading.Tasks;

    public class LegalNavigationService : ILegalNavigationService
    {
        private readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// Each of these stays null until its property is first read; the ?? assignment then fills
        /// it, so every binding gets the same command instance.
        /// </summary>
        private IMvxAsyncCommand _showImprintCommand;
        private IMvxAsyncCommand _showLicenseInfoCommand;
        private IMvxAsyncCommand _showSupportedControlsCommand;

        public LegalNavigationService(IMvxNavigationService navigationService)
        {
            Guard.NotNull(navigationService, "navigationService");

            _navigationService = navigationService;
        }

        public IMvxAsyncCommand NavigateToImprintCommand
        {
            get
            {
                return _showImprintCommand ?? (_showImprintCommand = new MvxAsyncCommand(() => TriggerShowImprint()));
            }
        }

        public IMvxAsyncCommand NavigateToLicenseInfoCommand
        {
            get
            {
                return _showLicenseInfoCommand ?? (_showLicenseInfoCommand = new MvxAsyncCommand(() => TriggerShowLicenseInfo()));
            }
        }

        public IMvxAsyncCommand NavigateToSupportedControlsCommand
        {
            get
            {
                return _showSupportedControlsCommand ?? (_showSupportedControlsCommand = new MvxAsyncCommand(() => TriggerShowSupportedControls()));
            }
        }

        private async Task TriggerShowImprint()
        {
            // ConfigureAwait(false) lets the method finish without returning to the caller's
            // synchronization context.
            await _navigationService.Navigate<ImprintViewModel>().ConfigureAwait(false);
        }

        private async Task TriggerShowLicenseInfo()
        {
            // The license page opens with a parameter holding the core assembly and the localized
            // licenses title.
            PackageInfoListParameter parameter = new PackageInfoListParameter(CoreProject.Assembly, Strings.LicensesViewTitle);

            await _navigationService.Navigate<PackageInfoListViewModel, PackageInfoListParameter>(parameter).ConfigureAwait(false);
        }

        private async Task TriggerShowSupportedControls()
        {
            await _navigationService.Navigate<SupportedControlsViewModel>().ConfigureAwait(false);
        }
    }
}
