/*
 * Exception with the three usual constructors, thrown by ErrorsProvider when no warnings file
 * exists for the device language or its fallback.
 */
using System;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Device.Api.Warnings
{
    public class WarningsNotFoundException : Exception
    {
        public WarningsNotFoundException()
        { }

        public WarningsNotFoundException(string message)
            : base(message)
        { }

        public WarningsNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
