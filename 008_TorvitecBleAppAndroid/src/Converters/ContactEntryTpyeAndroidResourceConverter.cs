/*
 * Maps a contact data type to the drawable shown for it. Email gets the email icon, while Phone
 * and any other value get the phone icon.
 */
using System;
using System.Globalization;
using Torvitec.BleApp.Core.ViewModels.Contacts;
using MvvmCross.Converters;

namespace Torvitec.BleApp.Android.Converters
{
    public class ContactEntryTpyeAndroidResourceConverter : MvxValueConverter<ContactDataType, int>
    {
        #region MvxValueConverter
      protected override int Convert(ContactDataType value, Type targetType, object parameter,
          CultureInfo culture)
      {
         switch (value)
         {
            case ContactDataType.Email:
               return Resource.Drawable.icn_contact_email;
            case ContactDataType.Phone:
               return Resource.Drawable.icn_phone_black_24dp;
            default:
               return Resource.Drawable.icn_phone_black_24dp;
         }
      }

        #endregion MvxValueConverter
    }
}
