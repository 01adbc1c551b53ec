/*
 * Contract for a condition that is evaluated against menu values with help from lookups.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Concept;

using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
	public interface ICondition
	{
		bool IsSatisfied(IEnumerable<MenuValue> values, IMenuIdentifierLookup identifierLookup, IMenuAvailabilityLookup availabilityLookup);

		/// <summary>
		/// The identifier lookup comes with the index because it maps indexes to menu numbers.
		/// </summary>
		bool DependsOn(MenuIndex menuIndex, IMenuIdentifierLookup identifierLookup);
	}
}
