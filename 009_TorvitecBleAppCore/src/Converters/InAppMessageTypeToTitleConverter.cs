/*
 * Maps an in-app message type to its title text for MvvmCross bindings, picking the push
 * notification, warning or information string from Strings.
 */
using System;
using System.Globalization;
using Torvitec.App.Core.Models.InAppMessage;
using MvvmCross.Converters;

namespace Torvitec.BleApp.Core.Converters
{
    public class InAppMessageTypeToTitleConverter : MvxValueConverter<InAppMessageType, string>
	{
		protected override string Convert(InAppMessageType value, Type targetType, object parameter, CultureInfo culture)
		{
			switch (value)
			{
				case InAppMessageType.PushNotification:
					return Strings.InappmessagesPushNotification;
				case InAppMessageType.Warning:
					return Strings.InappmessagesWarning;
				case InAppMessageType.Information:
					return Strings.InappmessagesInfo;
				// Any value without its own case gets the push notification title.
				default:
					return Strings.InappmessagesPushNotification;
			}
		}
	}
}
