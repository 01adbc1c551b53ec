using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Torvitec.BlueControl.Core.Menus.Timing.Initialization
{
    /// <summary>
    /// Applies the startup defaults for timestamp mediators. The values are read from the data
    /// context through a menu property, and HasDefaultFor tells callers whether any default exists
    /// for a mediator type, so that ApplyDefault can be skipped for mediators that have none. The
    /// overload that takes several menus applies defaults only to mediators whose type matches the
    /// menu, and it leaves the others unchanged.
    /// </summary>
    public interface ITimestampMediatorInitializer
    {
        /// <summary>
        /// Receives a value for initial startup from the data context, if possible, and applies it to the given timestamp mediator. 
        /// </summary>
        /// <param name="context">Gives access to the data context that is used for persistence functions.</param>
        /// <param name="mediator">The mediator to initialize.</param>
        /// <param name="menu">The menu model that provides the property to look up values from the data context.</param>
        void ApplyDefault(IMenuWorkingContext context, ITimestampMediator mediator, DateTimeMenu menu);

        /// <summary>
        /// Applies default values to all mediators that are of the same type as the menu.
        /// </summary>
        /// <param name="context">Gives access to the data context that is used for persistence functions.</param>
        /// <param name="mediator">The mediators to initialize.</param>
        /// <param name="menu">The menu model that provides the property to look up values from the data context.</param>
        void ApplyDefault(IMenuWorkingContext context, ITimestampMediator mediator, IEnumerable<DateTimeMenu> menus);

        /// <summary>
        /// Determines whether the initializer has any options to apply default values for the given mediator type.
        /// </summary>
        /// <param name="mediatorType"></param>
        /// <returns><see langword="True"/> if the initializer can apply at least one default valiue, <see langword="False"/> otherwise.</returns>
        bool HasDefaultFor(Type mediatorType);

        /// <summary>
        /// Determines whether the initializer has any options to apply default values for the given mediator type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns><see langword="True"/> if the initializer can apply at least one default valiue, <see langword="False"/> otherwise.</returns>
        bool HasDefaultFor<T>() where T : ITimestampMediator;
    }
}
