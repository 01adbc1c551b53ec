using System;
using System.Reflection;

namespace Torvitec.App.Core.Extensions.System
{
    public static class TypeExtensions
    {
        /// <summary>
        /// The type of the public instance property of that name, looked up from the type itself
        /// towards its bases, so a property hidden with "new" gives the most derived one.
        /// </summary>
        public static bool TryGetTypeOfProperty(this Type type, string propertyName, out Type propertyType)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                var property = current.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    propertyType = property.PropertyType;
                    return true;
                }
            }

            propertyType = null;
            return false;
        }
    }
}
