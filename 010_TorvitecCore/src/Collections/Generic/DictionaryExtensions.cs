/*
 * Looks up each key in order and returns the matching values as a list, throwing on the first
 * missing key rather than skipping it.
 */
#nullable enable

namespace Torvitec.Core.Collections.Generic;

public static class DictionaryExtensions
{
    public static IList<TValue> ValuesForKeys<TKey, TValue> (
        this IDictionary<TKey, TValue> dictionary,
        IEnumerable<TKey>              keys)
        where TKey : notnull
    {
        Guard.NotNull (dictionary, nameof (dictionary));
        Guard.NotNull (keys, nameof (keys));

        var values = new List<TValue> ();

        foreach (var key in keys)
        {
            // A missing key throws before anything is returned, so the caller gets every value or
            // none; a key listed twice yields its value twice.
            if (!dictionary.TryGetValue (key, out var value))
            {
                throw new KeyNotFoundException (
                    $"The given dictionary of type {nameof (System.Collections.IDictionary)} " +
                    $"contains no value for key {key}");
            }

            values.Add (value);
        }

        return values;
    }
}
