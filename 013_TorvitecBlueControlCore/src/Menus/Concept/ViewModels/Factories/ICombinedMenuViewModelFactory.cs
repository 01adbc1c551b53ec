using Torvitec.BlueControl.Core.Contexts;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Factories
{
	/// <summary>
	/// Decorates an existing menu view model with a working context. Create should only be called
	/// for view models that Accepts returns true for.
	/// </summary>
	public interface ICombinedMenuViewModelFactory
	{
		/// <summary>
		/// Determines whether the factory has the ability to apply changes to the instance.
		/// </summary>
		/// <param name="viewModel"></param>
		/// <returns></returns>
		bool Accepts(MenuBaseViewModel viewModel);

		/// <summary>
		/// Create the menu with the given context.
		/// </summary>
		/// <param name="viewModel"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		MenuBaseViewModel Create(MenuBaseViewModel viewModel, IMenuWorkingContext context);
	}
}
