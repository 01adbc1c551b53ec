namespace Torvitec.BleApp.Core.Services.Common
{
    using System.Threading.Tasks;

    /// <summary>
    /// Stores two separate flags: whether the privacy popup was shown and whether the policies were
    /// approved. Showing the popup does not count as approval, and approval covers both the privacy
    /// policy and the EULA.
    /// </summary>
    public interface IPrivacyPolicyApprovalService
    {
        /// <summary>
        /// Gets a value indicating whether the Privacy Policy popup should be shown.
        /// </summary>
        Task<bool> ShouldShowPrivacyPolicyPopup();

        /// <summary>
        /// Save that Privacy Policy popup has been shown at least one time.
        /// </summary>
        Task SavePrivacyPolicyHasBeenShown(bool popupHasBenShown);

        /// <summary>
        /// Saves the approval state of the privacy policies.
        /// </summary>
        /// <param name="approved">A value indicating whether the user approved the PP (Privacy Policy)
        /// and EULA (End-User License Agreement).</param>
        Task SaveApprovalStateAsync(bool approved);

        /// <summary> A value indicating whether the Privacy Policy has been approved.
        /// </summary>
        Task<bool> IsPrivacyPolicyApproved();
    }
}
