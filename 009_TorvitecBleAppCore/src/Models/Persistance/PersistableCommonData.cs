/*
 * Maps the app-wide CommonData to one storage row and back. ForInstance stamps every record with
 * the fixed CommonDataRowId, so each save targets the same row id, and turns each bool into 1 or
 * 0. ToInstance reads any nonzero int as true and copies the id, version string and counter
 * unchanged.
 */
namespace Torvitec.BleApp.Core.Models.Persistance
{
    using System;

    using SAL.DynamicStorage;

    /// <summary>
    /// Storage record of <see cref="CommonData"/>: always the one row <see cref="CommonDataRowId"/>.
    /// </summary>
    public class PersistableCommonData : IStorageObject
    {
        /// <summary>
        /// Fixed key of the single row; it is the only RowID ForInstance ever writes.
        /// </summary>
        public static readonly Guid CommonDataRowId = new Guid("6b0e6a48-3c2d-4f0a-9d57-2f1d8c1a4e01");

        public static PersistableCommonData ForInstance(CommonData commonData)
        {
            return new PersistableCommonData
            {
                RowID = CommonDataRowId,
                AppInstallationId = commonData.AppInstallationId,
                AppVersionString = commonData.AppVersionString,
                IsPrivacyPolicyApproved = commonData.IsPrivacyPolicyApproved ? 1 : 0,
                WasPrivacyPopupShown = commonData.WasPrivacyPopupShown ? 1 : 0,
                IsAllowedToShowRating = commonData.IsAllowedToShowRating ? 1 : 0,
                DontShowMissingLoginPopup = commonData.DontShowMissingLoginPopup ? 1 : 0,
                ChannelExecutedCounter = commonData.ChannelExecutedCounter,
                NeedsAnalyticsUpdate = commonData.NeedsAnalyticsUpdate ? 1 : 0
            };
        }

        /// <summary>
        /// RowID is not read here, so a row under any id maps the same way; a stored
        /// IsAllowedToShowRating of 0 yields false even though a new CommonData starts with true.
        /// </summary>
        public CommonData ToInstance()
        {
            return new CommonData
            {
                AppInstallationId = AppInstallationId,
                AppVersionString = AppVersionString,
                IsPrivacyPolicyApproved = IsPrivacyPolicyApproved != 0,
                WasPrivacyPopupShown = WasPrivacyPopupShown != 0,
                IsAllowedToShowRating = IsAllowedToShowRating != 0,
                DontShowMissingLoginPopup = DontShowMissingLoginPopup != 0,
                ChannelExecutedCounter = ChannelExecutedCounter,
                NeedsAnalyticsUpdate = NeedsAnalyticsUpdate != 0
            };
        }

        public Guid RowID { get; set; }
        public Guid AppInstallationId { get; set; }
        public string AppVersionString { get; set; }
        public int IsPrivacyPolicyApproved { get; set; }
        public int WasPrivacyPopupShown { get; set; }
        public int IsAllowedToShowRating { get; set; }
        public int DontShowMissingLoginPopup { get; set; }
        public int ChannelExecutedCounter { get; set; }
        public int NeedsAnalyticsUpdate { get; set; }
    }
}
