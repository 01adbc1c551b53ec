/*
 * Availability contract with dependency setup from menu values, a dependency test and an
 * availability flag.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;

using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
	public interface IConditioned
	{
		void InitializeDependencies(IEnumerable<MenuValue> menuConfigs);

		bool DependsOn(MenuIndex menuIndex);

		bool IsAvailable { get; }
	}
}
