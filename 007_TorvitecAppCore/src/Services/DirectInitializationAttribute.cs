using System;

namespace Torvitec.App.Core.Services
{
    /// <summary>
    /// Attribute that marks the service type to be ready for initialization because it may be loaded concurrently.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DirectInitializationAttribute : Attribute
    {
        /// <summary>
        /// Takes no arguments. Only its presence on a class counts.
        /// </summary>
        public DirectInitializationAttribute()
        {
        }
    }
}
