namespace Torvitec.BlueControl.Core.Menus.Journaling
{
	/// <summary>
	/// Provides functionality to perform lookups regarding different menu parameters.
	/// </summary>
	public interface IParameterHighlightedLookup
	{
		/// <summary>
		/// Whether the parameter with this value is shown highlighted.
		/// </summary>
		bool IsParameterHighlighted(short value);
	}
}
