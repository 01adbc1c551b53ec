/*
 * Keeps in-app messages in a local database store at the path supplied by the path provider, and
 * returns them as InAppMessageModel objects. Reads turn each stored PersistableInAppMessage back
 * into a model. Saves run on a worker thread and match stored messages by Id to decide whether to
 * stamp only UpdatedAt or both CreatedAt and UpdatedAt. Save and clear errors are written to the
 * console rather than thrown. Clearing first drops stored messages missing from a given list, then
 * empties the store if the first stored message's language differs from the requested one.
 */
using Torvitec.App.Core.Models.InAppMessage;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Services;
using Torvitec.Core;
using SAL.DynamicStorage;

namespace Torvitec.App.Core.InAppMessage
{  
    public class InAppMessageHandler : IInAppMessageHandler, IDisposable
    {
        public InAppMessageHandler(IPathProvider pathProvider)
        {
            Guard.NotNull(pathProvider, nameof(pathProvider));
            // The store is opened once here with database settings and is shared by every method
            // until Dispose clears it.
            this._inAppmessageStorage = new DynamicStorageManager<PersistableInAppMessage>(DynamicStorageSettings.Database, pathProvider.InAppMessagesStoragePath);
        }
        private DynamicStorageManager<PersistableInAppMessage>? _inAppmessageStorage;
        /// <summary>
        /// Uses case-sensitive ordinal matching, so "Warning" or null falls through to Information.
        /// </summary>
        public static InAppMessageType InAppMessageTypeForContentType(string contentType) {
            if (contentType == "notification") return InAppMessageType.PushNotification;
            if (contentType == "warning") return InAppMessageType.Warning;
            // Dafault as 'Information':
            return InAppMessageType.Information;
        }
        
        public async Task<IList<InAppMessageModel>> GetInAppMessagesAsync()
        {
            // After Dispose the store is null, so reads give an empty list instead of failing.
            if (_inAppmessageStorage is null) return new List<InAppMessageModel>();
            var persistables = await this._inAppmessageStorage.GetAsync().ConfigureAwait(false);
            return persistables.Select(persistable => persistable.ToInAppMessageModel()).ToList();
        }
        
        public async Task SaveOrUpdateMessageAsync(InAppMessageModel inAppMessage)
        {
            Guard.NotNull(inAppMessage, nameof(inAppMessage));
            // The synchronous save runs inside Task.Run, and any exception is caught and logged,
            // so callers never see a failed save.
            await Task.Run(() =>
            {
                try
                {
                    if(!DoUpdateOrSaveMessage(inAppMessage)) throw new FormatException($"{inAppMessage} cannot be saved or updated");
                }
                catch (Exception e)
                {
                    Console.WriteLine("SaveOrUpdateMessageAsync: " + e.Message);
                }

            }).ConfigureAwait(false);
        }

        public async Task SaveOrUpdateMessagesAsync(IList<InAppMessageModel> inAppMessages)
        {
            Guard.NotNull(inAppMessages, nameof(inAppMessages));
            await Task.Run(() =>
            {
                try
                {
                    // A failure ends the loop, so messages saved before it stay stored and later
                    // ones are skipped.
                    foreach (var inAppMessage in inAppMessages)
                    {
                        if(!DoUpdateOrSaveMessage(inAppMessage)) throw new FormatException($"{inAppMessage} cannot be saved or updated");
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("SaveOrUpdateMessagesAsync: " + e.Message);
                }

            }).ConfigureAwait(false);
        }

        private bool DoUpdateOrSaveMessage(InAppMessageModel messageModel)
        {
            // Reads the whole store on each call, so saving n messages reads the store n times.
            var savedPersitableMessages = this._inAppmessageStorage.Get();
            var matchingMessageForUpdate = Array.Find(savedPersitableMessages, x => x.Id == messageModel.Id);
            if (matchingMessageForUpdate != null)
            {
                // For an existing Id only UpdatedAt is stamped, and the model is saved again
                // through Set.
                var persistableInstanceForUpsert = PersistableInAppMessage.ForInstance(messageModel);
                persistableInstanceForUpsert.UpdatedAt = DateTime.Now.ToString(PersistanceConfiguration.DateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                this._inAppmessageStorage.Set(persistableInstanceForUpsert);
                return true;
            }
            else {
                // A new message gets CreatedAt and UpdatedAt from two separate DateTime.Now calls,
                // both formatted with the invariant culture.
                var persistableInstanceForInsert = PersistableInAppMessage.ForInstance(messageModel);
                persistableInstanceForInsert.CreatedAt = DateTime.Now.ToString(PersistanceConfiguration.DateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                persistableInstanceForInsert.UpdatedAt = DateTime.Now.ToString(PersistanceConfiguration.DateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                this._inAppmessageStorage.Set(persistableInstanceForInsert);
                return true;
            }
        }

        public async Task TryClearAllInAppMessages(string languageId, IList<InAppMessageModel> inAppMessages) {
            Guard.NotEmpty(languageId, nameof(languageId));
            try {
                var savedPersistables = this._inAppmessageStorage.Get();
                if (savedPersistables is null || savedPersistables.Length <= 0) return;
                // The first message is taken from the snapshot before any removals, so the
                // language check still works if that message was removed.
                var firstPersistable = savedPersistables.First();
                foreach (var persistable in savedPersistables)
                {
                    if (!inAppMessages.Any(item => item.Id == persistable.Id)) {
                        await this._inAppmessageStorage.RemoveAsync(persistable).ConfigureAwait(false);
                    }
                }
                // If the first stored message is in "de" and languageId is "en", the whole store
                // is emptied, including messages kept by the loop above.
                if (firstPersistable is not null && firstPersistable.Language != languageId) {
                    await this._inAppmessageStorage.RemoveAllAsync().ConfigureAwait(false);
                }
            } catch (Exception e) {
                Console.WriteLine("SaveOrUpdateMessagesAsync: " + e.Message);
            }
        }

        public void Dispose()
        {
            // Dropping the reference makes later reads return empty lists.
            this._inAppmessageStorage = null;
        }
    }
}
