/*
 * Raised by LoadStateMachine when the target state is unknown or cannot be reached from the
 * current state.
 */
using System;
namespace Torvitec.BlueControl.Core.Loading
{
    public class InvalidStateTransitionException : Exception
    {
        public InvalidStateTransitionException()
        {
        }

        public InvalidStateTransitionException(string message)
            : base(message)
        {
        }

        public InvalidStateTransitionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
