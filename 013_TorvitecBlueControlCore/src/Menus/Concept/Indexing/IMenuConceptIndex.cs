using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Filters;

using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Menus.Concept.Indexing
{
	/// <summary>
	/// Meta data index over all known menu concepts, controls and engines, used to query without
	/// loading full concepts.
	/// </summary>
	public interface IMenuConceptIndex
	{
		/// <summary>
		/// All known engines.
		/// </summary>
		IEnumerable<Engine> Engines { get; }

		/// <summary>
		/// All known controls.
		/// </summary>
		IEnumerable<Control> Controls { get; }

		/// <summary>
		/// All known menu concepts.
		/// </summary>
		IEnumerable<MenuConceptMeta> MenuConcepts { get; }

		/// <summary>
		/// Determines whether a menu concept matching to the given query is known.
		/// </summary>
		/// <param name="query"></param>
		/// <returns><c>true</c> if a matching menu concept is known, <c>false</c> otherwise.</returns>
		bool Any(IFilter<MenuConceptMeta> query);

		/// <summary>
		/// Queries the index by applying the filter.
		/// </summary>
		/// <param name="query"></param>
		/// <returns>Matching menu concepts.</returns>
		IEnumerable<MenuConceptMeta> Find(IFilter<MenuConceptMeta> query);

		/// <summary>
		/// Gets the menu concept with the highest version, revision and modification date matching filter
		/// </summary>
		/// <param name="query"></param>
		/// <returns>Matching menu concept if any, <see langword="null"/> otherwise.</returns>
		MenuConceptMeta Latest(IFilter<MenuConceptMeta> query);
	}
}
