using Torvitec.App.Core.Models;
using Torvitec.BlueControl.Core.Menus.Info;
using Torvitec.BlueControl.Core.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.Headers;

using MvvmCross.ViewModels;

using System.ComponentModel;
using System.Windows.Input;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
	/// <summary>
	/// View model for a menu that the user edits manually and sends to the control. IsBusy stays
	/// true while values are being sent or retrieved; AbortCommand only has an effect before a
	/// response has arrived.
	/// </summary>
	public interface IManualControlMenu : IMvxViewModel, IHeaderSupporting<MenuHeaderViewModel>, IHasMenuInfo, ITitled, INotifyPropertyChanged
	{
		/// <summary>
		/// Sending/retrieving pending menu values to/from the control.
		/// </summary>
		bool IsBusy { get; }

		/// <summary>
		/// Info text while waiting for MvxVm to complete.
		/// </summary>
		string WaitingText { get; }

		/// <summary>
		/// Command to abort pending values.
		/// </summary>
		/// <remarks>
		/// <ul>
		///		<li>If a response has already been retrieved the abortation is ignored</li>
		///		<li>If the operation was sent but has no response yet a string template message but no failure notification will be shown to the user</li>
		/// </ul>
		/// </remarks>
		ICommand AbortCommand { get; }

		/// <summary>
		/// Name of the menu.
		/// </summary>
		string Name { get; }
	}
}
