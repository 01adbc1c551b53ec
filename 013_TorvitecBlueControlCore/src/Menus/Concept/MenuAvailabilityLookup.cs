/*
 * Decides whether a menu is currently available by evaluating its condition against the
 * lifecycle's values. List menus also need at least one parameter whose condition holds. The menu
 * concept is looked up through the lifecycle on each call.
 */
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept
{
	public class MenuAvailabilityLookup : IMenuAvailabilityLookup
	{
		private readonly IMenuLifecycle _lifecycle;

		public MenuAvailabilityLookup(IMenuLifecycle lifecycle)
		{
			Guard.NotNull(lifecycle, nameof(lifecycle));

			_lifecycle = lifecycle;
		}

		public bool MenuAvailable(MenuNumber menuNumber)
		{
			Menu menu = _lifecycle.MenuConcept.MenuForNumber(menuNumber);
			if (menu == null)
			{
				// A number with no matching menu is reported as available.
				return true;
			}
			return ModelAvailable(menu);
		}

		public bool MenuAvailable(MenuIndex menuIndex)
		{
			Menu menu = _lifecycle.MenuConcept.MenuAtIndex(menuIndex);
			if (menu == null)
			{
				// An index with no matching menu is likewise reported as available.
				return true;
			}
			return ModelAvailable(menu);
		}

		public bool ModelAvailable(IConditionable model)
		{
			var satisfied = ConditionSatisfied(model.Condition);

			var list = model as ListMenu;
			if (list != null)
			{
				// Example: a ListMenu whose own condition holds but whose parameter conditions all
				// fail is unavailable, and an empty parameter list also gives false. A
				// FunctionalListMenu is not a ListMenu, so only its own condition counts.
				return satisfied && list.Parameters.Any(p => ConditionSatisfied(p.Condition));
			}

			return satisfied;
		}

		private bool ConditionSatisfied(ICondition condition)
		{
			// A missing condition counts as satisfied.
			if (condition == null)
			{
				return true;
			}

			return condition.IsSatisfied(_lifecycle.Values, _lifecycle.IdentifierLookup, _lifecycle.AvailabilityLookup);
		}
	}
}
