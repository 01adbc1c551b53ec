using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Menus.Concept
{
	/// <summary>
	/// Manages and exposes the parsed parameter sets.
	/// </summary>
	public interface IMenuConceptProviderService
	{
		/// <summary>
		/// Retrieves the parameter sets that match the query.
		/// </summary>
		/// <returns>Parameter sets.</returns>
		Task<IEnumerable<MenuConcept>> FindAsync(IFilter<MenuConceptMeta> query);

		/// <summary>
		/// Retrieves the parameter set with the highest version and revision and query.
		/// </summary>
		/// <returns>MenuConcept if there are any, <see langword="null"/> otherwise.</returns>
		Task<MenuConcept> FindLatestAsync(IFilter<MenuConceptMeta> query);

		/// <summary>
		/// Enables caching of requested item. Caching is reabled if the return value of <see cref="IDisposable.Dispose()"/> has been called.
		/// </summary>
		/// <returns>Reset handle.</returns>
		IDisposable RequestCaching();
	}
}
