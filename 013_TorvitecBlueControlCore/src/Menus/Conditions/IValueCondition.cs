using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
	/// <summary>
	/// A condition that tests the value of one menu, referenced by its number.
	/// </summary>
	public interface IValueCondition : ICondition
	{
		/// <summary>
		/// Global number of the dependent menu.
		/// </summary>
		MenuNumber MenuNumber { get; set; }
	}
}
