/*
 * Converts in-app messages between the model and their storage record. ForInstance flattens a
 * model into text dates and integer flags, and ToInAppMessageModel rebuilds the model; both go
 * through Format and Parse with the invariant culture, so the stored text does not depend on the
 * device's culture. A date written with PersistanceConfiguration.DateTimeFormat reads back only if
 * DateTimeFormats lists that format.
 */
using System;
using System.Globalization;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Models.InAppMessage;
using SAL.DynamicStorage;

namespace Torvitec.App.Core.InAppMessage
{
    /// <summary>
    /// Storage record of an in-app message. Dates are kept as text in the persistence format, the
    /// read flag as 0 or 1; the row id follows from the message id, so a message keeps its row.
    /// </summary>
    public class PersistableInAppMessage : IStorageObject
    {
        public Guid RowID { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// Holds the enum's numeric value, which is cast back without a check, so a number with no
        /// named member still becomes an InAppMessageType.
        /// </summary>
        public int Type { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Language { get; set; }
        public string BackendCreationTimestamp { get; set; }
        public string BackendUpdateTimestamp { get; set; }
        /// <summary>
        /// Null when the model has no deletion time; Parse turns null back into null.
        /// </summary>
        public string BackendDeletionTimestamp { get; set; }
        public int CampaignId { get; set; }
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
        public int IsRead { get; set; }

        public static PersistableInAppMessage ForInstance(InAppMessageModel model)
        {
            // RowID puts the message id in the Guid's first 32-bit field and zeros in the rest.
            // For example, id 5 gives 00000005-0000-0000-0000-000000000000, so equal ids map to
            // the same row and different ids to different rows.
            return new PersistableInAppMessage
            {
                RowID = new Guid(model.Id, 0, 0, new byte[8]),
                Id = model.Id,
                Type = (int)model.Type,
                Title = model.Title,
                Text = model.Text,
                Language = model.Language,
                BackendCreationTimestamp = Format(model.BackendCreationTimestamp),
                BackendUpdateTimestamp = Format(model.BackendUpdateTimestamp),
                BackendDeletionTimestamp = model.BackendDeletionTimestamp.HasValue ? Format(model.BackendDeletionTimestamp.Value) : null,
                CampaignId = model.CampaignId,
                CreatedAt = Format(model.CreatedAt),
                UpdatedAt = Format(model.UpdatedAt),
                IsRead = model.IsRead ? 1 : 0,
            };
        }

        public InAppMessageModel ToInAppMessageModel()
        {
            // A required date whose text is missing or matches no read format becomes
            // DateTime.MinValue instead of throwing.
            return new InAppMessageModel
            {
                Id = Id,
                Type = (InAppMessageType)Type,
                Title = Title,
                Text = Text,
                Language = Language,
                BackendCreationTimestamp = Parse(BackendCreationTimestamp) ?? default,
                BackendUpdateTimestamp = Parse(BackendUpdateTimestamp) ?? default,
                BackendDeletionTimestamp = Parse(BackendDeletionTimestamp),
                CampaignId = CampaignId,
                CreatedAt = Parse(CreatedAt) ?? default,
                UpdatedAt = Parse(UpdatedAt) ?? default,
                IsRead = IsRead != 0,
            };
        }

        private static string Format(DateTime value) => value.ToString(PersistanceConfiguration.DateTimeFormat, CultureInfo.InvariantCulture);

        private static DateTime? Parse(string value)
        {
            // TryParseExact returns false on null or unmatched text, so Parse gives null instead
            // of an exception.
            if (DateTime.TryParseExact(value, PersistanceConfiguration.DateTimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            {
                return result;
            }

            return null;
        }
    }
}
