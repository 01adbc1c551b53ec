/*
 * Exposes the current language id and culture by reading the text entries "id" and "culture" from
 * the MvvmCross language binder.
 */
namespace Torvitec.BleApp.Core.Services;

using Torvitec.BleApp.Core.Localization;
using Torvitec.Core;
using MvvmCross.Localization;

public class CurrentLanguageService : ILanguageInfo
{
    public const string IdEntryKey = "id";

    public const string CultureKey = "culture";

    private readonly IMvxLanguageBinder _languageBinder;

    public CurrentLanguageService(IMvxLanguageBinder languageBinder)
    {
        Guard.NotNull(languageBinder, nameof(languageBinder));

        _languageBinder = languageBinder;
    }

    /// <summary>
    /// Each read queries the binder again, so nothing is cached here.
    /// </summary>
    public string CurrentLanguageId => _languageBinder.GetText(IdEntryKey);

    public string CurrentCulture => _languageBinder.GetText(CultureKey);
}
