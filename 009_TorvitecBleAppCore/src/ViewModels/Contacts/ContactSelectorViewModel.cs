/*
 * Page that lets the user pick an address-book contact and returns the pick as its navigation
 * result. When the view appears it queries the ReadContacts permission and stores the answer in
 * CanUseAddressBook, whose setter also sets or clears the no-access error. Contacts are loaded
 * once through the address book service under a loading dialog, sorted by name, and filtered on
 * each read by SearchQuery. Tapping a cell opens ContactDetailViewModel, and a non-null choice
 * from that page closes this one with it.
 */
using Torvitec.App.Core.Services.Permissions;
using Acr.UserDialogs;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Models.ViewModelResults;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.ViewModels.Contacts
{
    public class ContactSelectorViewModel : PageViewModel<bool, ContactChoiseResult>
    {
        private readonly IPermissionsService _permissionsService;
        private readonly IAddressBookService _addressBookService;
        private readonly IMvxNavigationService _navigationService;


        private readonly IUserDialogs _userDialogs;
        private bool _canUseAddressBook;
        private string _errorMessage;
        private IList<ContactSelectorCellViewModel> _contacts;

        /// <summary>
        /// Blocks a second load in DoLoadContactsFromAddressBookAsync. It is set before the await,
        /// so a call made during a load is skipped, and it is reset only when loading fails.
        /// </summary>
        private bool havecontacts = false;

        private IDisposable _canUseAddressBookPropertyChangedSubscription;

        private IMvxCommand<ContactSelectorCellViewModel> _contactCellClickCommand;

        /// <summary>
        /// Created on first read and cached, so bindings get the same command instance every time.
        /// </summary>
        public IMvxCommand<ContactSelectorCellViewModel> ContactCellClickCommand => 
            _contactCellClickCommand ?? (_contactCellClickCommand = 
            new MvxAsyncCommand<ContactSelectorCellViewModel>(TriggerContactCellClick));


        private string _searchQuery = string.Empty;

        public bool HasError
            => ErrorMessage != null;

        public bool CanUseAddressBook
        {
            get => _canUseAddressBook;
            private set
            {
                SetProperty(ref _canUseAddressBook, value);

                // Runs on every write, even when the value is unchanged, so Contacts and HasError
                // are re-read as well.
                RaiseAllPropertiesChanged();

                // A denied permission shows the no-access message. A later grant clears only that
                // message, so a load error set by OnContactsLoadError stays visible.
                if (!value)
                {
                    ErrorMessage = Strings.ContactsAddressbookNoaccess;
                }
                else if (ErrorMessage == Strings.ContactsAddressbookNoaccess)
                {
                    ErrorMessage = null;
                }
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                // HasError is derived from ErrorMessage, so it is announced only when the message
                // actually changed.
                if (SetProperty(ref _errorMessage, value))
                {
                    RaisePropertyChanged(() => HasError);
                }
            }
        }

        public ContactSelectorViewModel(
            IAddressBookService addressBookService,
            IPermissionsService permissionsService,
            IMvxNavigationService mvxNavigationService,
            IUserDialogs userDialogs)
        {
            Guard.NotNull(addressBookService, nameof(addressBookService));
            Guard.NotNull(permissionsService, nameof(permissionsService));
            Guard.NotNull(mvxNavigationService, nameof(mvxNavigationService));
            Guard.NotNull(userDialogs, nameof(userDialogs));

            _permissionsService = permissionsService;
            _addressBookService = addressBookService;
            _navigationService = mvxNavigationService;

            _userDialogs = userDialogs;

            Title = Strings.ContactsTitle;
        }

        private async void OnCanUseAddressBookPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            await CheckPermissionsAsync().ConfigureAwait(false);

            if (_canUseAddressBook)
            {
                await DoLoadContactsFromAddressBookAsync().ConfigureAwait(false);
                _canUseAddressBookPropertyChangedSubscription.Dispose();
            }
        }

        private async Task TriggerContactCellClick(ContactSelectorCellViewModel item)
        {
            var parameter = new ContactParameter(item.Contact);

            // The detail page hands its choice (null on cancel) back through the result parameter's event.
            var choice = new TaskCompletionSource<ContactChoiseResult>();
            var resultParameter = new ContactChoiseResultParameter(parameter);
            // TrySetResult ignores any later event, so only the first choice counts.
            resultParameter.ViewModelResultEvent += (_, chosen) => choice.TrySetResult(chosen);
            await _navigationService.Navigate<ContactDetailViewModel, ContactChoiseResultParameter>(resultParameter).ConfigureAwait(false);
            ContactChoiseResult result = await choice.Task.ConfigureAwait(false);
            // Only a non-null choice closes this page; otherwise the list stays open for another
            // pick.
            if (result != null)
            {
                //Before closing the bottomsheet dialog, we need to dispaly a loading message
                _userDialogs.ShowLoading(Strings.CommonLoading);

                await Task.Delay(50); //wait for 50 milliseconds to make sure the dialog is shown and covers the background

                // Closes this page with the chosen contact as its result. The loading dialog shown
                // above is hidden again in ViewDisappeared or ViewDestroy.
                await _navigationService.Close(this, result).ConfigureAwait(false);


            }
        }

        /// <summary>
        /// Hides any loading dialog left by a contact choice or a load, so it does not outlive the
        /// page.
        /// </summary>
        public override void ViewDisappeared()
        {
            _userDialogs.HideLoading();
            base.ViewDisappeared();
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            _userDialogs.HideLoading();
            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Calls EnsureHasPermissionsAsync for ReadContacts and awaits it, then stores the answer
        /// in CanUseAddressBook, which updates the error message.
        /// </summary>
        public async Task CheckPermissionsAsync()
        {
            var hasPermission = await _permissionsService.EnsureHasPermissionsAsync(PermissionSetTelnoTra.ReadContacts).ConfigureAwait(false);
            CanUseAddressBook = hasPermission;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // The check is not awaited. The continuation sets CanUseAddressBook only if the task
            // ran to completion, and the same task is also handed to InterceptFailures.
            var permissionGrantedTask = _permissionsService.IsPermissionGranted(PermissionSetTelnoTra.ReadContacts);
            permissionGrantedTask.ContinueWith(
                task =>
            {
                CanUseAddressBook = task.Result;
            },
            TaskContinuationOptions.OnlyOnRanToCompletion);

            permissionGrantedTask.InterceptFailures();
        }

        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                // Contacts is computed from SearchQuery, so it is announced again on every
                // assignment, even when the text is unchanged.
                SetProperty(ref _searchQuery, value);
                RaisePropertyChanged(() => Contacts);
            }
        }

        /// <summary>
        /// Builds a new filtered list on each read, and an unloaded list yields an empty one. A
        /// name matches when it contains the query, ignoring case, so an empty query matches every
        /// contact. Example: the query "AN" matches "Anna" and "Dan".
        /// </summary>
        public IList<ContactSelectorCellViewModel> Contacts => (_contacts ?? new List<ContactSelectorCellViewModel>()).Where(c => c.Name.ToLower(CultureInfo.InvariantCulture).Contains(SearchQuery.ToLower(CultureInfo.InvariantCulture))).ToList();


        public async Task DoLoadContactsFromAddressBookAsync()
        {
            // Runs only with permission and when no load is running or has succeeded.
            if (CanUseAddressBook && !havecontacts)
            {
                try
                {
                    havecontacts = true;
                    _userDialogs.Loading(Strings.CommonLoading).Show();
                    // ConfigureAwait(false) lets OnContactsLoaded run off the calling thread.
                    var contacts = await _addressBookService.GetListOfContactsFromAddressBook().ConfigureAwait(false);
                    OnContactsLoaded(contacts);
                }
                catch (Exception e)
                {
                    // On failure the list is cleared and the error shown, then the flag is reset
                    // so a later call can retry, and the dialog is hidden.
                    OnContactsLoadError(e);
                    havecontacts = false;
                    _userDialogs.Loading().Hide();

                }
            }
        }

        private void OnContactsLoaded(IEnumerable<Models.ContactDetail> contacts)
        {
            // Only the first successful load builds the list, and later results are ignored.
            if (_contacts == null)
            {
                // Sorted once by Name, so Contacts keeps this order when it filters.
                _contacts = contacts
                    .Select(c => new ContactSelectorCellViewModel(c))
                    .OrderBy(c => c.Name)
                    .ToList();
                havecontacts = true;
                this.RaiseAllPropertiesChanged();

                _userDialogs.Loading().Hide();
            }
        }

        private void OnContactsLoadError(Exception exception)
        {
            // Empties an earlier list rather than setting it to null, then sets the message that
            // HasError reports.
            _contacts?.Clear();
            ErrorMessage = Strings.PurchaseErrorDevelopererror;
        }
    }
}
