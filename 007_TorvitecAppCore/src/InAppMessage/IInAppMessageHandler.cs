/*
 * Disposable store of in-app message models that reads all of them asynchronously and saves or
 * updates either one message or a list.
 */
using Torvitec.App.Core.Models.InAppMessage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.App.Core.InAppMessage
{
    public interface IInAppMessageHandler : IDisposable
    {
        Task<IList<InAppMessageModel>> GetInAppMessagesAsync();
        Task SaveOrUpdateMessagesAsync(IList<InAppMessageModel> inAppMessages);
        Task SaveOrUpdateMessageAsync(InAppMessageModel inAppMessage);
    }
}
