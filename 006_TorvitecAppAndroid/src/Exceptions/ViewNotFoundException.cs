/*
 * Exception thrown by the base fragments' FindViewById when no view with the requested id is
 * found.
 */
using System;

namespace Torvitec.App.Android.Exceptions
{
    public class ViewNotFoundException : Exception
    {
        public ViewNotFoundException()
        {
        }

        public ViewNotFoundException(string message)
            : base(message)
        {
        }

        public ViewNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
