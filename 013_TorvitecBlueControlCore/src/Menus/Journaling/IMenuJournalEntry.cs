using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Data;

namespace Torvitec.BlueControl.Core.Menus.Journaling
{
	/// <summary>
	/// One recorded change of a menu.
	/// </summary>
	public interface IMenuJournalEntry
	{
		/// <summary>
		/// Defines the type of change that triggered this menu journal entry.
		/// </summary>
		ValueOrigin Origin { get; }

		/// <summary>
		/// Menu the change applies to.
		/// </summary>
		MenuIndex Index { get; }

		/// <summary>
		/// Creates a copy with the specified value origin.
		/// </summary>
		/// <param name="origin"></param>
		/// <returns></returns>
		IMenuJournalEntry WithOrigin(ValueOrigin origin);

		/// <summary>
		/// Determines whether two journal entries represent the same change apart from origin.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		bool EqualsBesidesOrigin(IMenuJournalEntry other);
	}
}
