/*
 * Holds one read-only contact entry for a list cell, either a phone number or an email string,
 * together with its type; both values are fixed at construction.
 */
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BleApp.Core.ViewModels.Contacts
{
    public class ContactDetailCellViewModel : BaseItemViewModel
    {
        private readonly string _data;
        private readonly ContactDataType _contactEntryType;

        public string Data
        {
            get { return _data; }
        }

        public ContactDataType ContactEntryType
        {
            get { return _contactEntryType; }
        }

        public ContactDetailCellViewModel(string data, ContactDataType contactEntryType)
        {
            _data = data;
            _contactEntryType = contactEntryType;
            this.RaiseAllPropertiesChanged();
        }
    }
}
