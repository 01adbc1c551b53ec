/*
 * Logs out of a role by clearing the stored service password hash in settings and then revoking
 * the given role on the current authorization context.
 */
using System.Threading.Tasks;
using Torvitec.App.Core.Commands;
using Torvitec.BlueControl.Core.Settings;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Authorization
{
	public class LogoutCommand : AsyncCommand<Role>
	{
		private readonly IAuthorizationService _authorizationService;
		private readonly ISettingsService _settingsService;

		public LogoutCommand(IAuthorizationService authorizationService, ISettingsService settingsService)
		{
			Guard.NotNull(authorizationService, nameof(authorizationService));
			Guard.NotNull(settingsService, nameof(settingsService));

			_authorizationService = authorizationService;
			_settingsService = settingsService;
		}

		protected override async Task ExecuteAsyncCore(Role parameter)
		{
			_settingsService.ServicePasswordHash = string.Empty;

			// On an AnonymousAuthorizationContext, Revoke notifies the owner only if the role was
			// held, so logging out of a role that was never granted raises no change event.
			await _authorizationService.CurrentContext.Revoke(parameter).ConfigureAwait(false);
		}
	}
}
