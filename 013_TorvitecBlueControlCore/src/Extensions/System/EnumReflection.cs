using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Torvitec.BlueControl.Core.Extensions.System
{
    public static class EnumReflection
    {
        /// <summary>
        /// Returns all possible values of the given enum object.
        /// Example usage <code>GetValues&lt;MyEnumType&gt;()</code>
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IEnumerable<T> GetValues<T>() where T : Enum => Enum.GetValues(typeof(T)).OfType<T>();
    }
}
