/*
 * Immutable result of a password entry, telling only whether authorization succeeded.
 */
namespace Torvitec.BlueControl.Core.Authorization.ViewModels
{
    public class PasswordEntryResult
	{
		public bool AuthorizationSucceeded { get; }

		public PasswordEntryResult(bool authorizationSucceeded)
		{
			AuthorizationSucceeded = authorizationSucceeded;
		}
	}
}
