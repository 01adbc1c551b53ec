using System;

namespace Torvitec.App.Core.Extensions.System
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Hands the value to the function and gives back its result, so a call can follow a
        /// value built in place.
        /// </summary>
        public static TResult Use<T, TResult>(this T value, Func<T, TResult> function) => function(value);
    }
}
