using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.App.Core.Services
{
    /// <summary>
    /// Service providing means for interrogating the application's current state.
    /// </summary>
    public interface IAppStateInfoService
    {
        /// <summary>
        /// Not plugin dependent.
        /// </summary>
        bool IsRunningInForeground { get; }
        /// <summary>
        /// Not plugin dependent.
        /// </summary>
        bool IsApplicationStateActive { get; }

        /// <summary>
        /// Whether Play services are available on the device.
        /// </summary>
        bool IsPlayServiceAvailable { get; }

        /// <summary>
        /// Completes when the app is in the foreground; the token allows the wait to be cancelled.
        /// </summary>
        Task EnsureAppIsInForeground(CancellationToken cancellationToken = default(CancellationToken)
        );

        /// <summary>
        /// List of open file names.
        /// </summary>
        List<string> OpenFiles { get; }
    }
}
