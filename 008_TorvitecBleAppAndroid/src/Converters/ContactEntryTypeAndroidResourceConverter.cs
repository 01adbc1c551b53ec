/*
 * Maps a contact entry's data type to the drawable resource id of its icon.
 */
using System;
using System.Globalization;
using Torvitec.BleApp.Core.ViewModels.Contacts;
using MvvmCross.Converters;

namespace Torvitec.BleApp.Android.Converters
{
    public class ContactEntryTypeAndroidResourceConverter : MvxValueConverter<ContactDataType, int>
    {
        #region implemented abstract members of MvxValueConverter

        protected override int Convert(ContactDataType value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case ContactDataType.Phone:
                    return Resource.Drawable.ic_phone_number;
                case ContactDataType.Email:
                    return Resource.Drawable.ic_email;
            }

            // Every value other than Phone gets the email icon, not only Email.
            return Resource.Drawable.ic_email;
        }

        #endregion
    }
}
