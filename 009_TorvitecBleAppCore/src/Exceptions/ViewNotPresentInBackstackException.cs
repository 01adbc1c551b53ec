using System;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Exceptions
{
    /// <summary>
    ///     This Exception gets thrown when a view is not present in the navigation backstack.
    /// </summary>
    public class ViewNotPresentInBackstackException : Exception
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ViewNotPresentInBackstackException" /> class.
        ///     Use this non parameterless constructor for a special variation.
        /// </summary>		
        public ViewNotPresentInBackstackException()
        {
        }
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="ViewNotPresentInBackstackException" /> class.
        ///     Use this non parameterless constructor for a common exception.
        /// </summary>
        /// <param name="type">The type of the view that is not present.</param>
        /// <param name="innerException">The inner exception that has been caught before.</param>
        public ViewNotPresentInBackstackException(Type type, Exception innerException = null) : base($"The view of the type \"{type}\" is not present in the navigation backstack.", innerException)
        {
            // The base message is built before this check, so a null type is first formatted as
            // empty quotes and then rejected here.
            Guard.NotNull(type, nameof(type));
        }
        
        #endregion
    }
}
