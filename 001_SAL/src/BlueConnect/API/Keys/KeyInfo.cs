using System;

namespace SAL.BlueConnect.API.Keys
{
	/// <summary>
	/// The device a key belongs to, by id and by serial number.
	/// </summary>
	public class KeyInfo
	{
		public Guid Device { get; set; }

		public string DeviceSerialNo { get; set; }

		/// <summary>
		/// Orders keys from the most to the least permitted: root, root access, user, one time,
		/// access code, register and public registration key; within a type, keys valid at now come
		/// first.
		/// </summary>
		public static int SortByKeyPermission(AuthenticationKey x, AuthenticationKey y, DateTime now)
		{
			int byType = Rank(x.Type).CompareTo(Rank(y.Type));
			if (byType != 0)
				return byType;
			return y.IsValid(now).CompareTo(x.IsValid(now));
		}

		private static int Rank(KeyType type)
		{
			switch (type)
			{
				case KeyType.ROOT_KEY: return 0;
				case KeyType.ROOT_ACCESS_KEY: return 1;
				case KeyType.USER_KEY: return 2;
				case KeyType.ONE_TIME_KEY: return 3;
				case KeyType.ACCESS_CODE_KEY: return 4;
				case KeyType.REGISTER_KEY: return 5;
				case KeyType.PUBLIC_REGISTRATION_KEY: return 6;
				default: return 7;
			}
		}
	}
}
