/*
 * Exposes the current language identifier and the current culture, both as strings.
 */
namespace Torvitec.BleApp.Core.Localization
{
    public interface ILanguageInfo
    {
        string CurrentLanguageId { get; }

        string CurrentCulture { get; }
    }
}
