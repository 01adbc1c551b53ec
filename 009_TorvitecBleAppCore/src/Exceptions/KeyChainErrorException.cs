/*
 * Exception that carries a KeyChainError code alongside the usual message and inner exception, so
 * a catcher can branch on ErrorCode instead of parsing text. Every constructor requires the code,
 * and the code-only one leaves the message to Exception's default.
 */
using System;
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.Exceptions
{
    public class KeyChainErrorException : Exception
    {
        #region Constructors

        public KeyChainErrorException(KeyChainError errorCode)
        {
            ErrorCode = errorCode;
        }

        public KeyChainErrorException(string message, KeyChainError errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        public KeyChainErrorException(string message, KeyChainError errorCode, Exception innerException) : base(
            message, innerException)
        {
            ErrorCode = errorCode;
        }

        #endregion
        #region Properties

        public KeyChainError ErrorCode { get; }

        #endregion
    }
}
