/*
 * Keeps the app's in-app messages in a local store and refreshes them from a backend API. A
 * refresh asks the API for the app package's messages in one language and deserializes the JSON
 * body. It turns each entry into a model stamped with one shared time and keeps the read flag of
 * any stored message with the same id. It then hands the language and the new list to the
 * handler's clear step and saves the list. Counting unread messages, listing them and saving a
 * single message go straight to the same handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Torvitec.App.Core.InAppMessage;
using Torvitec.App.Core.Models.InAppMessage;
using Torvitec.Core;

namespace Torvitec.App.Core.Services
{
    /// <summary>
    /// Fetches the in-app messages of this app from the backend and keeps them in the local store,
    /// where their read state is kept.
    /// </summary>
    public class InAppMessageService : IInAppMessageService
    {
        /// <summary>
        /// Web defaults read camelCase JSON names case-insensitively; one static instance serves
        /// every call.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        private readonly IInAppMessageApi _api;
        private readonly IEssentialsDeviceInfoService _deviceInfo;
        private readonly InAppMessageHandler _handler;

        public InAppMessageService(IInAppMessageApi api, IEssentialsDeviceInfoService deviceInfo, IPathProvider pathProvider)
        {
            Guard.NotNull(api, nameof(api));
            Guard.NotNull(deviceInfo, nameof(deviceInfo));
            Guard.NotNull(pathProvider, nameof(pathProvider));

            _api = api;
            _deviceInfo = deviceInfo;
            _handler = new InAppMessageHandler(pathProvider);
        }

        public async Task<int> CountOfUnreadMessagesAsync()
        {
            var messages = await _handler.GetInAppMessagesAsync().ConfigureAwait(false);
            // Counts over the stored list, so messages not yet fetched or saved don't count.
            return messages.Count(message => !message.IsRead);
        }

        public Task<IList<InAppMessageModel>> GetAllInAppMessagesAsync() => _handler.GetInAppMessagesAsync();

        public Task SaveOrUpdateInAppMessageAsync(InAppMessageModel inAppMessageModel) => _handler.SaveOrUpdateMessageAsync(inAppMessageModel);

        /// <summary>
        /// Returns false when the backend can't be reached or refuses; the stored messages then stay
        /// as they are.
        /// </summary>
        public async Task<bool> FetchAllInAppMessagesFromBackendAsync(string languageId, string loginName = "")
        {
            Guard.NotNull(languageId, nameof(languageId));

            List<ApiInAppMessage> apiMessages;
            try
            {
                // Disposed when the try block ends, on the early return as well.
                using var response = await _api.GetAllInAppMessages(_deviceInfo.AppPackageName, languageId).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }

                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // A JSON null body gives null, which becomes an empty list and still goes through
                // the clear and save steps below.
                apiMessages = JsonSerializer.Deserialize<List<ApiInAppMessage>>(content, JsonOptions) ?? new List<ApiInAppMessage>();
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is JsonException)
            {
                // Only network errors, timeouts or cancellations and bad JSON end here; any other
                // exception propagates.
                return false;
            }

            var stored = await _handler.GetInAppMessagesAsync().ConfigureAwait(false);
            // One time for the whole batch, so every message of this fetch carries the same stamp.
            var now = DateTime.Now;
            var messages = apiMessages.Select(apiMessage =>
            {
                var message = new InAppMessageModel(apiMessage, now);
                // A message read before stays read.
                message.IsRead = stored.Any(s => s.Id == message.Id && s.IsRead);
                return message;
            }).ToList();

            // The stored list was read before this step, so the read flags taken from it survive
            // the clear.
            await _handler.TryClearAllInAppMessages(languageId, messages).ConfigureAwait(false);
            await _handler.SaveOrUpdateMessagesAsync(messages).ConfigureAwait(false);
            return true;
        }
    }
}
