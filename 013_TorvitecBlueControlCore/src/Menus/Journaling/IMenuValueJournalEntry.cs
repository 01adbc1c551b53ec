/*
 * Journal entry variant that also carries the changed menu value.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.Menus.Journaling
{
	public interface IMenuValueJournalEntry : IMenuJournalEntry
	{
		MenuValue MenuValue { get; }
	}
}
