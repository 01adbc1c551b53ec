/*
 * Maps mediator types to timestamp initializers and uses them to seed mediators with initial
 * components. For each date-time menu it derives the unit through TimeMediator.UnitForMenu and
 * asks the initializer registered for the mediator's runtime type for a number. It then sets the
 * resulting component on the mediator with origin Initial. Registration is fluent, so presets can
 * be chained at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Timing.Initialization.Exceptions;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Timing.Initialization
{
    public class TimestampMediatorInitializer
        : ITimestampMediatorInitializer
    {
        private readonly Dictionary<Type, TimestampInitializer> _initializers =
            new Dictionary<Type, TimestampInitializer>();

        public TimestampMediatorInitializer AddInitializerFor<T>(
            TimestampInitializer initializer)
                where T : ITimestampMediator
        {
            Guard.NotNull(initializer, nameof(initializer));

            // Indexer assignment: registering the same type again replaces the earlier
            // initializer.
            _initializers[typeof(T)] = initializer;

            return this;
        }

        public void ApplyDefault(
            IMenuWorkingContext context, ITimestampMediator mediator, DateTimeMenu menu)
        {
            Guard.NotNull(context, nameof(context));
            Guard.NotNull(mediator, nameof(mediator));
            Guard.NotNull(menu, nameof(menu));

            // Lookup uses the exact runtime type, so an initializer registered for a base type is
            // not found for a derived mediator.
            var mediatorType = mediator.GetType();

            if (!HasDefaultFor(mediatorType))
            {
                // With no initializer for this type, the mediator is left untouched instead of
                // throwing.
                return;
            }

            var component = ComponentForMenu(mediatorType, menu, context);

            mediator.SetComponentValue(component, ValueOrigin.Initial);
        }

        public void ApplyDefault(
            IMenuWorkingContext context, ITimestampMediator mediator, IEnumerable<DateTimeMenu> menus)
        {
            Guard.NotNull(context, nameof(context));
            Guard.NotNull(mediator, nameof(mediator));
            Guard.ItemsNotNull(menus, nameof(menus));

            var mediatorType = mediator.GetType();

            // No presence check here: a missing initializer makes DefaultFor throw
            // DefaultForTimestampNotFoundException. The sequence is lazy, so this happens only
            // when it is enumerated, and each enumeration recomputes the defaults.
            var components = ComponentsForMenus(mediatorType, menus, context);

            mediator.SetComponentValues(components, ValueOrigin.Initial);
        }

        public bool HasDefaultFor(Type mediatorType)
        {
            return _initializers.ContainsKey(mediatorType);
        }

        /// <summary>
        /// Same check by static type, as used by CreateTimeMediatorsCommand before building a
        /// mediator.
        /// </summary>
        public bool HasDefaultFor<T>() where T : ITimestampMediator
        {
            return HasDefaultFor(typeof(T));
        }

        private short DefaultFor(
            Type mediatorType, IMenuWorkingContext context, MenuIndex index, TimestampUnit unit)
        {
            if (!HasDefaultFor(mediatorType))
            {
                throw new DefaultForTimestampNotFoundException(
                    "No default has been defined for " + mediatorType.Name + ".");
            }

            return _initializers[mediatorType].DefaultFor(context, index, unit);
        }

        private TimestampComponent ComponentForMenu(
            Type mediatorType, DateTimeMenu menu, IMenuWorkingContext context)
        {
            var unit = TimeMediator.UnitForMenu(menu);
            var number = DefaultFor(mediatorType, context, menu.Index, unit);

            return new TimestampComponent(unit, number);
        }

        private IEnumerable<TimestampComponent> ComponentsForMenus(
            Type mediatorType, IEnumerable<DateTimeMenu> menus, IMenuWorkingContext context)
        {
            // An empty menu sequence yields no components.
            return menus.Select(m => ComponentForMenu(mediatorType, m, context));
        }
    }
}
