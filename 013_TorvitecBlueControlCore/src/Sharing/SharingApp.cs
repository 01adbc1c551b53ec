namespace Torvitec.BlueControl.Core.Sharing
{
	/// <summary>
	/// Platforms that support sharing.
	/// </summary>
	public enum SharingApp
	{
		/// <summary>OS supported app.</summary>
		User,

		/// <summary>Custom app.</summary>
		Custom
	}
}
