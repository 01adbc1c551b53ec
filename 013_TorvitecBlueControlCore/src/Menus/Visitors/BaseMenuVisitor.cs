using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Visitors
{
    /// <summary>
    ///     Provides a defined visiting process for a menu tree without requiring a specific traversing structure.
    /// </summary>
    /// <remarks>
    ///     Inherit from this class to get a default implementation for a visitor that visits all menus when the
    ///     overload <see cref="Visit(IMenuLifecycle)" /> is called.
    /// </remarks>
    /// <seealso cref="global::Torvitec.BlueControl.Core.Menus.Visitors.IMenuVisitor" />
    public abstract class BaseMenuVisitor : IMenuVisitor
    {
        /// <summary>
        ///     Visits a single menu of a menu tree.
        /// </summary>
        /// <param name="menu">The menu that's to be visited.</param>
        /// <param name="lifecycle">The menu tree that is visited.</param>
        public abstract void Visit(Menu menu, IMenuLifecycle lifecycle);

        /// <summary>
        ///     Visits an instance of the concept defined by <paramref name="lifecycle" />.
        /// </summary>
        /// <remarks>
        ///     Visits each menu in the resulting menu tree with <see cref="Visit(Menu,IMenuLifecycle)" />.
        /// </remarks>
        /// <param name="lifecycle">The menu tree that is visited.</param>
        public void Visit(IMenuLifecycle lifecycle)
        {
            Guard.NotNull(lifecycle, nameof(lifecycle));

            // Menus are visited in the concept's order, including menus that are currently
            // unavailable.
            foreach (var menu in lifecycle.MenuConcept.Menus)
                Visit(menu, lifecycle);
        }
    }
}
