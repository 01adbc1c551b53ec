using System;

namespace SAL.BlueConnect.API.Devices.Info
{
	/// <summary>
	/// Blocked User.
	/// </summary>
	public class BlockedUser
	{
		#region Public properties

		/// <summary>
		/// Gets the Root ID.
		/// </summary>
		/// <value>The root ID.</value>
		public ushort RootID
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the User ID.
		/// </summary>
		/// <value>The user ID.</value>
		public byte UserID
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the OTK.
		/// </summary>
		/// <value>The OTK.</value>
		public ushort OTK
		{
			get;
			private set;
		}
		#endregion

		#region ctor
		/// <summary>
		/// UserID and OTK are zero when not given, so zero means unspecified.
		/// </summary>
		internal BlockedUser(ushort rootId)
		{
			RootID = rootId;
			UserID = 0;
			OTK = 0;
		}

		internal BlockedUser(ushort rootId, byte userId)
		{
			RootID = rootId;
			UserID = userId;
			OTK = 0;
		}

		internal BlockedUser(ushort rootId, byte userId, ushort otkId)
		{
			RootID = rootId;
			UserID = userId;
			OTK = otkId;
		}
		#endregion

		#region ToString

		/// <summary>
		/// String representation
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			return string.Format("[BlockedUser: RootID={0}, UserID={1}, OTK={2}]", RootID, UserID, OTK);
		}
		#endregion  // ToString

	}
}
