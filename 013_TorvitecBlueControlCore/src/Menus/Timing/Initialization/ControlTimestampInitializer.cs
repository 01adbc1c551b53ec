/*
 * Supplies a timestamp default by reading the menu value stored at the given index in the
 * context's snapshot; the unit is not used.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Contexts;

namespace Torvitec.BlueControl.Core.Menus.Timing.Initialization
{
    public class ControlTimestampInitializer : TimestampInitializer
    {
        public override short DefaultFor(IMenuWorkingContext context, MenuIndex index, TimestampUnit unit)
        {
            context.Snapshot.TryGetMenuValueAtIndex(index, out var result);
            return result.Value;
        }
    }
}
