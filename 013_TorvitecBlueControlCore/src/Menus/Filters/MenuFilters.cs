/*
 * Gathers the named menu filters used across the app. Entries with a plain getter create a new
 * filter on each access, which matters for the mutable WhitelistFilter, while the properties with
 * initialisers are built once and shared. The composite filters combine Setup and the three
 * exclusion filters in different mixes through AggregatingFilter.
 */
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public static class MenuFilters
    {
        /// <summary>
        /// An empty whitelist, so its Filter lets no menu through.
        /// </summary>
        public static IFilter<Menu> None => new WhitelistFilter();

        public static IFilter<Menu> Whitelist(IEnumerable<MenuIndex> menuIndexes)
            => new WhitelistFilter(menuIndexes);

        public static IFilter<Menu> ResetControl => new ResetControlMenuFilter();

        public static IFilter<Menu> Setup { get; } = new SetupMenuFilter();

        public static IFilter<Menu> SetupWizard { get; } = new AggregatingFilter<Menu>(
            Setup,
            new SystemDateFilter().Invert(),
            new ManualInputFilter().Invert()
        );
        
        public static IFilter<Menu> SetupOverview { get; } = new AggregatingFilter<Menu>(
            Setup,
            new ManualInputFilter().Invert()
        );

        public static IFilter<Menu> ManualInput { get; } = new ManualInputFilter();

        public static IFilter<Menu> All { get; } = new NoFilter();
        
        /// <summary>
        /// Unlike SetupWizard, this does not use Setup but adds the inverted reset-control filter.
        /// </summary>
        public static IFilter<Menu> TemplateConfiguration { get; } = new AggregatingFilter<Menu>(
            new SystemDateFilter().Invert(),
            new ManualInputFilter().Invert(),
            new ResetControlMenuFilter().Invert()
        );
        
        public static IFilter<Menu> SetupFromTemplate { get; } = new ManualInputFilter().Invert();
        
        public static IFilter<Menu> UserConfigurable { get; } = new AggregatingFilter<Menu>(
            new ManualInputFilter().Invert(),
            new FunctionalMenuFilter().Invert()
        );
    }
}
