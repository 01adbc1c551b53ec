/*
 * Decides whether the missing-login popup should be shown, and stores the user's choice to
 * suppress it.
 */
using System.Threading.Tasks;


namespace Torvitec.BleApp.Core.Services.Common
{
    public interface IMissingLoginService
    {
        Task<bool> ShouldShowMissingLoginPopup();

        Task SaveDontShowMissingLoginPopupAsync(bool dontShowMissingLoginPopup);
    }
}
