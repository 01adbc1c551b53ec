/*
 * Supplies the device language code and a fallback code.
 */
namespace Torvitec.BlueControl.Core.Localization
{
    public interface IDeviceLanguageProvider
    {
        string LanguageCode { get; }

        string Fallback { get; }
    }
}
