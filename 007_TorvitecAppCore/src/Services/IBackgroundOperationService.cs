/*
 * Registers a background operator and returns an IDisposable handle for that registration.
 */
using System;

namespace Torvitec.App.Core.Services
{
    public interface IBackgroundOperationService
    {
        IDisposable RegisterOperator(IBackgroundExecutable backgroundOperator);
    }
}
