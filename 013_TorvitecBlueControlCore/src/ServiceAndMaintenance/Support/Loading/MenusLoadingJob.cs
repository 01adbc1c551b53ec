/*
 * Loads all device properties in one call and converts them to menu values. It passes them through
 * an aggregate of two menu filters and maps each remaining value to a row with menu number, name
 * and formatted value. The mapper is built once in the constructor from the lifecycle's menu
 * concept and reused for every value.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Model;
using IReadOnlyList = System.Collections.Generic.IReadOnlyList<Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.ControlReportMenuViewModel>;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.Loading
{
    public class MenusLoadingJob : ContentLoadJob<MaintenanceSettingsType, ControlReportMenuViewModel>
    {
        private readonly IMenuLifecycle _lifecycle;
        private readonly IPresentableMenuMapper _menuMapper;

        public MenusLoadingJob(IAsyncDevice device, IMenuLifecycle lifecycle)
            : base(device)
        {
            Guard.NotNull(lifecycle, nameof(lifecycle));
            _lifecycle = lifecycle;
            // The mapper is bound to the menu concept held by the lifecycle at construction time,
            // and is not looked up again on each load.
            _menuMapper = new RepresentableMenuMapper(lifecycle.MenuConcept);
        }

        /// <inheritdoc />
        public override async Task<IReadOnlyList> LoadAsync(CancellationToken cancellationToken = default)
        {
            var properties = await Device.LoadPropertiesAsync().ConfigureAwait(false);
            // The aggregate gets the same menu concept for both filters, so filtering and mapping
            // agree on which menus exist.
            var filter = new AggregatingFilter<MenuValue>
            {
                new KnownMenusFilter(_lifecycle.MenuConcept),
                MenuFilters.UserConfigurable.ToMenuValueFilter(_lifecycle.MenuConcept),
            };
            // ToList runs the whole filter and map chain before returning. Rows keep the order of
            // the properties that pass the filter.
            return properties.FromDeviceProperties()
                .ApplyFilter(filter)
                .Select(MapToModel)
                .Select(MapToViewModel)
                .ToList();
        }

        private static ControlReportMenuViewModel MapToViewModel(PresentableMenuInformation model)
        {
            return new ControlReportMenuViewModel(model);
        }

        private PresentableMenuInformation MapToModel(MenuValue menuValue)
        {
            // Only the menu index and the raw short value reach the mapper; the rest of the menu
            // value is not used.
            return _menuMapper.Map(menuValue.Index, menuValue.Value);
        }

        /// <inheritdoc />
        protected override MaintenanceSettingsType LoadedType => MaintenanceSettingsType.Menus;
    }
}
