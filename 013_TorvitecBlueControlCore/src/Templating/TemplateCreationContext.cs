/*
 * Runs the menu editing session for a template. Every menu change and every apply writes the
 * current snapshot into the template and saves it, and moving to the next step closes the sending
 * view. Restore points pair the base context's restore point with a clone of the template
 * configuration, and only points created by this instance can be restored here.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Timing.Initialization;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.BlueControl.Core.Storage.Restoration;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore.Collections.ObjectModel;
using Torvitec.Core;
using MvvmCross.IoC;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Core.Templating
{
    public class TemplateCreationContext : BaseMenuWorkingContext
    {
        /// <summary>
        /// Holds every restore point handed out by CreateRestorePoint, looked up by the
        /// IRestorePoint instance itself.
        /// </summary>
        private readonly KeyedCollection<IRestorePoint, TemplateConfigurationRestorePoint> _restorePoints = new SelfKeyedCollection<IRestorePoint, TemplateConfigurationRestorePoint>();

        public TemplateCreationContext(IMvxNavigationService navigationService, IMenuLifecycle lifecycle, Template template, System.Collections.Generic.IEnumerable<MenuBaseViewModel> menusEnumerable, IMvxIoCProvider ioCProvider) : base(navigationService, lifecycle, menusEnumerable, ioCProvider)
        {
            Guard.NotNull(template, nameof(template));

            Template = template;
        }
        
        public Template Template { get; }

        public TemplateConfiguration TemplateConfiguration => Template.Configuration;

        protected override ITimestampMediatorInitializer TimestampMediatorInitializer => TimestampMediatorInitializers.Template;

        public override void AfterMenuChanged(MenuValue menu)
        {
            base.AfterMenuChanged(menu);

            // Saves after the base handling has run, on each individual menu change.
            Template.Save(Snapshot);
        }

        public override Task NavigateNext(MenuBaseViewModel sender, NavigationMode mode)
        {
            // Closes the sender rather than moving to another menu; the navigation mode is not
            // used.
            return NavigationService.Close(sender);
        }

        protected override Task<ApplyResult> OnApplyAsync()
        {
            // Success is reported right after Save returns; no failure result is produced here.
            Template.Save(Snapshot);
            return Task.FromResult(ApplyResult.Success);
        }

        public override IRestorePoint CreateRestorePoint()
        {
            // The configuration is cloned so that later edits to the live configuration leave the
            // restore point's fields unchanged.
            var templateRestorePoint = new TemplateConfigurationRestorePoint(base.CreateRestorePoint(), TemplateConfiguration.Clone());
            _restorePoints.Add(templateRestorePoint);
            return templateRestorePoint;
        }

        public override async Task<bool> RestoreAsync(IRestorePoint restorePoint)
        {
            Guard.NotNull(restorePoint, nameof(restorePoint));

            // An unknown restore point yields false and changes nothing.
            if (!_restorePoints.Contains(restorePoint))
            {
                return false;
            }

            var restored = _restorePoints[restorePoint];

            // The template is reverted before the base state, and the overall result is the result
            // of the base restore.
            await Template.Restore(restored.TemplateConfiguration).ConfigureAwait(false);

            return await base.RestoreAsync(restored.BaseRestorePoint).ConfigureAwait(false);
        }

        public Task DeleteTemplate()
        {
            return Template.Delete();
        }

        private class TemplateConfigurationRestorePoint : IRestorePoint
        {
            public TemplateConfigurationRestorePoint(IRestorePoint baseRestorePoint, TemplateConfiguration templateConfiguration)
            {
                Guard.NotNull(baseRestorePoint, nameof(baseRestorePoint));
                Guard.NotNull(templateConfiguration, nameof(templateConfiguration));

                BaseRestorePoint = baseRestorePoint;
                TemplateConfiguration = templateConfiguration;
            }

            public IRestorePoint BaseRestorePoint { get; }
            public TemplateConfiguration TemplateConfiguration { get; }
        }
    }
}
