/*
 * Shows one contact's phone numbers and emails as a list of cells and reports the user's choice
 * back through the navigation parameter. Prepare copies the name, photo, thumbnail and entries
 * from the parameter. Tapping a cell raises the result event with the contact and the chosen
 * string, and cancel raises it with null; both then close the page. Prepare must run before either
 * command, because both use the stored parameter.
 */
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ViewModelResults;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Torvitec.BleApp.Core.ViewModels.Contacts
{
    public class ContactDetailViewModel : PageViewModel<ContactChoiseResultParameter>
    {
        protected ContactDetail _contact;
        protected ObservableCollection<ContactDetailCellViewModel> _contactData;
        protected string _photo;
        protected byte[] _rawImage;

        private IMvxCommand<ContactDetailCellViewModel> _contactDataCellClickCommand;
        public IMvxCommand<ContactDetailCellViewModel> ContactDataCellClickCommand => _contactDataCellClickCommand ?? (_contactDataCellClickCommand = new MvxAsyncCommand<ContactDetailCellViewModel>(TriggerContactDataCellClick));
        private readonly IMvxExtendedNavigationService _navigationService;
        private ContactChoiseResultParameter _contactChoiseResultParameter;

        public ContactDetailViewModel(IMvxExtendedNavigationService mvxNavigationService)
        {
            Guard.NotNull(mvxNavigationService, nameof(mvxNavigationService));
            _navigationService = mvxNavigationService;
        }

        public override void Prepare(ContactChoiseResultParameter parameter)
        {
            base.Prepare(parameter);
            _contactChoiseResultParameter = parameter;
            // parameter.ContactParameter.Contact and its Numbers and Emails must be non-null,
            // since they are dereferenced and enumerated here.
            _contact = parameter.ContactParameter.Contact;
            _photo = parameter.ContactParameter.Contact.PhotoUri;
            // The fields are set directly, so no property-change events fire for them during
            // Prepare.
            _contactData = new ObservableCollection<ContactDetailCellViewModel>();
            _rawImage = parameter.ContactParameter.Contact.ThumbnailImageData;
            Title = _contact.Name;

            // Numbers are added before emails, each in their stored order; for example, two
            // numbers and one email give three cells with the numbers first.
            foreach (var number in _contact.Numbers)
            {
                ContactData.Add(new ContactDetailCellViewModel(number, ContactDataType.PHONE_NUMBER));
            }

            foreach (var email in _contact.Emails)
            {
                ContactData.Add(new ContactDetailCellViewModel(email, ContactDataType.E_MAIL));
            }
        }

        public ObservableCollection<ContactDetailCellViewModel> ContactData
        {
            get { return _contactData; }
            set { SetProperty(ref _contactData, value); }
        }

        public string Photo
        {
            get { return _photo; }
            set { SetProperty(ref _photo, value); }
        }

        public byte[] RawImage
        {
            get { return _rawImage; }
            set { SetProperty(ref _rawImage, value); }
        }

        private async Task TriggerContactDataCellClick(ContactDetailCellViewModel data)
        {
            // The result pairs the whole contact with the tapped entry's text, so the receiver
            // gets the number or email string without its ContactDataType.
            var result = new ContactChoiseResult(_contact, data.Data);

            _contactChoiseResultParameter.RaiseResultEvent(result);
            await _navigationService.Close(this).ConfigureAwait(false);
        }

        private ICommand _cancelCommand;

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new MvxCommand(TriggerCancel));

        private void TriggerCancel()
        {
            // A null result tells the listener that nothing was chosen.
            _contactChoiseResultParameter.RaiseResultEvent(null);
            _navigationService.Close(this);
        }
    }
}
