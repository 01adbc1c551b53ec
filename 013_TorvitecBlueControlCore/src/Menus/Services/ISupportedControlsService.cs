namespace Torvitec.BlueControl.Core.Menus.Services
{
	/// <summary>
	/// Provides formatted text of controls supported by the application.
	/// </summary>
	public interface ISupportedControlsService
	{
		/// <summary>
		/// Creates a formatter of type TFormatter and returns the text it assembles.
		/// </summary>
		string SupportedControlsText<TFormatter>() where TFormatter : class, ISupportedControlsFormatter;
	}
}
