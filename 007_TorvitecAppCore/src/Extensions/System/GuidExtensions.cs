using System;
using Torvitec.App.Core.Models;

namespace Torvitec.App.Core.Extensions.System
{
    public static class GuidExtensions
    {
        /// <summary>
        /// One id made of two (see <see cref="GuidBuilder.Combine"/>), e.g. of a key and the device it opens.
        /// </summary>
        public static Guid Combine(this Guid value, Guid other) => new GuidBuilder(value).Combine(other).Value;
    }
}
