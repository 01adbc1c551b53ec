/*
 * Works out, on each read, which of a numeric menu's constraints applies under the current values.
 * The Constraint getter runs a NumericMenuConstraintVisitor over the menu. The visitor raises an
 * event for each satisfied constraint in order, and the handler keeps the first of that visit.
 * With no lifecycle, or before any constraint has matched, the menu's first constraint is
 * returned.
 */
using Torvitec.Core;
using Torvitec.BlueControl.Core.Menus.Concept;

namespace Torvitec.BlueControl.Core.Menus.Conditions.Visitors
{
    /// <summary>
    /// Picks the first constraint whose condition holds, because later satisfied events in the same
    /// visit are ignored, and falls back to the first constraint.
    /// </summary>
    public class FirstSatisfiedNumericMenuConstraint : INumericMenuConstraintProvider
    {
        private readonly NumericMenu _menu;
        private readonly IMenuLifecycle _lifecycle;
        private readonly INumericMenuConstraintProvider _fallback;
        private NumericMenuConstraint _current;
        private bool _matchedInVisit;

        private readonly NumericMenuConstraintVisitor _visitor = new NumericMenuConstraintVisitor();

        public FirstSatisfiedNumericMenuConstraint(NumericMenu menu, IMenuLifecycle lifecycle)
        {
            Guard.NotNull(menu, nameof(menu));
            _menu = menu;
            _lifecycle = lifecycle;
            _fallback = new FirstNumericMenuConstraint(menu);
            // The visitor belongs to this instance, so only its own visits reach this handler.
            _visitor.ConstraintSatisfied += OnConstraintSatisfied;
        }

        public NumericMenuConstraint Constraint
        {
            get
            {
                // A null lifecycle is accepted and skips condition evaluation entirely.
                if (_lifecycle == null)
                {
                    return _fallback.Constraint;
                }
                // Reset before each visit so the first satisfied constraint of this read wins.
                _matchedInVisit = false;
                _visitor.Visit(_menu, _lifecycle);
                return _current ?? _fallback.Constraint;
            }
        }

        private void OnConstraintSatisfied(object sender, NumericMenuConstraintSatisfiedEventArgs e)
        {
            // Example: constraints A (condition fails), B (no condition) and C (condition holds)
            // raise events for B and C. Only B is kept.
            if (e.Menu == _menu && !_matchedInVisit)
            {
                _matchedInVisit = true;
                _current = e.Constraint;
            }
        }
    }
}
