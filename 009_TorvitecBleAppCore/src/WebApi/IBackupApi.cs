using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.BleApp.Core.Models.ApiRequests;
using Refit;

namespace Torvitec.BleApp.Core.WebApi
{
    /// <summary>
    /// Backup of a logged-in account, one per account. Save creates it, Update replaces it, Load
    /// answers a <see cref="Models.ApiResponses.BackupResponse"/> with the data and Check one
    /// without; 404 when the account has none, 401 for an invalid access token.
    /// </summary>
    [Headers("Content-Type: application/json")]
    public interface IBackupApi
    {
        [Post("/backup/save")]
        Task<HttpResponseMessage> Save([Body] SaveBackupRequest request, CancellationToken cancellationToken = default);

        [Post("/backup/load")]
        Task<HttpResponseMessage> Load([Body] LoadBackupRequest request, CancellationToken cancellationToken = default);

        [Get("/backup/check")]
        Task<HttpResponseMessage> Check([Header("X-Access-Token")] string accesstoken, CancellationToken cancellationToken = default);

        [Post("/backup/update")]
        Task<HttpResponseMessage> Update([Body] UpdateBackupRequest request, CancellationToken cancellationToken = default);
    }
}
