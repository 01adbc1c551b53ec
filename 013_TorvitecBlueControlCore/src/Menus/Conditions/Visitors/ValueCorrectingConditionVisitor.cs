/*
 * Corrects stored menu values according to the outcome the base visitor reports, tagging every
 * change with ChangesOrigin. An unsatisfied menu loses its value. A list menu with no value, or an
 * unavailable one, gets the factory-setting parameter among the available ones, or else the first
 * available. A numeric menu with no value, or an out-of-range one, gets the DefaultValue of the
 * first satisfied constraint. Satisfied menus are left untouched.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;

namespace Torvitec.BlueControl.Core.Menus.Conditions.Visitors
{
	public class ValueCorrectingConditionVisitor : BaseConditionVisitor
	{
		public ValueOrigin ChangesOrigin { get; }

		public ValueCorrectingConditionVisitor(ValueOrigin changesOrigin)
		{
			ChangesOrigin = changesOrigin;
		}

		protected override void VisitUnsatisfiedCondition(Concept.Menu menu, IMenuLifecycle lifecycle)
		{
			MenuValue value;
			// The value is removed only when one exists, so an unsatisfied menu without a value
			// causes no change.
			if (lifecycle.Values.TryGetMenuValueAtIndex(menu.Index, out value))
			{
				lifecycle.RemoveValue(menu.Index, ChangesOrigin);
			}
		}

		protected override void VisitListMenuWithoutValue(ListMenu menu,
			IEnumerable<Parameter> availableParameters, IMenuLifecycle lifecycle)
		{
			ApplyNextAvailableParameter(menu, availableParameters, lifecycle);
		}

		protected override void VisitNumericMenuWithoutValue(NumericMenu menu,
			FirstSatisfiedNumericMenuConstraint constraint, IMenuLifecycle lifecycle)
		{
			ApplyNumericDefault(menu, constraint, lifecycle);
		}

		protected override void VisitListMenuWithUnsatisfiedValue(ListMenu menu, short currentValue,
			IEnumerable<Parameter> availableParameters, IMenuLifecycle lifecycle)
		{
			ApplyNextAvailableParameter(menu, availableParameters, lifecycle);
		}

		protected override void VisitSatisfiedCondition(Concept.Menu menu, IMenuLifecycle lifecycle)
		{
		}

		protected override void VisitUnsatisfiedConstraint(NumericMenu menu, FirstSatisfiedNumericMenuConstraint constraint, IMenuLifecycle lifecycle)
		{
			ApplyNumericDefault(menu, constraint, lifecycle);
		}

		private void ApplyNextAvailableParameter(Concept.Menu menu,
			IEnumerable<Parameter> availableParameters, IMenuLifecycle lifecycle)
		{
			// The array is taken because the parameters are searched twice below.
			var parameters = availableParameters.ToArray();

			// Example: with available values 0, 2 and 5, where 2 is the factory setting, 2 is
			// applied. Without a factory setting, 0 is applied as the first in Parameters order.
			var factorySetting = parameters.FirstOrDefault(p => p.IsFactorySetting);
			if (factorySetting != null)
			{
				lifecycle.ApplyValue(new MenuValue(menu.Index, factorySetting.Value), ChangesOrigin);
				return;
			}

			// The base calls these hooks only after confirming at least one available parameter,
			// so this finds a value on those paths.
			var firstParameter = parameters.FirstOrDefault();
			if (firstParameter != null)
			{
				lifecycle.ApplyValue(new MenuValue(menu.Index, firstParameter.Value), ChangesOrigin);
				return;
			}
		}

		private void ApplyNumericDefault(Concept.Menu menu, FirstSatisfiedNumericMenuConstraint constraint, IMenuLifecycle lifecycle)
		{
			// Reading Constraint re-evaluates which constraint applies now, and its DefaultValue
			// is stored whatever the current value was.
			var defaultValue = constraint.Constraint.DefaultValue;
			lifecycle.ApplyValue(new MenuValue(menu.Index, defaultValue), ChangesOrigin);
		}
	}
}
