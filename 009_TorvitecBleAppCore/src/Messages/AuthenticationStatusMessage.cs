using Torvitec.App.Core.Messages;
namespace Torvitec.BleApp.Core.Messages
{
	/// <summary>
	/// Message to determine whether the user is logged on to the Home Assistant or not.
	/// </summary>
	public class AuthenticationStatusMessage : BaseAwaitableMessage
	{
		/// <summary>
		/// Indicating whether the user is logged in to the Home Assistant.
		/// </summary>
		public bool IsLoggedIn { get; }

		/// <summary>
		/// Indicating whether the user is explicitly interacted with the app to obtain the user authentication status (true) or whether the authentication status needs to be determined 
		/// automatically (false).
		/// </summary>
		public bool UserInteraction { get; }


		/// <summary>
		/// Derives from BaseAwaitableMessage, unlike the other messages here. The two flags are
		/// independent and stored as passed.
		/// </summary>
		public AuthenticationStatusMessage(object sender, bool isLoggedIn, bool userInteraction) : base(sender)
		{
			this.IsLoggedIn = isLoggedIn;
			this.UserInteraction = userInteraction;
		}
	}
}
