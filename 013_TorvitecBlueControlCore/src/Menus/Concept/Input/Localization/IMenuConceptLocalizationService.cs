namespace Torvitec.BlueControl.Core.Menus.Concept.Input.Localization
{
	/// <summary>
	/// Provides localized text for the translatable entries of a menu concept.
	/// </summary>
	public interface IMenuConceptLocalizationService
	{
		/// <summary>
		/// Gets the localized version of a string entry.
		/// </summary>
		/// <param name="entryKey">A string that refers to the translatable entry.</param>
		/// <returns>Localized string for the key or the key itself if no match was found.</returns>
		string GetText(string entryKey);
	}
}
