/*
 * Builds the kinds of menu working context: connection-aware ones for initial commissioning and
 * for service and maintenance, one for creating templates, and one over menus that were changed
 * automatically.
 */
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.DoP;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Factories;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Storage.Restoration;
using Torvitec.BlueControl.Core.Templating;

namespace Torvitec.BlueControl.Core.Contexts
{
    public interface IContextFactory
    {
        /// <summary>
        /// The template and the DoP number are optional and default to null.
        /// </summary>
        IConnectionAwareContext MakeInitialCommissioningContext(
            IDeviceConnection deviceConnection,
            MenuConcept menuConcept,
            Template template = null,
            DopNumber dopNumber = null);

        TemplateCreationContext MakeTemplateCreationContext(Template template, MenuConcept menuConcept);

        /// <summary>
        /// Takes the menus, the indices that changed, a lifecycle and a restore point of earlier
        /// values; the parent context is optional and defaults to null.
        /// </summary>
        IMenuWorkingContext MakeAutoChangedMenusContext(
            IEnumerable<MenuBaseViewModel> menus,
            IEnumerable<MenuIndex> changedMenus,
            IMenuLifecycle lifecycle,
            IRestorePoint previousValues,
            IMenuWorkingContext parent = null);

        IConnectionAwareContext MakeServiceAndMaintenanceContext(
            IDeviceConnection deviceConnection,
            MenuConcept menuConcept);
    }
}
