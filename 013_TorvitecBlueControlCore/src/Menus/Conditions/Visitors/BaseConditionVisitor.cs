/*
 * Classifies one menu against the stored menu values and calls exactly one hook, so subclasses
 * decide what each outcome means. Visit tries the list-menu rules first, then the numeric-menu
 * rules, then the plain condition. VisitSatisfiedCondition is reached only when every earlier
 * check passed. All conditions are evaluated with the lifecycle's Values, IdentifierLookup and
 * AvailabilityLookup. Out-of-range numeric values go to the virtual VisitUnsatisfiedConstraint,
 * which does nothing unless overridden.
 */
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Visitors;
using Torvitec.Core;
using Torvitec.Core.Linq;

namespace Torvitec.BlueControl.Core.Menus.Conditions.Visitors
{
	public abstract class BaseConditionVisitor : BaseMenuVisitor, IConditionVisitor
	{
		/// <summary>
		/// Called when the menu's condition fails, or for a list menu when none of its parameters
		/// is available.
		/// </summary>
		protected abstract void VisitUnsatisfiedCondition(Concept.Menu menu, IMenuLifecycle lifecycle);

		/// <summary>
		/// Called for a list menu with at least one available parameter but no stored value.
		/// availableParameters is already filtered by parameter conditions.
		/// </summary>
		protected abstract void VisitListMenuWithoutValue(ListMenu menu,
			System.Collections.Generic.IEnumerable<Parameter> availableParameters, IMenuLifecycle lifecycle);

		/// <summary>
		/// Called for a numeric menu whose condition holds but which has no stored value.
		/// </summary>
		protected abstract void VisitNumericMenuWithoutValue(NumericMenu menu,
			FirstSatisfiedNumericMenuConstraint constraint, IMenuLifecycle lifecycle);

		/// <summary>
		/// Called when a list menu's stored value matches none of the available parameters;
		/// currentValue is that stored value.
		/// </summary>
		protected abstract void VisitListMenuWithUnsatisfiedValue(ListMenu menu, short currentValue,
			System.Collections.Generic.IEnumerable<Parameter> availableParameters, IMenuLifecycle lifecycle);

		protected abstract void VisitSatisfiedCondition(Concept.Menu menu, IMenuLifecycle lifecycle);

		public override void Visit(Concept.Menu menu, IMenuLifecycle lifecycle)
		{
			Guard.NotNull(menu, nameof(menu));
			Guard.NotNull(lifecycle, nameof(lifecycle));

			// Passing menu.Condition means the generic check below re-tests the menu's own
			// condition.
			Visit(menu.Condition, menu, lifecycle);
		}

		public void Visit(ICondition condition, Concept.Menu menu, IMenuLifecycle lifecycle)
		{
			Guard.NotNull(menu, nameof(menu));
			Guard.NotNull(lifecycle, nameof(lifecycle));

			// Each type-specific check returns true once it has called a hook, which ends the
			// visit. Returning false falls through to the generic checks.
			var listMenu = menu as ListMenu;
			if (listMenu != null && VisitListMenu(listMenu, lifecycle))
			{
				return;
			}

			var numericMenu = menu as NumericMenu;
			if (numericMenu != null && VisitNumericMenu(numericMenu, lifecycle))
			{
				return;
			}

			// For list and numeric menus this re-tests the condition argument. When reached
			// through Visit(menu), that argument is menu.Condition, already found satisfied.
			if (CheckAndVisitUnsatisfiedCondition(condition, menu, lifecycle))
			{
				return;
			}

			VisitSatisfiedCondition(menu, lifecycle);
		}

		/// <summary>
		/// Returns True if successfully handled.
		/// </summary>
		private bool VisitListMenu(ListMenu menu, IMenuLifecycle lifecycle)
		{
			Guard.NotNull(menu, nameof(menu));
			Guard.NotNull(lifecycle, nameof(lifecycle));

			// The condition is checked before any parameter or value, so an unsatisfied menu ends
			// here whatever value it holds.
			if (CheckAndVisitUnsatisfiedCondition(menu.Condition, menu, lifecycle))
			{
				return true;
			}

			// ToArray evaluates each parameter condition once. Otherwise the lazy sequence would
			// re-run them for the emptiness test, the All check and again inside the hooks.
			var availableParameters = AvailableParameters(menu, lifecycle).ToArray();
			if (availableParameters.IsEmpty())
			{
				// No selectable parameter means no value can be valid, so the menu is handled as
				// unsatisfied.
				VisitUnsatisfiedCondition(menu, lifecycle);
				return true;
			}

			MenuValue currentValue;
			if (!lifecycle.Values.TryGetMenuValueAtIndex(menu.Index, out currentValue))
			{
				VisitListMenuWithoutValue(menu, availableParameters, lifecycle);
				return true;
			}

			// Example: parameters 0, 1, 2 where the condition of 1 fails, with stored value 1. The
			// available set is 0 and 2, so 1 matches none and the unsatisfied-value hook runs.
			if (availableParameters.All(p => p.Value != currentValue.Value))
			{
				VisitListMenuWithUnsatisfiedValue(menu, currentValue.Value, availableParameters, lifecycle);
				return true;
			}

			// The value is among the available parameters, so Visit continues to the generic
			// condition check and then VisitSatisfiedCondition.
			return false;
		}

