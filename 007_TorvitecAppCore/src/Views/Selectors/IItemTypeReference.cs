using System;

namespace Torvitec.App.Core.Views.Selectors
{
    /// <summary>
    /// Interface providing reference to type information.
    /// </summary>
    public interface IItemTypeReference
    {
        /// <summary>
        /// Type of the items this reference describes.
        /// </summary>
        Type ItemType { get; }
    }
}
