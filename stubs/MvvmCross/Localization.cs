// Stands in for MvvmCross (core): MvvmCross.Localization, the language binder the platforms and
// apps implement.
namespace MvvmCross.Localization
{
    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
        string GetText(string entryKey, params object[] args);
    }
}
