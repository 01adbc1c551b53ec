using System.Collections.Generic;

namespace SAL.BlueConnect.API.Devices.Info
{
	/// <summary>
	/// Blocked users.
	/// </summary>
	public class BlockedUsers : List<BlockedUser>
	{
		public BlockedUsers() { }
	}
}
