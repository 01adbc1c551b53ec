/*
 * Keyed parameter store: Store returns a string key that Retrieve and Delete then use.
 */
namespace Torvitec.App.Core.ViewModels
{
    public interface IParameterCache
    {
        string Store(object sender, object parameter);
        object Retrieve(string key);
        bool Delete(string key);
    }
}
