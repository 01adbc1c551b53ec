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
