/*
 * Raised when a timestamp default is requested for a mediator type that has no registered
 * initializer.
 */
using System;

namespace Torvitec.BlueControl.Core.Menus.Timing.Initialization.Exceptions
{
    public class DefaultForTimestampNotFoundException
        : Exception
    {
        public DefaultForTimestampNotFoundException(string message)
            : base(message)
        {
        }
    }
}
