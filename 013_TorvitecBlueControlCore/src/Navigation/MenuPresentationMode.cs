namespace Torvitec.BlueControl.Core.Navigation
{
	/// <summary>
	/// Specifies possible contexts for using menu view models.
	/// </summary>
	public enum MenuPresentationMode
	{
		/// <summary>
		///     Presents the informational menu view.
		/// </summary>
		Default,

		/// <summary>
		///     Switches to input mode, presenting menu in an appropriate view.
		/// </summary>
		ManualInput,
	}
}
