/*
 * Exception for a navigation request whose view type is not in the navigation backstack.
 */
using System;

using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Navigation
{
    public class ViewNotPresentInBackstackException : Exception
    {
        public ViewNotPresentInBackstackException()
        {
        }

        /// <summary>
        /// The message embeds the type name; innerException is optional.
        /// </summary>
        public ViewNotPresentInBackstackException(Type type, Exception innerException = null)
            : base($@"The view of the type ""{type}"" is not present in the navigation backstack.", innerException)
        {
            Guard.NotNull(type, nameof(type));
        }
    }
}
