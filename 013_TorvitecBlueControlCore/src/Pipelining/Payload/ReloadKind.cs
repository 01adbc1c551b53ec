namespace Torvitec.BlueControl.Core.Pipelining.Payload
{
	public enum ReloadKind
	{
		/// <summary>
		/// Every configured menu will be retrieved during fetch operation.
		/// </summary>
		All,

		/// <summary>
		/// Only the configured menus are requested that are not available yet or expired.
		/// </summary>
		Specific
	}
}
