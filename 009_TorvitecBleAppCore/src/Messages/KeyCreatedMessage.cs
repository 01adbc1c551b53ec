/*
 * Carries an AuthenticationKey through BaseKeyMessage and adds no data of its own.
 */
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.Messages
{
	public class KeyCreatedMessage : BaseKeyMessage
	{
		public KeyCreatedMessage(object sender, AuthenticationKey key) : base(sender, key)
		{
		}
	}
}
