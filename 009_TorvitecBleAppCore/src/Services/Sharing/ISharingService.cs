/*
 * Declares asynchronous operations for sharing a file, sending an email or sharing text; the file
 * and email calls default to SharingApp.User.
 */
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace Torvitec.BleApp.Core.Services.Sharing;

public interface ISharingService
{
    Task ShareFileAsync(string filepath, string contentType, SharingApp targetApp = SharingApp.User, object param = null);
    Task SendEmailAsync(EmailConfiguration configuration, SharingApp targetApp = SharingApp.User);
    Task ShareTextAsync(ShareTextRequest shareTextRequest);
}
