using System;

namespace Torvitec.App.Core.Models.InAppMessage
{
    /// <summary>
    /// An in-app message as the backend sends it; Type is the backend's content type.
    /// </summary>
    public class ApiInAppMessage
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Language { get; set; }
        public int CampaignId { get; set; }
        public DateTime? BackendCreationTimestamp { get; set; }
        public DateTime? BackendUpdateTimestamp { get; set; }
        public DateTime? BackendDeletionTimestamp { get; set; }
    }
}
