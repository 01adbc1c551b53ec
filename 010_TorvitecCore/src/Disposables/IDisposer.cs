/*
 * Contract for disposing objects; Dispose accepts null, DisposeCore requires non-null.
 */
#nullable enable

namespace Torvitec.Core.Disposables;

public interface IDisposer
{
    void Dispose (IDisposable? disposable);

    void DisposeCore (IDisposable disposable);
}
