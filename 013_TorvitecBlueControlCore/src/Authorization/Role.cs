/*
 * Fixed set of named roles used as authorization entitlements. The constructor is private, so only
 * Operator and Service exist, and they are compared by reference.
 */
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Authorization
{
	public class Role : IAuthorizationEntitlement
	{
		public static Role Operator { get; } = new Role("operator");

		public static Role Service { get; } = new Role("service");

		public string Name { get; }

		private Role(string name)
		{
			Guard.NotNull(name, nameof(name));

			Name = name;
		}

		public override string ToString()
		{
			return $"Role {Name}";
		}
	}
}
