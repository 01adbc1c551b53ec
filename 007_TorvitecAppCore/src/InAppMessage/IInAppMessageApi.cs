/*
 * Refit HTTP client contract that fetches all in-app messages for an app name and a language id,
 * returning the raw response.
 */
using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torvitec.App.Core.InAppMessage
{
    public interface IInAppMessageApi
    {
        [Get("/api/notifications/{appName}/{languageId}")]
        Task<HttpResponseMessage> GetAllInAppMessages(
            string appName,
            string languageId);
    }
}
