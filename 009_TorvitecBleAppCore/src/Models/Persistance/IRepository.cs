/*
 * Generic store for a reference type T: Fetch and FetchAsync both return a read-only list, and
 * PersistAsync and RemoveAsync handle one instance each. All async methods take an optional
 * cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Models.Persistance;

public interface IRepository<T>
where T : class
{
    IReadOnlyList<T> Fetch();

    Task<IReadOnlyList<T>> FetchAsync(CancellationToken cancellationToken = default);

    Task RemoveAsync(T instance, CancellationToken cancellationToken = default);

    Task PersistAsync(T instance, CancellationToken cancellationToken = default);
}
