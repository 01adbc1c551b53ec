/*
 * Builds the ordered page lists for onboarding and help screens, each page an
 * OnboardingItemViewModel with a localized title, localized content and an image name string.
 * Every method constructs a fresh list on a thread-pool task through Task.Run, so callers receive
 * independent lists they may change freely. The list order is the page order: three account pages,
 * four key-type pages, seven pages for the SilentDrive reset and nine for the SupraMatic reset. No
 * state is kept between calls, and the methods can be called in any order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BleApp.Core.Services.HelpDesk
{
    public class UserHelpService : IUserHelpService
    {
        public UserHelpService()
        {
        }

        /// <summary>
        /// Returns the Task.Run task directly rather than awaiting it, so the caller awaits the
        /// thread-pool work itself; the result holds the backup, keychain and smartphone pages in
        /// that order.
        /// </summary>
        public Task<List<OnboardingItemViewModel>> CreateAccountHelpInformationAsync()
        {
            return Task.Run(() =>
            {
                var helpItems = new List<OnboardingItemViewModel>();
                // The helpItem variable is reassigned for each page, but every Add stores the
                // current instance before the reference is replaced, so the list holds distinct
                // objects.
                var helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.OnboardingHelpdeskAccountInformationBackupTitle,
                    Content = Strings.OnboardingHelpdeskAccountInformationBackupContent,
                    ImageUrl = "im_backup_devices"
                };
                helpItems.Add(helpItem);
                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.OnboardingHelpdeskAccountInformationKeychainTitle,
                    Content = Strings.OnboardingHelpdeskAccountInformationKeychainContent,
                    ImageUrl = "im_backup_schluessel"
                };
                helpItems.Add(helpItem);
                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.OnboardingHelpdeskAccountInformationSmartphoneTitle,
                    Content = Strings.OnboardingHelpdeskAccountInformationSmartphoneContent,
                    ImageUrl = "im_smartphone_changeover"
                };
                helpItems.Add(helpItem);
                return helpItems;
            });
        }

        /// <summary>
        /// Yields four pages: an introduction to keys followed by one page each for the ROOTKEY,
        /// USERKEY and ONETIMEKEY types, whose type name strings serve as titles.
        /// </summary>
        public Task<List<OnboardingItemViewModel>> CreateKeyTypeInformationAsync()
        {
            return Task.Run(() =>
            {
                var helpItems = new List<OnboardingItemViewModel>();
                // The general introduction comes first because list order is page order; the
                // per-type pages follow it.
                var helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.OnboardingKeyExplanationTitle,
                    Content = Strings.OnboardingKeyExplanation,
                    ImageUrl = "im_schluessel_einleitung"
                };
                helpItems.Add(helpItem);
                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.KeytypeROOTKEY,
                    Content = Strings.OnboardingKeyAdminExplanation,
                    ImageUrl = "im_schluessel_admin"
                };
                helpItems.Add(helpItem);
                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.KeytypeUSERKEY,
                    Content = Strings.OnboardingKeyUserExplanation,
                    ImageUrl = "im_schluessel_user"
                };
                helpItems.Add(helpItem);
                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.KeytypeONETIMEKEY,
                    Content = Strings.OnboardingKeyOtkExplanation,
                    ImageUrl = "im_schluessel_otk"
                };
                helpItems.Add(helpItem);
                return helpItems;
            });
        }

        /// <summary>
        /// Builds the SilentDrive reset steps, mostly reusing SupraMatic strings and images, and
        /// awaits with ConfigureAwait(false) so the list is returned without resuming on the
        /// caller's synchronization context.
        /// </summary>
        public async Task<List<OnboardingItemViewModel>> CreateSilentDriveBleResetInformationAsync()
        {
            var helpItemsTask = Task.Run(() =>
            {
                var helpItems = new List<OnboardingItemViewModel>();
                var helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep01Title,
                    Content = Strings.ResetBleSupramaticStep01Description,
                    ImageUrl = "im_01_reset_ble"
                };
                helpItems.Add(helpItem);
                
                // From the second step on, the content comes from SilentDrive description keys for
                // steps 02 and 03, while the titles stay on the SupraMatic keys.
                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep02Title,
                    Content = Strings.ResetBleSilentdriveStep02Description,
                    ImageUrl = "im_02_reset_ble"
                };
                helpItems.Add(helpItem);

                // The third and fourth steps use image names with an _sd suffix; every other image
                // here is shared with the SupraMatic list.
                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep03Title,
                    Content = Strings.ResetBleSilentdriveStep03Description,
                    ImageUrl = "im_03_reset_ble_sd"
                };
                helpItems.Add(helpItem);

                // Title keys keep running in sequence (04, 05, 06) while the content keys jump to
                // the SupraMatic descriptions 06, 07 and 08, which is how this list ends up with
                // seven pages against nine in the SupraMatic list.
                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep04Title,
                    Content = Strings.ResetBleSupramaticStep06Description,
                    ImageUrl = "im_06_reset_ble_sd"
                };
                helpItems.Add(helpItem);

                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep05Title,
                    Content = Strings.ResetBleSupramaticStep07Description,
                    ImageUrl = "im_07_reset_ble"
                };
                helpItems.Add(helpItem);

                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep06Title,
                    Content = Strings.ResetBleSupramaticStep08Description,
                    ImageUrl = "im_08_reset_ble"
                };
                helpItems.Add(helpItem);

                // The last page uses the step 09 title, content and image, the same as the final
                // SupraMatic page.
                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep09Title,
                    Content = Strings.ResetBleSupramaticStep09Description,
                    ImageUrl = "im_09_reset_ble"
                };
                helpItems.Add(helpItem);

                return helpItems;
            }); 
            // If the list-building lambda throws, the exception surfaces here when the task is
            // awaited.
            return await helpItemsTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Builds nine reset pages in which step N uses title, description and image number N, from
        /// 01 to 09, awaited the same way as the SilentDrive list.
        /// </summary>
        public async Task<List<OnboardingItemViewModel>> CreateSupraMaticBleResetInformationAsync()
        {
            var helpItemsTask = Task.Run(() =>
            {
                var helpItems = new List<OnboardingItemViewModel>();
                // Steps 01 and 09 use the same strings and images as the SilentDrive list, so
                // changing those keys affects both lists.
                var helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep01Title,
                    Content = Strings.ResetBleSupramaticStep01Description,
                    ImageUrl = "im_01_reset_ble"
                };
                helpItems.Add(helpItem);
                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep02Title,
                    Content = Strings.ResetBleSupramaticStep02Description,
                    ImageUrl = "im_02_reset_ble"
                };
                helpItems.Add(helpItem);

                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep03Title,
                    Content = Strings.ResetBleSupramaticStep03Description,
                    ImageUrl = "im_03_reset_ble"
                };
                helpItems.Add(helpItem);

                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep04Title,
                    Content = Strings.ResetBleSupramaticStep04Description,
                    ImageUrl = "im_04_reset_ble"
                };
                helpItems.Add(helpItem);

                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep05Title,
                    Content = Strings.ResetBleSupramaticStep05Description,
                    ImageUrl = "im_05_reset_ble"
                };
                helpItems.Add(helpItem);

                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep06Title,
                    Content = Strings.ResetBleSupramaticStep06Description,
                    ImageUrl = "im_06_reset_ble"
                };
                helpItems.Add(helpItem);

                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep07Title,
                    Content = Strings.ResetBleSupramaticStep07Description,
                    ImageUrl = "im_07_reset_ble"
                };
                helpItems.Add(helpItem);

                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep08Title,
                    Content = Strings.ResetBleSupramaticStep08Description,
                    ImageUrl = "im_08_reset_ble"
                };
                helpItems.Add(helpItem);

                helpItem = new OnboardingItemViewModel
                {
                    Title = Strings.ResetBleSupramaticStep09Title,
                    Content = Strings.ResetBleSupramaticStep09Description,
                    ImageUrl = "im_09_reset_ble"
                };
                helpItems.Add(helpItem);

                return helpItems;
            });
            return await helpItemsTask.ConfigureAwait(false);
        }
    }
}
