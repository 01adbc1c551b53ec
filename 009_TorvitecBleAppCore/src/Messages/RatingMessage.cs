using Torvitec.App.Core.Messages;

namespace Torvitec.BleApp.Core.Messages
{
	/// <summary>
	/// Message for determine whether the user is allowed to rate the app or not.
	/// </summary>
	public class RatingMessage : BaseMessage
	{
		/// <summary>
		/// True, if the user is allowed to rate; otherwise false.
		/// </summary>
		public bool IsAllowedToRate { get; }


		/// <summary>
		/// The flag is stored as passed; false tells receivers the user may not rate.
		/// </summary>
		public RatingMessage(object sender, bool isAllowedToRate) : base(sender)
		{
			this.IsAllowedToRate = isAllowedToRate;
		}
	}
}
