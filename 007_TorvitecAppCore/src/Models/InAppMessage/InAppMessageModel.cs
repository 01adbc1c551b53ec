/*
 * Local model of an in-app message. Its main constructor copies the fields of an ApiInAppMessage
 * and maps the API content type to an InAppMessageType. CreatedAt, UpdatedAt and IsRead are local
 * state that the API constructor does not fill, apart from the optional creation timestamp.
 * Identity rests on Id alone: Equals, GetHashCode and both operators compare only the Id.
 */
using System;

using Torvitec.App.Core.InAppMessage;

namespace Torvitec.App.Core.Models.InAppMessage
{
    public sealed class InAppMessageModel : ITitled, IEquatable<InAppMessageModel>
    {
        public int Id { get; set; }
        public InAppMessageType Type { get; set; }
        public String Title { get; set; }
        public String Text { get; set; }
        public String Language { get; set; }
        public DateTime BackendCreationTimestamp {get;set;}
        public DateTime BackendUpdateTimestamp { get; set; }
        public int CampaignId { get; set; }
        public DateTime? BackendDeletionTimestamp { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public Boolean IsRead { get; set; }

        public InAppMessageModel() 
            : base()
        { }

        /// <summary>
        /// Throws ArgumentNullException on a null message, so every field below is read from a real
        /// object.
        /// </summary>
        public InAppMessageModel(ApiInAppMessage apiInAppMessage)
        {
            if (apiInAppMessage == null)
            {
                throw new ArgumentNullException(nameof(apiInAppMessage));
            }

            Id = apiInAppMessage.Id;
            Type = InAppMessageHandler.InAppMessageTypeForContentType(apiInAppMessage.Type);
            Title = apiInAppMessage.Title;
            Text = apiInAppMessage.Content;
            Language = apiInAppMessage.Language;
            // A missing backend timestamp becomes default(DateTime), which is DateTime.MinValue,
            // instead of staying null.
            BackendCreationTimestamp = apiInAppMessage.BackendCreationTimestamp.GetValueOrDefault();
            BackendUpdateTimestamp = apiInAppMessage.BackendUpdateTimestamp.GetValueOrDefault();
            CampaignId = apiInAppMessage.CampaignId;
            // Stays nullable, so a missing deletion time remains null.
            BackendDeletionTimestamp = apiInAppMessage.BackendDeletionTimestamp;
        }

        public InAppMessageModel(ApiInAppMessage apiInAppMessage, DateTime creationTimeStamp)
            : this (apiInAppMessage)
        {
            CreatedAt = creationTimeStamp;
        }

        /// <summary>
        /// Two messages with the same Id count as equal even if their title, text or read flag
        /// differ.
        /// </summary>
        public bool Equals(InAppMessageModel other)
        {
            if (other == null)
            {
                return false;
            }

            return other.Id == Id;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // An object of another type becomes null through the as cast and so compares unequal.
            return Equals(obj as InAppMessageModel);
        }

        /// <summary>
        /// Hashes only the Id, which keeps hashing consistent with Equals.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();

        /// <summary>
        /// Settles the null cases first, so Equals is only called on a non-null x.
        /// </summary>
        public static bool operator ==(InAppMessageModel x, InAppMessageModel y)
        {
            if (x is null && y is null)
            {
                return true;
            }
            else if (x is null && !(y is null))
            {
                return false;
            }
            else if (!(x is null) && y is null)
            {
                return false;
            }

            return x.Equals(y);
        }

        public static bool operator !=(InAppMessageModel x, InAppMessageModel y)
        {
            if (x is null && y is null)
            {
                return false;
            }
            else if (x is null && !(y is null))
            {
                return true;
            }
            else if (!(x is null) && y is null)
            {
                return true;
            }

            // Reuses the equality operator for the case where both sides are non-null.
            return !(x == y);
        }
    }
}
