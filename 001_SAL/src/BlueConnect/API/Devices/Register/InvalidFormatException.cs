/*
 * Defines a serializable FormatException that carries an InvalidFormatExceptionType category
 * alongside the message and inner exception. Constructors without a type argument leave the
 * category at its default, except the message-plus-inner one, which copies it from an inner
 * InvalidFormatException.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace SAL.BlueConnect.API.Devices.Register
{
    [Serializable]
    public sealed class InvalidFormatException : FormatException
    {
        /// <summary>
        /// Read-only, so it is set only by the constructors and otherwise keeps the enum's default
        /// value.
        /// </summary>
        public InvalidFormatExceptionType InvalidFormatType { get; }

        public InvalidFormatException()
        {
        }

        /// <summary>
        /// Initializes a new instance of InvalidFormatException
        /// </summary>
        /// <param name="invalidFormatExceptionType">The InvalidFormatExceptionType</param>
        public InvalidFormatException(InvalidFormatExceptionType invalidFormatExceptionType)
        {
            InvalidFormatType = invalidFormatExceptionType;
        }

        public InvalidFormatException(string message) : base(message)
        {
        }

        public InvalidFormatException(string message, Exception innerException) : base(message, innerException)
        {
            // Lets a wrapping exception keep the category of an inner InvalidFormatException
            // rather than falling back to the default.
            if (innerException is InvalidFormatException)
            {
                InvalidFormatType = (innerException as InvalidFormatException).InvalidFormatType;
            }
        }

        public InvalidFormatException(string message, InvalidFormatExceptionType invalidFormatExceptionType) : base(
            message)
        {
            InvalidFormatType = invalidFormatExceptionType;
        }

        public InvalidFormatException(string message, Exception innerException,
            InvalidFormatExceptionType invalidFormatExceptionType) : base(message, innerException)
        {
            InvalidFormatType = invalidFormatExceptionType;
        }

        /// <summary>
        /// Called by runtime serialization when rebuilding the exception; it can be private because
        /// the class is sealed.
        /// </summary>
        private InvalidFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
