using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept.Filter;
using Torvitec.BlueControl.Core.Menus.Filters;

#pragma warning disable 618

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Filters
{
    /// <summary>
    /// Common filters for <see cref="MenuBaseViewModel"/>s.
    /// </summary>
    public static class MenuBaseViewModelFilters
    {
        #region Public Properties

        /// <summary>
        /// Filter with skip predicate for input commissioning.
        /// </summary>
        [System.Obsolete("Filter models instead of view models.")]
        public static IFilter<MenuBaseViewModel> InitialCommissioningFromDataCode(IEnumerable<MenuValue> menusToSkip)
        {
            // Creates a new filter on each call because the skip list differs per caller, unlike
            // the shared instances below.
            return new InitialCommissioningFromDataCodeFilter(menusToSkip);
        }
        
        /// <summary>
        /// Filter for setup wizard.
        /// </summary>
        [System.Obsolete("Filter models instead of view models.")]
        public static IFilter<MenuBaseViewModel> SetupWizard { get; } = MenuFilters.SetupWizard.ToViewModelFilter();
        
        /// <summary>
        /// Filter for setup overview.
        /// </summary>
        [System.Obsolete("Filter models instead of view models.")]
        public static IFilter<MenuBaseViewModel> SetupOverview { get; } = MenuFilters.SetupOverview.ToViewModelFilter();
        
        
        /// <summary>
        /// Filter for manual input overview.
        /// </summary>
        [System.Obsolete("Filter models instead of view models.")]
        public static IFilter<MenuBaseViewModel> ManualInput { get; } = new ManualInputFilter().ToViewModelFilter();
        
        /// <summary>
        /// Filter that retains all view models.
        /// </summary>
        [System.Obsolete("Filter models instead of view models.")]
        public static IFilter<MenuBaseViewModel> All { get; } = new NoFilter().ToViewModelFilter();
        
        /// <summary>
        /// Filter for template configuration context.
        /// </summary>
        [System.Obsolete("Filter models instead of view models.")]
        public static IFilter<MenuBaseViewModel> TemplateConfiguration { get; } = new AggregatingFilter<Menu>(new SystemDateFilter().Invert(), new ManualInputFilter().Invert(), new ResetControlMenuFilter().Invert()).ToViewModelFilter();

        #endregion
    }
}
