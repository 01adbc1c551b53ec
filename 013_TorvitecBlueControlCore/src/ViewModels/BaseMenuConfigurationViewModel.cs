/*
 * Base for menu configuration screens whose context is a menu working context. Each subclass must
 * supply the header view model and the menu view models to show.
 */
using System.Collections.Generic;

using Torvitec.App.Core.Models;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ViewModels
{
    public abstract class BaseMenuConfigurationViewModel<TContext>
        : BaseContextAwareViewModel<TContext>, IHeaderSupporting<HeaderViewModel>
        where TContext : class, IMenuWorkingContext
    {
        public abstract HeaderViewModel HeaderViewModel { get; }

        public abstract IEnumerable<MenuBaseViewModel> Menus { get; }
    }
}
