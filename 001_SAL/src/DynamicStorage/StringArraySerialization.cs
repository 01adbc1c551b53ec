/*
 * Joins a string array into one string using a fixed delimiter and splits it back.
 */
using System;
using System.Linq;
using UTIL.Extensions;

namespace SAL.DynamicStorage
{
    public class StringArraySerialization : IStorageSerialization
    {
        private String _delimiter = "$||$";

        public T Deserialize<T>(string serializedObject)
        {
            if (serializedObject.Empty())
                return (T)((Object)new String[0]);

            // Empty segments are dropped, so ["a","","b"] comes back as ["a","b"], and an element
            // that contains the delimiter is split as well.
            return (T)((Object)serializedObject.Split(new[] {_delimiter}, StringSplitOptions.RemoveEmptyEntries));
        }

        public string Serialize<T>(T data)
        {
            if (data == null)
                return String.Empty;

            var stringArray = data as string[];
            // A null array and an empty array both serialize to an empty string.
            if (stringArray == null || stringArray.Length == 0)
                return String.Empty;

            String serializedString = String.Empty;

            // Workaround to implement string_join.. xD thank you LINQ!
            _ = stringArray.All(arg =>
            {
                serializedString += arg + _delimiter;
                return true;
            });

            // Removes the delimiter added after the last element: ["a","b"] builds "a$||$b$||$"
            // and returns "a$||$b".
            return serializedString.Substring(0, serializedString.Length - _delimiter.Length);
        }
    }
}
