using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Contexts;

namespace Torvitec.BlueControl.Core.Menus.Timing.Initialization
{
    /// <summary>
    /// Strategy that produces one encoded short per timestamp component. Implementations are
    /// registered per mediator type in TimestampMediatorInitializer.
    /// </summary>
    public abstract class TimestampInitializer
    {
        /// <summary>
        /// Returns a default value for a particular component of a timestamp
        /// which is produced by a mediator.
        /// </summary>
        public abstract short DefaultFor(
            IMenuWorkingContext context, MenuIndex index, TimestampUnit unit);
    }
}
