/*
 * Backs the legal menu page. Each command is created on first access and then reused, and each one
 * navigates to a single legal page. AppVersion passes on the running version from the device info
 * service for display.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.ViewModels.ViewModelParameters;
using Torvitec.BleApp.Core.ViewModels.LegalNotice;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// The legal menu: imprint, licenses, privacy notice, privacy agreement and terms of use.
    /// </summary>
    public class LegalInfoViewModel : PageViewModel
    {
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IEssentialsDeviceInfoService _deviceInfoService;

        private IMvxAsyncCommand _navigateToImprintCommand;
        private IMvxAsyncCommand _navigateToLicenseInfoCommand;
        private IMvxAsyncCommand _navigateToPrivacyAgreementCommand;
        private IMvxAsyncCommand _navigateToPrivacyCommand;
        private IMvxAsyncCommand _navigateToTermsOfUseCommand;

        public LegalInfoViewModel(IMvxExtendedNavigationService navigationService, IEssentialsDeviceInfoService deviceInfoService)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(deviceInfoService, nameof(deviceInfoService));

            _navigationService = navigationService;
            _deviceInfoService = deviceInfoService;

            Title = Strings.ViewLegal;
        }

        /// <summary>
        /// Read from the service on each access; no change notification is raised for it.
        /// </summary>
        public string AppVersion => _deviceInfoService.AppVersionString;

        /// <summary>
        /// ??= builds the command on first read and returns the same instance on later reads.
        /// </summary>
        public IMvxAsyncCommand NavigateToImprintCommand =>
            _navigateToImprintCommand ??= new MvxAsyncCommand(() => _navigationService.Navigate<ImprintViewModel>());

        /// <summary>
        /// The only page given a parameter: the license list receives the core project assembly and
        /// the licenses view title.
        /// </summary>
        public IMvxAsyncCommand NavigateToLicenseInfoCommand =>
            _navigateToLicenseInfoCommand ??= new MvxAsyncCommand(() => _navigationService.Navigate<PackageInfoListViewModel, PackageInfoListParameter>(
                new PackageInfoListParameter(CoreProject.Assembly, Strings.ViewLicenses)));

        /// <summary>
        /// Opens the privacy agreement approval screen, which is separate from the privacy notice
        /// page below.
        /// </summary>
        public IMvxAsyncCommand NavigateToPrivacyAgreementCommand =>
            _navigateToPrivacyAgreementCommand ??= new MvxAsyncCommand(() => _navigationService.Navigate<PrivacyPolicyApprovalViewModel>());

        public IMvxAsyncCommand NavigateToPrivacyCommand =>
            _navigateToPrivacyCommand ??= new MvxAsyncCommand(() => _navigationService.Navigate<PrivacyViewModel>());

        public IMvxAsyncCommand NavigateToTermsOfUseCommand =>
            _navigateToTermsOfUseCommand ??= new MvxAsyncCommand(() => _navigationService.Navigate<TermsOfUseViewModel>());
    }
}
