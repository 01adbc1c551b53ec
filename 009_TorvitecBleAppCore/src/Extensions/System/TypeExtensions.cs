using System;
using System.Collections.Generic;

namespace Torvitec.BleApp.Core.Extensions.System
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Deferred: each type is created through its parameterless constructor only while the
        /// result is enumerated.
        /// </summary>
        /// <summary>
        /// The types that are, or derive from or implement, TBaseClass.
        /// </summary>
        public static IEnumerable<Type> Inherits<TBaseClass>(this IEnumerable<Type> types)
        {
            foreach (var type in types)
            {
                if (typeof(TBaseClass).IsAssignableFrom(type))
                {
                    yield return type;
                }
            }
        }

        public static IEnumerable<TBaseClass> Create<TBaseClass>(this IEnumerable<Type> types)
        {
            foreach (var viewType in types)
            {
                var instance = Activator.CreateInstance(viewType);
                // Throws InvalidCastException for a type not assignable to TBaseClass.
                yield return (TBaseClass) instance;
            }
        }
    }
}
