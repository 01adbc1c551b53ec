/*
 * Base for messages that carry an AuthenticationKey, which is checked with Guard.NotNull and fixed
 * at construction.
 */
using Torvitec.App.Core.Messages;
using Torvitec.Core;
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.Messages
{
	public class BaseKeyMessage : BaseMessage
	{
		/// <summary>
		/// The authentication key.
		/// </summary>
		public AuthenticationKey Key { get; }

		public BaseKeyMessage(object sender, AuthenticationKey key) : base(sender)
		{
			Guard.NotNull(key, nameof(key));
			this.Key = key;
		}
	}
}
