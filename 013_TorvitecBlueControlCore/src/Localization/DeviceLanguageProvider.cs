/*
 * Supplies the device language code from Strings.Id and names "de" as the fallback language.
 */
using MvvmCross.Localization;

namespace Torvitec.BlueControl.Core.Localization
{
	public class DeviceLanguageProvider : IDeviceLanguageProvider
	{
		private const string FallbackLanguageCode = "de";

		public string LanguageCode => Strings.Id;

		public string Fallback => FallbackLanguageCode;
	}
}
