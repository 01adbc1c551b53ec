using System.Linq;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Conditions.Visitors;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
    /// <summary>
    /// Brings a snapshot of menu values into line with the menu conditions and keeps only the menus
    /// present in the input.
    /// </summary>
    public class MenuValuesSnapshotCorrector
    {
        private readonly MenuConcept _menuConcept;

        public MenuValuesSnapshotCorrector(MenuConcept menuConcept)
        {
            Guard.NotNull(menuConcept, nameof(menuConcept));

            _menuConcept = menuConcept;
        }

        public IMenuValuesSnapshot ApplyConditions(in IMenuValuesSnapshot menuValuesSnapshot)
        {
            // Preserve a read-only version of menu values
            var originalMenuValuesSnapshot = new MenuValuesSnapshot(menuValuesSnapshot);

            // Wrap everything into a lifecycle, so that the valid indexes are evaluated
            var lifecycle = new MenuLifecycle(_menuConcept, originalMenuValuesSnapshot);

            // Use visitor to correct menu values
            var visitor = new ValueCorrectingConditionVisitor(ValueOrigin.Initial);
            visitor.Visit(lifecycle);

            // Filter the values basing on the valid indexes
            var validMenuIndexes = menuValuesSnapshot.Select(m => m.Index);
            // The whitelist is built from the indexes of the input, so menus the correction added
            // do not end up in the result.
            var validMenuValueFilter = new WhitelistFilter(validMenuIndexes).ToMenuValueFilter(_menuConcept);

            return lifecycle.Values.ApplyFilter(validMenuValueFilter);
        }
    }
}
