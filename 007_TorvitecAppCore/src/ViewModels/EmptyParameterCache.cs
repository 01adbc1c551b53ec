namespace Torvitec.App.Core.ViewModels;

/// <summary>
/// A cache that keeps nothing: a stored parameter can't be retrieved, so pages restored from
/// saved state stay unprepared.
/// </summary>
public class EmptyParameterCache : IParameterCache
{
    public string Store(object sender, object parameter) => string.Empty;

    public object? Retrieve(string key) => null;

    public bool Delete(string key) => false;
}
