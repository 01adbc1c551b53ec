namespace Torvitec.BlueControl.Core.Authorization
{
	/// <summary>
	/// Something an <see cref="IAuthorizationContext"/> can grant, such as a <see cref="Role"/>.
	/// </summary>
	public interface IAuthorizationEntitlement
	{
	}
}
