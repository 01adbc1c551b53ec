/*
 * Backs the key-sharing page. It collects an e-mail address or mobile number, typed into a
 * combined entry or picked from the system address book, and reports the user's choice through the
 * KeyShareResultParameter given to Prepare. Picking a contact first asks for read-contacts
 * permission, then opens the system chooser and navigates to a contact detail page, whose result
 * event replaces the combined entry. Cancel reports null, ShareKey reports a plain share, and
 * ShareWithTwoFactor reports a share carrying the chosen receiver. The result is raised through a
 * null-conditional call, so nothing is reported unless Prepare ran first.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ApiRequests;
using Torvitec.BleApp.Core.Models.ViewModelResults;
using Torvitec.BleApp.Core.Services;
using MvvmCross.Commands;
using System;
using Torvitec.App.Core.Navigation;
using MvvmCross.IoC;
using Torvitec.Core;
using Torvitec.App.Core.Services.Permissions;
using System.Diagnostics.CodeAnalysis;
using MvvmCross.Navigation;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class KeyShareViewModel : PageViewModel<KeyShareResultParameter>, IHasCancelCommand
    {
        readonly IMvxExtendedNavigationService _navigationService;
        readonly IMvxIoCProvider _iocProvider;
        readonly IUserDialogs _userDialogs;
        readonly IAddressBookService _addressBookService;
        readonly IPermissionsService _permissionsService;

        bool _canUseAddressBook;

        ICommand? _cancelCommand;
        ICommand? _chooseContactFromAddressBookCommand;
        IMvxAsyncCommand? _shareKeyCommand;
        IMvxAsyncCommand? _shareWithTwoFactorCommand;
        /// <summary>
        /// Set by Prepare. While it is null, the commands still close the page but report nothing.
        /// </summary>
        KeyShareResultParameter? _keyShareResultParameter;

        /// <summary>
        /// Held only while the contact detail page is open, so the handler can unsubscribe. It is
        /// cleared once a non-null result arrives.
        /// </summary>
        ContactChoiseResultParameter? _contactChoiseResultParameter;


        public System.Windows.Input.ICommand ChooseContactFromAddressBookCommand
        {
            get => _chooseContactFromAddressBookCommand ??= new MvxAsyncCommand(TriggerChooseContactFromAddressBook);
        }

        public ICommand CancelCommand
        {
            get => _cancelCommand ??= new MvxCommand(TriggerCancel);
        }

        public IMvxAsyncCommand ShareWithTwoFactor
        {
            get => _shareKeyCommand ??= new MvxAsyncCommand(DoShareWithTwoFactorAsync);
        }

        public IMvxAsyncCommand ShareKey
        {
            get => _shareWithTwoFactorCommand ??= new MvxAsyncCommand(DoShareKey);
        }

        public IEntry Contact => _contact;

        public bool CanUseAddressBook
        {
            get => _canUseAddressBook;
            private set => SetProperty(ref _canUseAddressBook, value);
        }

        /// <summary>
        /// Starts as an empty email/mobile pair. Choosing a contact replaces this object rather
        /// than filling it, so Contact returns a different instance afterwards.
        /// </summary>
        CombinedEntriesViewModel<Email, MobileNumber> _contact = new CombinedEntriesViewModel<Email, MobileNumber>();

        public KeyShareViewModel(IMvxExtendedNavigationService navigationService, IMvxIoCProvider iocProvider, IUserDialogs userDialogs, IPermissionsService permissionsService, IAddressBookService addressBookService)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(permissionsService, nameof(permissionsService));
            Guard.NotNull(addressBookService, nameof(addressBookService));

            this._navigationService = navigationService;
            this._iocProvider = iocProvider;
            this._userDialogs = userDialogs;
            this._permissionsService = permissionsService;
            this._addressBookService = addressBookService;

            Title = Strings.KeyActionShare;
        }

        public override void Prepare(KeyShareResultParameter parameter)
        {
            base.Prepare(parameter);
            Guard.NotNull(parameter, nameof(parameter));

            _keyShareResultParameter = parameter;
        }


        void TriggerCancel()
        {
            // Reporting null lets the listener tell a cancel from a share. Here the result is
            // raised before Close, while the share commands raise it after.
            _keyShareResultParameter?.RaiseResultEvent(null);
            _navigationService.Close(this);
        }

        public async Task CheckPermissionsAsync()
        {
            var hasPermissions = await this._permissionsService.EnsureHasPermissionsAsync(PermissionSetTelnoTra.ReadContacts).ConfigureAwait(false);
            // Assigned through the property so bindings see the change. The chooser command reads
            // the backing field right after this returns.
            CanUseAddressBook = hasPermissions;
        }

        async Task TriggerChooseContactFromAddressBook()
        {
            await CheckPermissionsAsync().ConfigureAwait(false);
            // Without read-contacts permission the command ends silently.
            if (_canUseAddressBook)
            {
                try
                {
                    _userDialogs.ShowLoading(Strings.CommonLoading);

                    var contact = await _addressBookService.ChooseContactWithSystemContactChooser().ConfigureAwait(false);

                    await Task.Delay(700).ConfigureAwait(false);

                    // The chooser gives null when nothing was picked. In that case no detail page
                    // opens and only the loading indicator is hidden.
                    if (contact != null)
                    {
                        _contactChoiseResultParameter = new ContactChoiseResultParameter();
                        _contactChoiseResultParameter.ContactParameter = new Models.ViewModelParameters.ContactParameter(contact);
                        // The handler is attached before navigating so that the detail page's
                        // result reaches this view model.
                        _contactChoiseResultParameter.ViewModelResultEvent += _contactChoiseResultParameter_ViewModelResultEvent;
                        await _navigationService.Navigate<ViewModels.Contacts.ContactDetailViewModel, ContactChoiseResultParameter>(_contactChoiseResultParameter).ConfigureAwait(false);

                    }
                    _userDialogs.HideLoading();
                }
                catch (Exception)
                {
                    // Any exception from the chooser or the navigation is swallowed, and the
                    // loading indicator is hidden on every path.
                    _userDialogs.HideLoading();
                }
                finally
                {
                    _userDialogs.HideLoading();
                }
            }
        }

        async void _contactChoiseResultParameter_ViewModelResultEvent(object sender, ContactChoiseResult result)
        {
            // Hides the indicator again in case it is still showing when the detail page reports
            // back.
            _userDialogs.HideLoading();
            if (result == null)
            {
                return;
            }
            // Because a new entry object replaces the old one, RaiseAllPropertiesChanged below is
            // what makes bindings re-read Contact and pick it up.
            _contact = new CombinedEntriesViewModel<Email, MobileNumber>(result.ChosenData);

            _contactChoiseResultParameter!.ViewModelResultEvent -= _contactChoiseResultParameter_ViewModelResultEvent;
            _contactChoiseResultParameter = null;

            await RaiseAllPropertiesChanged().ConfigureAwait(false);
        }


        async Task DoShareKey()
        {
            // Closing first and then waiting 100 ms means the listener gets the result only after
            // this page is dismissed. False with no configuration marks a share without
            // two-factor.
            await _navigationService.Close(this).ConfigureAwait(false);

            await Task.Delay(100).ConfigureAwait(false);
            _keyShareResultParameter?.RaiseResultEvent(new KeyShareResult(false, null));
        }

        async Task DoShareWithTwoFactorAsync()
        {
            // An invalid contact makes the command do nothing and leaves the page open.
            if (!Contact.IsValid())
            {
                return;
            }
            string receiverId;
            TwoFactorReceiverKind receiverKind;
            // The email entry wins. If both a valid address and a valid number are filled in, the
            // receiver is the address with kind Email. Only when the address is invalid is the
            // mobile number used, with kind Sms.
            if (_contact.FirstEntry!.IsValid())
            {
                receiverId = (string)_contact.FirstEntry.GetResult();
                receiverKind = TwoFactorReceiverKind.Email;

            }
            else
            {
                receiverId = (string)_contact.SecondEntry!.GetResult();
                receiverKind = TwoFactorReceiverKind.Sms;
            }

            var twoFactorConfiguration = new TwoFactorAuthenticationConfiguration(receiverKind, receiverId);

            var result = new KeyShareResult(true, twoFactorConfiguration);
            await _navigationService.Close(this).ConfigureAwait(false);
            await Task.Delay(100).ConfigureAwait(false);
            // Raised after the close and the delay, in the same order as DoShareKey.
            _keyShareResultParameter?.RaiseResultEvent(result);
        }
    }
}