		/// <summary>
		/// Returns True if successfully handled.
		/// </summary>
		private bool VisitNumericMenu(NumericMenu menu, IMenuLifecycle lifecycle)
		{
			Guard.NotNull(menu, nameof(menu));
			Guard.NotNull(lifecycle, nameof(lifecycle));

			// The menu condition runs before the range check, so a menu whose condition fails is
			// treated as unsatisfied even when its value is out of range.
			if (CheckAndVisitUnsatisfiedCondition(menu.Condition, menu, lifecycle))
			{
				return true;
			}

			// This acts only when a value is stored; a missing value is handled by the check below
			// instead.
			if (CheckAndVisitUnsatisfiedConstraint(menu, lifecycle))
			{
				return true;
			}

			// Its Constraint getter re-runs the constraint visitor on every read, so the hook sees
			// the constraint that applies when it reads it.
			var firstSatisfiedConstraint = new FirstSatisfiedNumericMenuConstraint(menu, lifecycle);

			MenuValue currentValue;
			if (!lifecycle.Values.TryGetMenuValueAtIndex(menu.Index, out currentValue))
			{
				VisitNumericMenuWithoutValue(menu, firstSatisfiedConstraint, lifecycle);
				return true;
			}

			// A value is stored and lies inside the allowed range.
			return false;
		}

		/// <summary>
		/// Returns True if successfully handled.
		/// </summary>
		private bool CheckAndVisitUnsatisfiedCondition(ICondition condition, Concept.Menu menu, IMenuLifecycle lifecycle)
		{
			Guard.NotNull(menu, nameof(menu));
			Guard.NotNull(lifecycle, nameof(lifecycle));

			// A null condition counts as satisfied and never triggers the unsatisfied hook.
			if (condition == null)
			{
				return false;
			}

			if (!IsConditionSatisfied(condition, lifecycle))
			{
				VisitUnsatisfiedCondition(menu, lifecycle);
				return true;
			}

			return false;
		}

		private bool CheckAndVisitUnsatisfiedConstraint(NumericMenu menu, IMenuLifecycle lifecycle)
		{
			Guard.NotNull(menu, nameof(menu));
			Guard.NotNull(lifecycle, nameof(lifecycle));

			MenuValue currentValue;
			if (!lifecycle.Values.TryGetMenuValueAtIndex(menu.Index, out currentValue))
			{
				// A missing value is not treated as a range failure; VisitNumericMenu handles it
				// right after.
				return false;
			}

			var constraints = new FirstSatisfiedNumericMenuConstraint(menu, lifecycle);
			// Example: if the first satisfied constraint allows 10 to 50 and the stored value is
			// 60, the check fails and VisitUnsatisfiedConstraint runs.
			if (constraints.Constraint.AllowedRange.Contains(currentValue.Value))
			{
				return false;
			}

			VisitUnsatisfiedConstraint(menu, constraints, lifecycle);
			return true;
		}

		public static System.Collections.Generic.IEnumerable<Parameter> AvailableParameters(ListMenu menu,
			IMenuLifecycle lifecycle)
		{
			Guard.NotNull(menu, nameof(menu));
			Guard.NotNull(lifecycle, nameof(lifecycle));

			// Lazy: conditions are evaluated each time the result is enumerated. Parameters
			// without a condition are always included, and menu.Parameters order is preserved.
			return menu.Parameters.Where(p => p.Condition == null || IsConditionSatisfied(p.Condition, lifecycle));
		}

		/// <summary>
		/// The default does nothing, so a visitor that does not override it leaves an out-of-range
		/// numeric menu unchanged, yet Visit still stops at that point.
		/// </summary>
		protected virtual void VisitUnsatisfiedConstraint(NumericMenu menu, FirstSatisfiedNumericMenuConstraint constraint, IMenuLifecycle lifecycle)
		{
		}

		private static bool IsConditionSatisfied(ICondition condition, IMenuLifecycle lifecycle)
		{
			// Callers reach this only with a non-null condition; null conditions are filtered out
			// before.
			Guard.NotNull(condition, nameof(condition));
			Guard.NotNull(lifecycle, nameof(lifecycle));

			return condition.IsSatisfied(lifecycle.Values, lifecycle.IdentifierLookup, lifecycle.AvailabilityLookup);
		}
	}
}
