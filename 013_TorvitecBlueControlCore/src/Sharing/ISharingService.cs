using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Sharing
{
	/// <summary>
	/// Provides functionality to share different media via external apps.
	/// </summary>
	public interface ISharingService
	{
		/// <summary>
		/// Shares a file with an application.
		/// </summary>
		/// <param name="filepath">Local file path.</param>
		/// <param name="contentType">Content type (e.g. "text/plain").</param>
		/// <param name="param">Optional meta data.</param>
		/// <param name="targetApp">Application that handles sharing.</param>
		/// <returns>Task.</returns>
		Task ShareFileAsync(string filepath, string contentType, SharingApp targetApp = SharingApp.User, object param = null);

		/// <summary>
		/// Puts together a user-readable email string and open an email form.
		/// </summary>
		/// <remarks>Autodetects the end user email apps, opens default mail application.</remarks>
		/// <param name="configuration">Email configuration.</param>
		/// <param name="targetApp">Optional application to fill and open the email form.</param>
		/// <returns>Task.</returns>
		Task SendEmailAsync(EmailConfiguration configuration, SharingApp targetApp = SharingApp.User);
	}
}
