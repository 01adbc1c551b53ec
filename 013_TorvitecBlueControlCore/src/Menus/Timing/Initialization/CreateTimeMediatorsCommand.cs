/*
 * Gives each date-time menu item in the working context a timestamp mediator, as far as the given
 * initializer has defaults for the mediator type. Items of system-time menus share one
 * SystemTimeMediator built through the IoC provider, while every other date-time item gets its own
 * TimeMediator. Each mediator is filled with defaults before it is assigned to its items.
 */
using System.Linq;
using Torvitec.App.Core.Commands;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;
using Torvitec.Core.Linq;
using MvvmCross.IoC;

namespace Torvitec.BlueControl.Core.Menus.Timing.Initialization
{
    public class CreateTimeMediatorsCommand
        : Command<ITimestampMediatorInitializer>
    {
        private readonly IMvxIoCProvider _ioCProvider;

        private readonly IMenuWorkingContext _context;

        public CreateTimeMediatorsCommand(
            IMenuWorkingContext context, IMvxIoCProvider ioCProvider)
        {
            Guard.NotNull(context, nameof(context));
            Guard.NotNull(ioCProvider, nameof(ioCProvider));

            _ioCProvider = ioCProvider;
            _context = context;
        }

        public override void Execute(ITimestampMediatorInitializer parameter)
        {
            var allViewModels = _context.MenuItems;

            var holders = new System.Collections.Generic.List<IHasTimestampMediator>();
            var dateTimeMenus = new System.Collections.Generic.List<DateTimeMenu>();

            // First look for date & time menu items
            var dateTimeMenuItems = allViewModels.Where(
                vm => vm.Model is DateTimeMenu);
            // Items whose view model does not implement IHasTimestampMediator are skipped and get
            // no mediator.
            foreach (var vm in dateTimeMenuItems)
            {
                var vmAsHolder = vm as IHasTimestampMediator;
                if (vmAsHolder == null)
                {
                    continue;
                }

                var dateTimeMenu = (DateTimeMenu) vm.Model;

                // If the initializer has no default for TimeMediator, non-system items are left
                // without a mediator; system items likewise get none when SystemTimeMediator has
                // no default.
                if (dateTimeMenu.IsSystemTime)
                {
                    // Collect these items to let them all share a mediator
                    holders.Add(vmAsHolder);
                    // holders and dateTimeMenus grow together, so their entries line up item for
                    // item.
                    dateTimeMenus.Add(dateTimeMenu);
                }
                else if (parameter.HasDefaultFor<TimeMediator>())
                {
                    // Assign user time menus their individual mediator
                    var mediator = new TimeMediator(_context, new[] { dateTimeMenu });

                    parameter.ApplyDefault(_context, mediator, dateTimeMenu);

                    vmAsHolder.TimestampMediator = mediator;
                }
            }

            // Then apply holders sharing a mediator to system time mediator
            if (!holders.IsEmpty() && parameter.HasDefaultFor<SystemTimeMediator>())
            {
                // The anonymous object passes the context and the collected menus as named
                // constructor arguments.
                var mediator = _ioCProvider.IoCConstruct<SystemTimeMediator>(
                    new { context = _context, menus = dateTimeMenus });

                parameter.ApplyDefault(_context, mediator, dateTimeMenus);

                holders.Each(holder => holder.TimestampMediator = mediator);
            }
        }
    }
}
