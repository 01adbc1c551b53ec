/*
 * Carries an AuthenticationKey through BaseKeyMessage and adds no data of its own.
 */
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.Messages
{
	public class KeyBlockedMessage : BaseKeyMessage
	{
		public KeyBlockedMessage(object sender, AuthenticationKey key) : base(sender, key)
		{
		}
	}
}
