/*
 * Sorts visited menus into two lists of menu indexes, satisfied and unsatisfied. Every case the
 * base reports as a missing value or an unavailable list value is recorded as unsatisfied. Both
 * lists grow across visits and are exposed read-only.
 */
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Conditions.Visitors
{
	/// <summary>
	/// VisitUnsatisfiedConstraint is not overridden, so a numeric menu whose stored value is out of
	/// range is added to neither list.
	/// </summary>
	public class CollectingConditionVisitor : BaseConditionVisitor
	{
		/// <summary>
		/// Entries are appended on each visit, so visiting the same menu twice adds its index
		/// twice.
		/// </summary>
		private readonly List<MenuIndex> _satisfiedMenuIndexes = new List<MenuIndex>();
		private readonly List<MenuIndex> _unsatisfiedMenuIndexes = new List<MenuIndex>();

		public System.Collections.Generic.IReadOnlyList<MenuIndex> SatisfiedMenuIndexes
		{
			get { return _satisfiedMenuIndexes; }
		}

		public System.Collections.Generic.IReadOnlyList<MenuIndex> UnsatisfiedMenuIndexes
		{
			get { return _unsatisfiedMenuIndexes; }
		}

		protected override void VisitUnsatisfiedCondition(Concept.Menu menu, IMenuLifecycle lifecycle)
		{
			_unsatisfiedMenuIndexes.Add(menu.Index);
		}

		protected override void VisitListMenuWithoutValue(ListMenu menu,
			System.Collections.Generic.IEnumerable<Parameter> availableParameters, IMenuLifecycle lifecycle)
		{
			// A list menu without a value is counted as unsatisfied.
			VisitUnsatisfiedCondition(menu, lifecycle);
		}

		protected override void VisitNumericMenuWithoutValue(NumericMenu menu,
			FirstSatisfiedNumericMenuConstraint constraint, IMenuLifecycle lifecycle)
		{
			// A numeric menu without a value is counted as unsatisfied.
			VisitUnsatisfiedCondition(menu, lifecycle);
		}

		protected override void VisitListMenuWithUnsatisfiedValue(ListMenu menu, short currentValue,
			System.Collections.Generic.IEnumerable<Parameter> availableParameters, IMenuLifecycle lifecycle)
		{
			// A list menu whose value matches no available parameter is counted as unsatisfied.
			VisitUnsatisfiedCondition(menu, lifecycle);
		}

		protected override void VisitSatisfiedCondition(Concept.Menu menu, IMenuLifecycle lifecycle)
		{
			_satisfiedMenuIndexes.Add(menu.Index);
		}
	}
}
