/*
 * Fluent helpers that each attach one concrete filter to an existing filter through And, so a
 * query can be written as a chain such as new
 * MenuConceptQuery().ForControl(control).ForEngine(engine).FindLatest(). Each helper only creates
 * the matching filter object and passes it to And. How the two filters are combined is decided by
 * And, not by these helpers.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;

namespace Torvitec.BlueControl.Core.Menus.Concept.Filter
{
    public static class MenuConceptFilterExtensions
    {
        public static IFilter<MenuConceptMeta> ForControl(this IFilter<MenuConceptMeta> filter, Control control)
        {
            return filter.And(new ControlFilter(control));
        }

        public static IFilter<MenuConceptMeta> ForEngine(this IFilter<MenuConceptMeta> filter, Engine engine)
        {
            return filter.And(new EngineFilter(engine));
        }

        public static IFilter<MenuConceptMeta> ForMenuConceptVersion(
            this IFilter<MenuConceptMeta> filter,
            uint version)
        {
            return filter.And(new MenuConceptVersionFilter(version));
        }

        public static IFilter<MenuConceptMeta> ForControlVersion(
            this IFilter<MenuConceptMeta> filter,
            ControlVersion version)
        {
            return filter.And(new ControlVersionFilter(version));
        }

        /// <summary>
        /// Adds the filter that keeps only the entry with the highest menu concept version.
        /// </summary>
        public static IFilter<MenuConceptMeta> FindLatest(this IFilter<MenuConceptMeta> filter)
        {
            return filter.And(new LatestMenuConceptVersionFilter());
        }
    }
}
