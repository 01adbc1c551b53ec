using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
	/// <summary>
	/// Generates view models from a domain object of a parameter set.
	/// </summary>
	public interface IViewModelMapperService
	{
		/// <summary>
		/// Creates view models based on the contained menus.
		/// </summary>
		/// <param name="model">Parameter set instance.</param>
		/// <returns>Set of view models.</returns>
		IReadOnlyList<MenuBaseViewModel> FromModel(MenuConcept model);
	}
}
