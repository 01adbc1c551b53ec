/*
 * Wraps one ContactDetail as a list cell, exposing its name, photo URI and image bytes as
 * read-through properties. ContactSelectorViewModel builds one per loaded contact, sorts the cells
 * by Name and filters on it; RaiseAllPropertiesChanged announces every property once the contact
 * is stored.
 */
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models;
using MvvmCross.Commands;

namespace Torvitec.BleApp.Core.ViewModels.Contacts
{
    public class ContactSelectorCellViewModel : BaseItemViewModel
    {
        private ContactDetail _contact;
        private IMvxCommand _chooseContactCommand;

        public string Name => _contact.Name;
        public string Photo => _contact.PhotoUri;
        public byte[] ThumbnailImage => _contact.ThumbnailImageData;
        public byte[] ImageData => _contact.ImageData;

        public ContactDetail Contact => _contact;

        public ContactSelectorCellViewModel(ContactDetail contact)
        {
            _contact = contact;
            this.RaiseAllPropertiesChanged();
        }
    }
}
