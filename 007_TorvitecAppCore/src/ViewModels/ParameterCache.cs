/*
 * Keeps navigation parameters in memory under string keys. The process-wide Instance reads
 * InstanceFactory on every access, so reassigning InstanceFactory, for example to
 * DefaultInstanceFactory, changes the cache that later callers get. Unless it is reassigned, the
 * empty variant is used.
 */
using System.Collections.Generic;
using System.Globalization;
using Torvitec.Core;

namespace Torvitec.App.Core.ViewModels;

public class ParameterCache : IParameterCache
{
    public static readonly Lazy<IParameterCache> DefaultInstanceFactory = new Lazy<IParameterCache>(() => new ParameterCache());
    public static readonly Lazy<IParameterCache> EmptyInstanceFactory = new Lazy<IParameterCache>(() => new EmptyParameterCache());
    public static Lazy<IParameterCache> InstanceFactory { get; set; } = EmptyInstanceFactory;
    public static IParameterCache Instance => InstanceFactory.Value;

    private readonly Dictionary<string, object> _cachedParameters = new ();
		
    public string Store(object sender, object parameter)
    {
        Guard.NotNull(parameter, nameof(parameter));

        // The key is the sender's hash code: a sender hashing to 12345 gets "12345". A second
        // Store from the same sender overwrites the first entry.
        var key = sender.GetHashCode().ToString(CultureInfo.InvariantCulture);
        _cachedParameters[key] = parameter;

        return key;
    }

    public object? Retrieve(string key)
    {
        Guard.NotNull(key, nameof(key));

        // A missing key leaves parameter null, and null is returned.
        _cachedParameters.TryGetValue(key, out var parameter);

        return parameter;
    }

    public bool Delete(string key)
    {
        Guard.NotNull(key, nameof(key));

        return _cachedParameters.Remove(key);
    }
}
