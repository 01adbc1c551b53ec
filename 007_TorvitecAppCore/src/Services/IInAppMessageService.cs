using Torvitec.App.Core.Models.InAppMessage;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.App.Core.Services
{
    /// <summary>
    /// Service providing means for checking for In App Messages.
    /// </summary>
    public interface IInAppMessageService
    {
        /// <summary>
        /// Get count of all unread In App Messages
        /// </summary>
        Task<int> CountOfUnreadMessagesAsync();

        /// <summary>
        /// Get all In App Messages
        /// </summary>
        Task<IList<InAppMessageModel>> GetAllInAppMessagesAsync();

        /// <summary>
        /// Saves or updates an In App Message
        /// </summary>
        Task SaveOrUpdateInAppMessageAsync(InAppMessageModel inAppMessageModel);

        /// <summary>
        /// Fetches all in app messages from backend.
        /// </summary>
        Task<bool> FetchAllInAppMessagesFromBackendAsync(string languageId, string loginName = "");
    }
}
