using System;

namespace Torvitec.BlueControl.Core.Extensions
{
    /// <summary>
    /// Helpers for running code only on a value that is present.
    /// </summary>
    public static class GenericExtensions
    {
        /// <summary>
        /// Invokes the action if the value is not null
        /// </summary>
        public static void IfNotNull<T>(this T it, Action<T> onNonNull) where T : class
        {
            if (it != null)
            {
                onNonNull.Invoke(it);
            }
        }
    }
}
