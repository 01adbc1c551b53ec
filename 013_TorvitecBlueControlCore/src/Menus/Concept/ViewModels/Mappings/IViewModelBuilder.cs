/*
 * Covariant builder contract that exposes one built result of type T.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
	public interface IViewModelBuilder<out T>
	{
		T Result { get; }
	}
}
