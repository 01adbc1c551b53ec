/*
 * Picks the drawable name shown for an in-app message based on its type.
 */
using System;
using System.Globalization;
using Torvitec.App.Core.Models.InAppMessage;
using MvvmCross.Converters;

namespace Torvitec.BleApp.Android.Converters
{
    public class AndroidInAppMessageTypeToIconConverter : MvxValueConverter<InAppMessageType, string>
    {
        #region implemented abstract members of MvxValueConverter

        /// <summary>
        /// Convert the specified message type to an image resource name;
        /// </summary>
        protected override string Convert(InAppMessageType value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case InAppMessageType.PushNotification:
                    return "ic_push_notification";
                case InAppMessageType.Warning:
                    return "ic_error";
                case InAppMessageType.Information:
                    return "ic_information";
            }

            // Any value other than the three handled above, such as an undefined integer cast to
            // the enum, gets the push-notification icon, the same as PushNotification.
            return "ic_push_notification";
        }

        #endregion
    }
}
