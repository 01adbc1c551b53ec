using Torvitec.BlueControl.Core.Menus.Concept;

namespace Torvitec.BlueControl.Core.Menus.Visitors
{
	/// <summary>
	/// Visits menus and values.
	/// </summary>
	public interface IMenuVisitor
	{
		/// <summary>
		/// Visits the whole lifecycle, or one menu within it.
		/// </summary>
		void Visit(IMenuLifecycle lifecycle);

		void Visit(Menu menu, IMenuLifecycle lifecycle);
	}
}
