/*
 * Disposable database handle: OpenDb takes a path and returns a bool, and IsOpen tells whether a
 * database is open.
 */
using System;

namespace Torvitec.App.Core.LiteDb
{
    public interface ILiteDbHandler : IDisposable
    {
        bool IsOpen { get; }
        bool OpenDb(string dbPath);
    }
}
